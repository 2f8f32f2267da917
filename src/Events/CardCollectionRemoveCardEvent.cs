using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Carries only the card. Its former index is not kept, so this event alone cannot restore the
    /// position.
    /// </summary>
    public class CardCollectionRemoveCardEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 152216181;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Remove Card Event"; } }

        public CardInfo Card { get; private set; }

        public CardCollectionRemoveCardEvent(CardInfo card) {
            Card = card;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionRemoveCardEvent(Card);
        }
    }
}
