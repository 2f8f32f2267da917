/*
 * Event payload for the project manager removing a card format, carrying only the format being
 * removed.
 */
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.Events
{
    public class ProjectManagerRemoveFormatEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 368670236u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Project Manager Remove Format Event"; } }

        public CardFormat Format { get; private set; }

        public ProjectManagerRemoveFormatEvent(CardFormat format)
        {
            Format = format;
        }

        protected override BaseEventData CopySpecificData()
        {
            // The copy refers to the same format object, not a duplicate.
            return new ProjectManagerRemoveFormatEvent(Format);
        }
    }
}
