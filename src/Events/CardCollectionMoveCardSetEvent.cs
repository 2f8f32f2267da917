using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Holds only one index and no source position. Index is stored without any range check.
    /// </summary>
    public class CardCollectionMoveCardSetEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 305439605;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Move Card Set Event"; } }

        public CardSet CardSet { get; private set; }
        public int Index { get; private set; }

        public CardCollectionMoveCardSetEvent(CardSet cardSet, int index) {
            CardSet = cardSet;
            Index = index;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionMoveCardSetEvent(CardSet, Index);
        }
    }
}
