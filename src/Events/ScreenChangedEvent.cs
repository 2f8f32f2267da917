/*
 * Event recording a screen change as the previous ScreenType and the new one.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class ScreenChangedEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 900183078u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "Screen Changed Event";

        public ScreenType LastScreen { get; private set; }
        public ScreenType NewScreen { get; private set; }

        /// <summary>
        /// Takes the last screen first and the new screen second, the reverse of
        /// AppBarDisplayModeChangedEvent, which takes the new mode first.
        /// </summary>
        public ScreenChangedEvent(ScreenType lastScreen, ScreenType newScreen)
        {
            LastScreen = lastScreen;
            NewScreen = newScreen;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new ScreenChangedEvent(LastScreen, NewScreen);
        }
    }
}
