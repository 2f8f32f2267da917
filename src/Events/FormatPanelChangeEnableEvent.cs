/*
 * Event payload for turning a panel of a card format on or off, carrying the format, the panel and
 * the resulting enabled flag.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatPanelChangeEnableEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3674359897u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Panel Change Enable Event"; } }

        public CardFormat Format { get; private set; }
        public FormatPanel Panel { get; private set; }
        /// <summary>
        /// Holds the state after the change; true means the panel is enabled.
        /// </summary>
        public bool IsEnabled { get; private set; }

        public FormatPanelChangeEnableEvent(CardFormat format, FormatPanel panel, bool isEnabled)
        {
            Format = format;
            Panel = panel;
            IsEnabled = isEnabled;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new FormatPanelChangeEnableEvent(Format, Panel, IsEnabled);
        }
    }
}
