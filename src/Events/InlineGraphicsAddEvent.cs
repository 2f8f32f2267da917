/*
 * Event payload announcing that an inline graphic was added, carrying only that graphic.
 */
using CardCreator.Logic;

namespace CardCreator.Events
{
    public class InlineGraphicsAddEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 1018322181u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Inline Graphics Add Event"; } }

        public InlineGraphic InlineGraphic { get; private set; }

        public InlineGraphicsAddEvent(InlineGraphic inlineGraphic)
        {
            InlineGraphic = inlineGraphic;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy shares the graphic object with the original event.
            return new InlineGraphicsAddEvent(InlineGraphic);
        }
    }
}
