/*
 * Converts IconImageData to and from a string of the form "set/name".
 */
namespace CardCreator.Utils
{
    public static class VectorImageDataUtils
    {
        public static string Serialize(IconImageData data)
        {
            string result = string.Empty;

            if (data != null)
            {
                result = string.Format("{0}/{1}", data.IconSetName, data.IconName);
            }

            return result;
        }

        public static IconImageData Parse(string value)
        {
            IconImageData result = null;
            // Exactly two parts are needed. An empty string, which Serialize returns for null, and
            // a name containing '/' both parse to null.
            string[] values = value.Split('/');

            if (values.Length == 2)
            {
                result = new IconImageData(values[0], values[1]);
            }

            return result;
        }
    }
}
