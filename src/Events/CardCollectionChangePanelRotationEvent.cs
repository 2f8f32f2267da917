using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Carries both the old and the new rotation, so a handler can reverse the change without other
    /// state.
    /// </summary>
    public class CardCollectionChangePanelRotationEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 3740608058;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Change Panel Rotation Event"; } }

        public CardInfo Card { get; private set; }
        public CardPanel Panel { get; private set; }
        public PanelRotationType LastRotation { get; private set; }
        public PanelRotationType Rotation { get; private set; }

        public CardCollectionChangePanelRotationEvent(CardInfo card, CardPanel panel, PanelRotationType lastRotation, PanelRotationType rotation) {
            Card = card;
            Panel = panel;
            LastRotation = lastRotation;
            Rotation = rotation;
        }

        /// <summary>
        /// Argument order must match the constructor: last rotation before the new rotation.
        /// </summary>
        protected override BaseEventData CopySpecificData() {
            return new CardCollectionChangePanelRotationEvent(Card, Panel, LastRotation, Rotation);
        }
    }
}
