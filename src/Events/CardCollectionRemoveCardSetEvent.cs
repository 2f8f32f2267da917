using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Carries only the set. Its former index is not kept, so this event alone cannot restore the
    /// position.
    /// </summary>
    public class CardCollectionRemoveCardSetEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 371161723;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Remove CardSet Event"; } }

        public CardSet CardSet { get; private set; }

        public CardCollectionRemoveCardSetEvent(CardSet cardSet) {
            CardSet = cardSet;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionRemoveCardSetEvent(CardSet);
        }
    }
}
