// Stand-in for the Atto library (Atto.StringExtensions): string helpers.
using System;

namespace Atto
{
    public static class StringExtensions
    {
        /// <summary>Whether <paramref name="value"/> occurs in the text, ignoring case. Null never matches.</summary>
        public static bool CaseInsensitiveContains(this string text, string value)
        {
            if (text == null || value == null)
            {
                return false;
            }
            return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
