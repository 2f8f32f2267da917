// Stand-in for the I2 Localization runtime (I2.Loc): LocalizedString, a serialized term that
// reads as its translation in the current language.
using System;

namespace I2.Loc
{
    [Serializable]
    public struct LocalizedString
    {
        /// <summary>The term looked up in the language source.</summary>
        public string mTerm;

        public static implicit operator string(LocalizedString localizedString)
        {
            return LocalizationManager.GetTranslation(localizedString.mTerm);
        }
    }
}
