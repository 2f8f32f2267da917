/*
 * Event payload announcing that an inline graphic was removed, carrying only that graphic.
 */
using CardCreator.Logic;

namespace CardCreator.Events
{
    public class InlineGraphicsRemoveEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3502919078u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Inline Graphic Remove Event"; } }

        public InlineGraphic InlineGraphic { get; private set; }

        public InlineGraphicsRemoveEvent(InlineGraphic inlineGraphic)
        {
            InlineGraphic = inlineGraphic;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy shares the graphic object with the original event.
            return new InlineGraphicsRemoveEvent(InlineGraphic);
        }
    }
}
