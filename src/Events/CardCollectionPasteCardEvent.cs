using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Holds the card content from before and after the paste, so a handler can restore
    /// LastContent.
    /// </summary>
    public class CardCollectionPasteCardEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 1899470947;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Paste Card Event"; } }

        public CardSet CardSet { get; private set; }
        public CardInfo LastContent { get; private set; }
        public CardInfo NewContent { get; private set; }

        public CardCollectionPasteCardEvent(CardSet cardSet, CardInfo lastContent, CardInfo newContent) {
            CardSet = cardSet;
            LastContent = lastContent;
            NewContent = newContent;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionPasteCardEvent(CardSet, LastContent, NewContent);
        }
    }
}
