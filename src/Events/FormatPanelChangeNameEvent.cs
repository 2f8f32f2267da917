/*
 * Event payload for renaming a panel within a card format, carrying the format, the panel, and the
 * panel name before and after the change.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatPanelChangeNameEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2839079198u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Panel Change Name Event"; } }

        public CardFormat Format { get; private set; }
        public FormatPanel Panel { get; private set; }
        public string PreviousPanelName { get; private set; }
        public string PanelName { get; private set; }

        /// <summary>
        /// The previous name is passed before the new one; both are strings, so swapping them
        /// compiles silently but reverses the event's meaning.
        /// </summary>
        public FormatPanelChangeNameEvent(CardFormat format, FormatPanel panel, string previousPanelName, string panelName)
        {
            Format = format;
            Panel = panel;
            PreviousPanelName = previousPanelName;
            PanelName = panelName;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new FormatPanelChangeNameEvent(Format, Panel, PreviousPanelName, PanelName);
        }
    }
}
