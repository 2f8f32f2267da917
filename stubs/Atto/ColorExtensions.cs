// Stand-in for the Atto library (Atto.ColorExtensions): colours to and from hexadecimal text.
using System.Globalization;
using UnityEngine;

namespace Atto
{
    public static class ColorExtensions
    {
        /// <summary>"#RRGGBBAA", upper case, e.g. "#FF8000FF".</summary>
        public static string ToHexadecimal(this Color color)
        {
            return ToHexadecimal((Color32)color);
        }

        private static string ToHexadecimal(Color32 color)
        {
            return "#" + color.r.ToString("X2", CultureInfo.InvariantCulture)
                + color.g.ToString("X2", CultureInfo.InvariantCulture)
                + color.b.ToString("X2", CultureInfo.InvariantCulture)
                + color.a.ToString("X2", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads "RRGGBBAA", "RRGGBB" (opaque), "RGBA" or "RGB", with or without a leading '#' and
        /// surrounding spaces. Anything else gives <see cref="Color.clear"/>.
        /// </summary>
        public static Color HexadecimalToColor(this string hexadecimal)
        {
            if (hexadecimal == null)
            {
                return Color.clear;
            }

            string digits = hexadecimal.Trim();
            if (digits.StartsWith("#"))
            {
                digits = digits.Substring(1);
            }

            if (digits.Length == 3 || digits.Length == 4)
            {
                // Short form: each digit stands for itself twice, "F80" is "FF8800".
                char[] doubled = new char[digits.Length * 2];
                for (int i = 0; i < digits.Length; i++)
                {
                    doubled[2 * i] = digits[i];
                    doubled[2 * i + 1] = digits[i];
                }
                digits = new string(doubled);
            }

            if (digits.Length != 6 && digits.Length != 8)
            {
                return Color.clear;
            }

            byte[] channels = new byte[] { 0, 0, 0, 255 };
            for (int i = 0; i < digits.Length / 2; i++)
            {
                if (!byte.TryParse(digits.Substring(2 * i, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out channels[i]))
                {
                    return Color.clear;
                }
            }

            return new Color32(channels[0], channels[1], channels[2], channels[3]);
        }
    }
}
