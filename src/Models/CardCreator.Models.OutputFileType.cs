/*
 * Output file types, PNG and JPG.
 */
namespace CardCreator.Models
{
    public enum OutputFileType
    {
        PNG = 0,
        JPG = 1,
    }
}
