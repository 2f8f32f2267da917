/*
 * Event payload announcing a new card format, carrying only that format; the copy refers to the
 * same format object rather than a duplicate.
 */
using CardCreator.Logic;
using CardCreator.Models;

namespace CardCreator.Events
{
    public class NewFormatEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 2859427663u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "New Format Event"; } }

        public CardFormat Format { get; private set; }

        public NewFormatEvent(CardFormat format)
        {
            Format = format;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new NewFormatEvent(Format);
        }
    }
}
