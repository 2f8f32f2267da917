// Stand-in for the I2 Localization runtime (I2.Loc): LocalizationManager gives the terms of the
// shipped language source (Resources/I2Languages.csv) in the current language and fills
// {[NAME]} parameters for real. No right-to-left shaping: the source holds no such language.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static LanguageSourceFile source;
        private static int currentLanguage = -1;

        /// <summary>
        /// Raised when the current language changes, so that texts can be localized again.
        /// </summary>
        public static event Action OnLocalizeEvent;

        /// <summary>
        /// The name of the current language (a header name of the language source), or an empty
        /// string when the source has no languages. Setting an unknown name changes nothing.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                LanguageSourceFile languages = Source;
                return currentLanguage >= 0 ? languages.LanguageNames[currentLanguage] : string.Empty;
            }
            set
            {
                SetLanguage(Source.FindLanguage(value));
            }
        }

        /// <summary>
        /// The code of the current language ("en" for English). Setting a code of the source
        /// (with or without region) selects that language.
        /// </summary>
        public static string CurrentLanguageCode
        {
            get
            {
                LanguageSourceFile languages = Source;
                return currentLanguage >= 0 ? languages.LanguageCodes[currentLanguage] : string.Empty;
            }
            set
            {
                SetLanguage(Source.FindLanguage(value));
            }
        }

        /// <summary>
        /// The codes of all languages of the source; without regions, "pt-BR" is given as "pt".
        /// </summary>
        public static List<string> GetAllLanguagesCode(bool allowRegions = true)
        {
            List<string> codes = new List<string>();
            foreach (string code in Source.LanguageCodes)
            {
                string value = allowRegions ? code : LanguageSourceFile.BaseCode(code);
                if (!codes.Contains(value))
                {
                    codes.Add(value);
                }
            }
            return codes;
        }

        /// <summary>
        /// The text of the term in the current language (or in overrideLanguage, given by name or
        /// code), or the term itself when the source has no text for it. With applyParameters, the
        /// parameters of the LocalizationParamsManager components of localParametersRoot are
        /// filled in. The right-to-left arguments are accepted and have no effect.
        /// </summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            LanguageSourceFile languages = Source;
            int language = string.IsNullOrEmpty(overrideLanguage) ? currentLanguage : languages.FindLanguage(overrideLanguage);
            string translation = languages.GetText(Term, language);
            if (translation == null)
            {
                return Term;
            }

            if (applyParameters && localParametersRoot != null)
            {
                foreach (LocalizationParamsManager paramsManager in localParametersRoot.GetComponents<LocalizationParamsManager>())
                {
                    ApplyLocalizationParams(ref translation, paramsManager, true);
                }
            }
            return translation;
        }

        /// <summary>
        /// Replaces each {[NAME]} in the translation by the value given for NAME. Placeholders
        /// without a value stay as they are. With allowLocalizedParameters, a value that is a term
        /// of the source is replaced by its translation.
        /// </summary>
        public static void ApplyLocalizationParams(ref string translation, Dictionary<string, object> parameters, bool allowLocalizedParameters = true)
        {
            ApplyParameters(ref translation, name =>
            {
                object value;
                if (parameters == null || name == null || !parameters.TryGetValue(name, out value) || value == null)
                {
                    return null;
                }
                return value.ToString();
            }, allowLocalizedParameters);
        }

        /// <summary>
        /// Replaces each {[NAME]} in the translation by the component's value for NAME.
        /// </summary>
        public static void ApplyLocalizationParams(ref string translation, LocalizationParamsManager paramsManager, bool allowLocalizedParameters = true)
        {
            if (paramsManager == null)
            {
                return;
            }
            ApplyParameters(ref translation, paramsManager.GetParameterValue, allowLocalizedParameters);
        }

        private static void ApplyParameters(ref string translation, Func<string, string> getValue, bool allowLocalizedParameters)
        {
            if (string.IsNullOrEmpty(translation))
            {
                return;
            }

            System.Text.StringBuilder result = null;
            int copied = 0;
            int start = translation.IndexOf("{[", StringComparison.Ordinal);
            while (start >= 0)
            {
                int end = translation.IndexOf("]}", start + 2, StringComparison.Ordinal);
                if (end < 0)
                {
                    break;
                }

                string name = translation.Substring(start + 2, end - start - 2);
                string value = getValue(name);
                if (value != null)
                {
                    if (allowLocalizedParameters)
                    {
                        string localized = Source.GetText(value, currentLanguage);
                        if (localized != null)
                        {
                            value = localized;
                        }
                    }
                    if (result == null)
                    {
                        result = new System.Text.StringBuilder(translation.Length);
                    }
                    result.Append(translation, copied, start - copied);
                    result.Append(value);
                    copied = end + 2;
                    start = translation.IndexOf("{[", copied, StringComparison.Ordinal);
                }
                else
                {
                    start = translation.IndexOf("{[", start + 2, StringComparison.Ordinal);
                }
            }

            if (result != null)
            {
                result.Append(translation, copied, translation.Length - copied);
                translation = result.ToString();
            }
        }

        private static void SetLanguage(int language)
        {
            if (language < 0 || language == currentLanguage)
            {
                return;
            }
            currentLanguage = language;
            OnLocalizeEvent?.Invoke();
        }

        /// <summary>
        /// The language source, read on first use; the first language is the starting one.
        /// </summary>
        private static LanguageSourceFile Source
        {
            get
            {
                if (source == null)
                {
                    source = LanguageSourceFile.Load(Path.Combine(Application.dataPath, "Resources", "I2Languages.csv"));
                    currentLanguage = source.LanguageNames.Count > 0 ? 0 : -1;
                }
                return source;
            }
        }
    }
}
