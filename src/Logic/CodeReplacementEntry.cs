using System;
using CardCreator.Models;

namespace CardCreator.Logic
{
    /// <summary>
    /// A replacement entry.
    /// </summary>
    public class CodeReplacementEntry
    {
        string code;
        Func<CardInfo, string> replacer;

        string description;
        public string Code { get { return code; } }
        public string Description { get { return description; } }
        /// <summary>
        /// An entry counts as custom exactly when it has no delegate, so entries built by the
        /// custom-string constructor report true here.
        /// </summary>
        public bool IsCustom { get { return (replacer == null); } }

        string customReplacer;

        // Constructor with specific logic delegate (default codes).
        public CodeReplacementEntry(string code, string description, Func<CardInfo, string> replacer)
        {
            this.code = code;
            this.description = description;
            this.replacer = replacer;
        }

        // Constructor with custom string (custom codes).
        public CodeReplacementEntry(string code, string customReplacer)
        {
            this.code = code;
            this.customReplacer = customReplacer;
            // Custom entries get an empty description rather than null.
            description = "";
        }

        /// <summary>
        /// Returns default replacement with card specifics.
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public string GetReplacement(CardInfo card)
        {
            // Custom entries have no delegate and yield null here; their text comes from
            // GetCustomReplacement.
            string res = null;
            if (replacer != null)
                res = replacer(card);
            return res;
        }

        /// <summary>
        /// Returns the custom string directly.
        /// </summary>
        /// <returns></returns>
        public string GetCustomReplacement()
        {
            return customReplacer;
        }
    }
}
