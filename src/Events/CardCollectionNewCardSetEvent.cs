using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Index is the insert position as given. This class does not check it against the collection
    /// size.
    /// </summary>
    public class CardCollectionNewCardSetEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 4091319682;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection New CardSet Event"; } }

        public CardSet CardSet { get; private set; }
        public int Index { get; private set; }

        public CardCollectionNewCardSetEvent(CardSet cardSet, int index) {
            CardSet = cardSet;
            Index = index;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionNewCardSetEvent(CardSet, Index);
        }
    }
}
