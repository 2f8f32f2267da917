/*
 * Event carrying the integer of a selected app bar menu option. Nothing here bounds or validates
 * it, so any int, including a negative one, is stored and copied as given.
 */
namespace CardCreator.Events
{
    public class AppBarMenuOptionSelectedEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 4270911599u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "App Bar Menu Option Selected Event";

        public int SelectedOption { get; private set; }

        public AppBarMenuOptionSelectedEvent(int selectedOption)
        {
            SelectedOption = selectedOption;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new AppBarMenuOptionSelectedEvent(SelectedOption);
        }
    }
}
