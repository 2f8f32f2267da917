/*
 * Event giving a CardFormat, a FormatPanelController and a boolean selection State. All three are
 * set in the constructor and read-only afterwards.
 */
using CardCreator.Models;
using CardCreator.UI;

namespace CardCreator.Events
{
    public class FormatPanelChangeSelectionStateEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3886043317u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Format Panel Change Selection State Event";

        public CardFormat Format { get; private set; }
        public FormatPanelController Panel { get; private set; }
        public bool State { get; private set; }

        /// <summary>
        /// The argument order is format, panel, then state, and the copy below repeats that order
        /// so each value lands in the same property.
        /// </summary>
        public FormatPanelChangeSelectionStateEvent(CardFormat format, FormatPanelController panel, bool state)
        {
            Format = format;
            Panel = panel;
            State = state;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new FormatPanelChangeSelectionStateEvent(Format, Panel, State);
        }
    }
}
