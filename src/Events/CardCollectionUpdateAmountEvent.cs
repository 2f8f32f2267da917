using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Keeps both counts so the change can be reversed. Neither is checked for zero or negative
    /// values.
    /// </summary>
    public class CardCollectionUpdateAmountEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 1565012029;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Update Amount Event"; } }

        public CardInfo Card { get; private set; }
        public int PreviousAmount { get; private set; }
        public int Amount { get; private set; }

        public CardCollectionUpdateAmountEvent(CardInfo card, int previousAmount, int amount) {
            Card = card;
            PreviousAmount = previousAmount;
            Amount = amount;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionUpdateAmountEvent(Card, PreviousAmount, Amount);
        }
    }
}
