/*
 * Event payload for renaming an inline graphic, carrying the graphic together with its name before
 * and after the change.
 */
using CardCreator.Logic;

namespace CardCreator.Events
{
    public class InlineGraphicsRenameEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 761557223u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Inline Graphics Rename Event"; } }

        public InlineGraphic InlineGraphic { get; private set; }
        public string PreviousName { get; private set; }
        public string NewName { get; private set; }

        /// <summary>
        /// The previous name comes before the new one; both are strings, so a swapped call compiles
        /// but inverts the event.
        /// </summary>
        public InlineGraphicsRenameEvent(InlineGraphic inlineGraphic, string previousName, string newName)
        {
            InlineGraphic = inlineGraphic;
            PreviousName = previousName;
            NewName = newName;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new InlineGraphicsRenameEvent(InlineGraphic, PreviousName, NewName);
        }
    }
}
