using CardCreator.Models;

namespace CardCreator.Events {
    /// <summary>
    /// The CardInfo property shares its type's name. Only the new enabled state is kept, with no
    /// previous flag.
    /// </summary>
    public class CardCollectionPanelSetEnabledEvent : BaseEventData {
        public static readonly uint EVENT_TYPE = 1911330525;

        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Card Collection Panel Set Enabled Event"; } }

        public CardInfo CardInfo { get; private set; }
        public CardPanel Panel { get; private set; }
        public bool IsEnabled { get; private set; }

        public CardCollectionPanelSetEnabledEvent(CardInfo cardInfo, CardPanel panel, bool isEnabled) {
            CardInfo = cardInfo;
            Panel = panel;
            IsEnabled = isEnabled;
        }

        protected override BaseEventData CopySpecificData() {
            return new CardCollectionPanelSetEnabledEvent(CardInfo, Panel, IsEnabled);
        }
    }
}
