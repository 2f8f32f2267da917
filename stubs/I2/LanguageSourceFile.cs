// Stand-in for the I2 Localization runtime (I2.Loc): reads the shipped language source, the CSV
// file <Application.dataPath>/Resources/I2Languages.csv, into terms and languages, through the
// framework's CSV reader (TextFieldParser).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.VisualBasic.FileIO;

namespace I2.Loc
{
    /// <summary>
    /// The language source read from CSV. The header is <c>Key,Language1,Language2,...</c>; each
    /// language column is named by its English name ("English") or by a name followed by its code
    /// in brackets ("Portuguese (Brazil) [pt-BR]"). Each other row is a term and its texts.
    /// </summary>
    internal sealed class LanguageSourceFile
    {
        public readonly List<string> LanguageNames = new List<string>();
        public readonly List<string> LanguageCodes = new List<string>();
        private readonly Dictionary<string, string[]> terms = new Dictionary<string, string[]>(StringComparer.Ordinal);

        public static LanguageSourceFile Load(string path)
        {
            LanguageSourceFile source = new LanguageSourceFile();
            if (!File.Exists(path))
            {
                return source;
            }

            using (TextFieldParser parser = new TextFieldParser(path, Encoding.UTF8))
            {
                parser.SetDelimiters(",");
                parser.TrimWhiteSpace = false;
                if (parser.EndOfData)
                {
                    return source;
                }

                string[] header = parser.ReadFields();
                for (int i = 1; i < header.Length; i++)
                {
                    string name = header[i].Trim();
                    string code = null;
                    int open = name.LastIndexOf('[');
                    if (open > 0 && name.EndsWith("]", StringComparison.Ordinal))
                    {
                        code = name.Substring(open + 1, name.Length - open - 2).Trim();
                        name = name.Substring(0, open).Trim();
                    }
                    source.LanguageNames.Add(name);
                    source.LanguageCodes.Add(string.IsNullOrEmpty(code) ? CodeFromName(name) : code);
                }

                while (!parser.EndOfData)
                {
                    string[] row = parser.ReadFields();
                    if (string.IsNullOrEmpty(row[0]))
                    {
                        continue;
                    }
                    string[] texts = new string[source.LanguageNames.Count];
                    for (int i = 0; i < texts.Length && i + 1 < row.Length; i++)
                    {
                        texts[i] = row[i + 1];
                    }
                    source.terms[row[0]] = texts;
                }
            }
            return source;
        }

        /// <summary>
        /// The text of a term in the language at the given column, or null when the source has
        /// no text for it.
        /// </summary>
        public string GetText(string term, int languageIndex)
        {
            string[] texts;
            if (term == null || languageIndex < 0 || !terms.TryGetValue(term, out texts) || languageIndex >= texts.Length)
            {
                return null;
            }
            return string.IsNullOrEmpty(texts[languageIndex]) ? null : texts[languageIndex];
        }

        /// <summary>
        /// The column of a language given by name or by code (a code without region, such as
        /// "pt", also finds "pt-BR"), or -1.
        /// </summary>
        public int FindLanguage(string nameOrCode)
        {
            if (string.IsNullOrEmpty(nameOrCode))
            {
                return -1;
            }
            for (int i = 0; i < LanguageNames.Count; i++)
            {
                if (string.Equals(LanguageNames[i], nameOrCode, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(LanguageCodes[i], nameOrCode, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            string baseCode = BaseCode(nameOrCode);
            for (int i = 0; i < LanguageCodes.Count; i++)
            {
                if (string.Equals(BaseCode(LanguageCodes[i]), baseCode, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        public static string BaseCode(string code)
        {
            int dash = code.IndexOf('-');
            return dash > 0 ? code.Substring(0, dash) : code;
        }

        private static string CodeFromName(string name)
        {
            if (string.Equals(name, "English", StringComparison.OrdinalIgnoreCase))
            {
                return "en";
            }
            try
            {
                foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
                {
                    if (culture.Name.Length > 0 && string.Equals(culture.EnglishName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return culture.Name;
                    }
                }
            }
            catch (CultureNotFoundException)
            {
                // Invariant globalization mode: no culture names to look up.
            }
            return name.ToLowerInvariant();
        }
    }
}
