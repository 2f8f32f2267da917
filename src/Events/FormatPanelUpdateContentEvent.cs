/*
 * Event payload for an in-place update of a panel's content, carrying the format, the panel and
 * the content format as it was before; the current content is not stored in the event.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatPanelUpdateContentEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1173724584u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Panel Update Content Event"; } }

        public CardFormat CardFormat { get; private set; }
        public FormatPanel Panel { get; private set; }
        public IPanelContentFormat PreviousContent { get; private set; }

        public FormatPanelUpdateContentEvent(CardFormat cardFormat, FormatPanel panel, IPanelContentFormat previousContent)
        {
            CardFormat = cardFormat;
            Panel = panel;
            PreviousContent = previousContent;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy reuses the same previous-content reference.
            return new FormatPanelUpdateContentEvent(CardFormat, Panel, PreviousContent);
        }
    }
}
