/*
 * Event carrying the string id of an app bar action button. The id is fixed at construction and
 * carried unchanged into copies.
 */
namespace CardCreator.Events
{
    public class AppBarActionButtonClickEvent : BaseEventData
    {

        public static readonly uint EVENT_TYPE = 2777798016u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "App Bar Action Button Click Event";

        public string ButtonId { get; private set; }

        public AppBarActionButtonClickEvent(string buttonId)
        {
            ButtonId = buttonId;
        }

        /// <summary>
        /// Builds a fresh instance with the same id, and since strings are immutable the copy
        /// cannot drift from the original.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new AppBarActionButtonClickEvent(ButtonId);
        }
    }
}
