/*
 * Event describing a display-mode change as a pair: the mode now in effect and the one it
 * replaced. Both are set once in the constructor and reproduced in copies.
 */
using CardCreator.UI;

namespace CardCreator.Events
{
    public class AppBarDisplayModeChangedEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 189109781u;

        public override uint EventType => EVENT_TYPE;
        public override string Name => "App Bar Display Mode Changed Event";

        public CollectionDisplayMode NewMode { get; private set; }
        public CollectionDisplayMode LastMode { get; private set; }

        /// <summary>
        /// The new mode comes first, then the last mode, and swapping them at a call site would
        /// report the change backwards.
        /// </summary>
        public AppBarDisplayModeChangedEvent(
            CollectionDisplayMode newMode,
            CollectionDisplayMode lastMode)
        {
            NewMode = newMode;
            LastMode = lastMode;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new AppBarDisplayModeChangedEvent(NewMode, LastMode);
        }
    }
}
