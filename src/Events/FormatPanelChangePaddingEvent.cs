/*
 * Event payload for changing a panel's padding within a card format, carrying the format, the
 * panel and the Padding values before and after the change.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatPanelChangePaddingEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1367392521u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Panel Change Padding Event"; } }

        public CardFormat Format { get; private set; }
        public FormatPanel Panel { get; private set; }
        public Padding LastPadding { get; private set; }
        public Padding Padding { get; private set; }

        /// <summary>
        /// The old padding comes first here, unlike FormatLayerChangePaddingEvent, which takes the
        /// new float before the previous one.
        /// </summary>
        public FormatPanelChangePaddingEvent(CardFormat format, FormatPanel panel, Padding lastPadding, Padding padding)
        {
            Format = format;
            Panel = panel;
            LastPadding = lastPadding;
            Padding = padding;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new FormatPanelChangePaddingEvent(Format, Panel, LastPadding, Padding);
        }
    }
}
