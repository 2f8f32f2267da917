/*
 * Contract for event payloads with a numeric type, time stamp, name and copy.
 */
namespace CardCreator.Events
{
    public interface IEventData
    {
        uint EventType { get; }

        float TimeStamp { get; }

        string Name { get; }

        IEventData Copy();
    }
}
