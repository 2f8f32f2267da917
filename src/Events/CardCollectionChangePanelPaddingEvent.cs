using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Carries both the old and the new padding, so a handler can reverse the change without other
    /// state.
    /// </summary>
    public class CardCollectionChangePanelPaddingEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 312259863;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Change Panel Padding Event"; } }

        public CardInfo Card { get; private set; }
        public CardPanel Panel { get; private set; }
        public Padding LastPadding { get; private set; }
        public Padding Padding { get; private set; }

        public CardCollectionChangePanelPaddingEvent(CardInfo card, CardPanel panel, Padding lastPadding, Padding padding) {
            Card = card;
            Panel = panel;
            LastPadding = lastPadding;
            Padding = padding;
        }

        /// <summary>
        /// Argument order must match the constructor: previous padding before new.
        /// </summary>
        protected override BaseEventData CopySpecificData() {
            return new CardCollectionChangePanelPaddingEvent(Card, Panel, LastPadding, Padding);
        }
    }
}
