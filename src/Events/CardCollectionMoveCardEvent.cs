using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Holds only the target index. The starting position is not recorded here, and NewIndex is not
    /// range-checked.
    /// </summary>
    public class CardCollectionMoveCardEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 59451751;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Move Card Event"; } }

        public CardInfo Card { get; private set; }
        public int NewIndex { get; private set; }

        public CardCollectionMoveCardEvent(CardInfo card, int newIndex) {
            Card = card;
            NewIndex = newIndex;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionMoveCardEvent(Card, NewIndex);
        }
    }
}
