/*
 * Event payload announcing a new panel in a card format, carrying the format and the panel; no
 * layer or side is recorded.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class NewFormatPanelEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2597967623u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "New Format Panel Event"; } }

        public CardFormat Format { get; private set; }
        public FormatPanel Panel { get; private set; }

        public NewFormatPanelEvent(CardFormat format, FormatPanel panel)
        {
            Format = format;
            Panel = panel;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy shares both references with the original.
            return new NewFormatPanelEvent(Format, Panel);
        }
    }
}
