/*
 * Event reporting which AppBarController.NavButtonType was clicked, with the value set once and
 * copied into duplicates.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class AppBarNavButtonClickedEvent : BaseEventData
    {

        /// <summary>
        /// The static id lets code match this event type without an instance, and EventType below
        /// returns the same value.
        /// </summary>
        public static readonly uint EVENT_TYPE = 2948095867u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "App Bar Nav Button Clicked Event";

        public AppBarController.NavButtonType NavButtonType { get; private set; }

        public AppBarNavButtonClickedEvent(AppBarController.NavButtonType navButtonType)
        {
            NavButtonType = navButtonType;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new AppBarNavButtonClickedEvent(NavButtonType);
        }
    }
}
