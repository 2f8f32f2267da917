/*
 * Event naming the ScreenType a transition ends for, the closing counterpart of
 * ScreenBeginTransitionEvent.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class ScreenEndTransitionEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 3264262852u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Screen End Transition Event";

        public ScreenType Screen { get; private set; }

        public ScreenEndTransitionEvent(ScreenType screen)
        {
            Screen = screen;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new ScreenEndTransitionEvent(Screen);
        }
    }
}
