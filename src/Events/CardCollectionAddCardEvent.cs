using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Index is stored unchecked. This class enforces no range on it.
    /// </summary>
    public class CardCollectionAddCardEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 159884149;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Add Card Event"; } }

        public CardInfo Card { get; private set; }
        public int Index { get; private set; }

        public CardCollectionAddCardEvent(CardInfo card, int index) {
            Card = card;
            Index = index;
        }

        protected override BaseEventData CopySpecificData() {
            // Same field values in a new instance; BaseEventData.Copy then restores TimeStamp.
            return new CardCollectionAddCardEvent(Card, Index);
        }
    }
}
