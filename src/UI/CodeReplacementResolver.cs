/*
 * Turns a replacement code into display text. It tries the manager's custom strings first, then
 * the card-specific string when a card is set, and falls back to the code wrapped in braces.
 */
using Atto;
using CardCreator.Models;
using UnityEngine;

namespace CardCreator.UI
{
    public class CodeReplacementResolver : ICodeReplacementResolver
    {
        private Logic.CodeReplacementManager replacementManager = null;
        private CardInfo card = null;

        public CodeReplacementResolver(CardInfo card)
        {
            replacementManager = Core.Get<Logic.CodeReplacementManager>();
            this.card = card;
        }

        /// <summary>
        /// Leaves card null, so only custom strings resolve until Initialize supplies a card.
        /// </summary>
        public CodeReplacementResolver() : this(null) { }

        public void Initialize(CardInfo card)
        {
            this.card = card;
        }

        public string Resolve(string code)
        {
            string result = replacementManager.GetCustomString(code);

            if (string.IsNullOrEmpty(result) && card != null)
            {
                result = replacementManager.GetString(code, card);
            }

            if (string.IsNullOrEmpty(result))
            {
                // Doubled braces are literal, so the code "name" yields "{name}".
                result = string.Format("{{{0}}}", code);
            }

            return result;
        }
    }
}
