/*
 * Event payload for changing whether a panel of a card format is editable, carrying the format,
 * the panel and the new flag.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class FormatPanelChangeIsEditableEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2160965834u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Format Panel Change Is Editable Event"; } }

        public CardFormat Format { get; private set; }
        public FormatPanel FormatPanel { get; private set; }
        /// <summary>
        /// The new editable flag; note that the panel property is named FormatPanel here, whereas
        /// the enable event names it Panel.
        /// </summary>
        public bool Value { get; private set; }

        public FormatPanelChangeIsEditableEvent(CardFormat format, FormatPanel formatPanel, bool value)
        {
            Format = format;
            FormatPanel = formatPanel;
            Value = value;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new FormatPanelChangeIsEditableEvent(Format, FormatPanel, Value);
        }
    }
}
