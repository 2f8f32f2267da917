/*
 * Event carrying a float value from an app bar slider, stored exactly as given with no clamping to
 * a range.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class AppBarSliderValueChangedEvent : BaseEventData
    {

        public static readonly uint EVENT_TYPE = 2948095868u;
        public override uint EventType => EVENT_TYPE;
        public override string Name => "App Bar Nav Button Clicked Event";
        public float sliderValue { get; private set; }

        public AppBarSliderValueChangedEvent(float value)
        {
            sliderValue = value;
        }

        /// <summary>
        /// The copy holds the same float, since floats are copied by value.
        /// </summary>
        protected override BaseEventData CopySpecificData()
        {
            return new AppBarSliderValueChangedEvent(sliderValue);
        }

    }
}
