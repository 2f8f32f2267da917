/*
 * Parses Vector2 values from text such as "(1.5, 2)".
 */
using System.Globalization;
using UnityEngine;

namespace CardCreator.Utils
{
    public static class VectorUtils
    {
        private static readonly char[] stringDelimiters = new char[] { '(', ',', ')' };

        public static bool TryParse(string value, out Vector2 vector)
        {
            bool success = false;
            // Splitting on the brackets and the comma and dropping empty parts turns "(1.5, 2)"
            // into "1.5" and " 2"; NumberStyles.Float accepts the leading space. "1.5,2" without
            // brackets also parses.
            string[] elements = value.Split(stringDelimiters, System.StringSplitOptions.RemoveEmptyEntries);
            if (elements.Length == 2)
            {
                float x, y;
                // Read with the invariant culture, as Serialize writes, so the decimal separator
                // does not depend on the machine's settings.
                if (float.TryParse(elements[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) && float.TryParse(elements[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    vector = new Vector2(x, y);
                    success = true;
                }
                else
                {
                    vector = default(Vector2);
                }
            }
            else
            {
                vector = default(Vector2);
            }

            return success;
        }

        /// <summary>
        /// Ignores the success flag, so malformed text returns (0, 0), the same value that "(0,0)"
        /// parses to.
        /// </summary>
        public static Vector2 Parse(string value)
        {
            Vector2 result;
            TryParse(value, out result);
            return result;
        }

    }
}
