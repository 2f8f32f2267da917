/*
 * Event naming the ScreenType a transition begins for. ScreenEndTransitionEvent carries the same
 * single field under a different id.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class ScreenBeginTransitionEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 167569696u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Screen Begin Transition Event";

        public ScreenType Screen { get; private set; }

        public ScreenBeginTransitionEvent(ScreenType screen)
        {
            Screen = screen;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new ScreenBeginTransitionEvent(Screen);
        }
    }
}
