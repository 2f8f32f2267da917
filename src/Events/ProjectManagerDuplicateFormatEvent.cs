/*
 * Event payload raised for duplicating a card format in the project manager, carrying a single
 * format and no index.
 */
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.Events
{
    public class ProjectManagerDuplicateFormatEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2881561413u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Project Manager New Format Event"; } }

        public CardFormat Format { get; private set; }

        public ProjectManagerDuplicateFormatEvent(CardFormat format)
        {
            Format = format;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy refers to the same format object.
            return new ProjectManagerDuplicateFormatEvent(Format);
        }
    }
}
