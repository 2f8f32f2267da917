/*
 * Event for a change of the Magnitude setting, carrying the previous value and the current one.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class SettingsChangeMagnitudeEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2853840943u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Settings Change Magnitude Event";

        public Magnitude LastMagnitude { get; private set; }
        public Magnitude Magnitude { get; private set; }

        /// <summary>
        /// The order is last then new, matching ScreenChangedEvent, and the copy repeats that order
        /// so each value stays in its property.
        /// </summary>
        public SettingsChangeMagnitudeEvent(Magnitude lastMagnitude, Magnitude magnitude)
        {
            LastMagnitude = lastMagnitude;
            Magnitude = magnitude;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new SettingsChangeMagnitudeEvent(LastMagnitude, Magnitude);
        }
    }
}
