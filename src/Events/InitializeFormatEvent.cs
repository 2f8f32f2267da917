/*
 * Event payload naming a card format to initialize, carrying only that format; the copy created by
 * CopySpecificData refers to the same format object.
 */
using CardCreator.Models;

namespace CardCreator.Events
{
    public class InitializeFormatEvent : BaseEventData
    {
        public static readonly uint EVENT_TYPE = 484832632u;
        public override uint EventType { get { return EVENT_TYPE; } }
        public override string Name { get { return "Initialize Format Event"; } }

        public CardFormat Format { get; private set; }

        public InitializeFormatEvent(CardFormat format)
        {
            Format = format;
        }

        protected override BaseEventData CopySpecificData()
        {
            return new InitializeFormatEvent(Format);
        }
    }
}
