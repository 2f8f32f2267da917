using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// Both contents are held as IPanelContent, so previous and new may be different concrete
    /// types.
    /// </summary>
    public class CardPanelUpdateContentEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 3740845110;

        public override uint EventType { get { return EVENT_TYPE; }}
        public override string Name { get { return "Card Panel Update Content Event"; }}

        public CardInfo Card { get; private set; }
        public CardPanel Panel { get; private set; }
        public IPanelContent PreviousContent { get; private set; }
        public IPanelContent NewContent { get; private set; }

        public CardPanelUpdateContentEvent(CardInfo card, CardPanel panel, IPanelContent previousContent, IPanelContent newContent) {
            Card = card;
            Panel = panel;
            PreviousContent = previousContent;
            NewContent = newContent;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardPanelUpdateContentEvent(Card, Panel, PreviousContent, NewContent);
        }
    }
}
