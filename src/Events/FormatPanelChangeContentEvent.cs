/*
 * Event payload for replacing a panel's content format within a card format, carrying both the new
 * and the previous content format objects.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatPanelChangeContentEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3684099979u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Panel Change Content Event"; } }

        public CardFormat CardFormat { get; private set; }
        public FormatPanel Panel { get; private set; }
        public IPanelContentFormat NewContentFormat { get; private set; }
        public IPanelContentFormat PreviousContentFormat { get; private set; }

        /// <summary>
        /// The parameter names differ from the property names: newContent fills NewContentFormat
        /// and previousContent fills PreviousContentFormat, with the new value first.
        /// </summary>
        public FormatPanelChangeContentEvent(CardFormat cardFormat, FormatPanel panel, IPanelContentFormat newContent, IPanelContentFormat previousContent)
        {
            CardFormat = cardFormat;
            Panel = panel;
            NewContentFormat = newContent;
            PreviousContentFormat = previousContent;
        }

        protected override BaseEventData CopySpecificData()
        {
            // Both content formats are passed by reference, so the copy and the original point at
            // the same objects.
            return new FormatPanelChangeContentEvent(CardFormat, Panel, NewContentFormat, PreviousContentFormat);
        }
    }
}
