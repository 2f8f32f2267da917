/*
 * Contract for an event system: listeners are added and removed per numeric event type, events are
 * triggered, queued or aborted (optionally all of a type), and a tick update takes a millisecond
 * limit defaulting to int.MaxValue.
 */
namespace CardCreator.Events
{
    public interface IEventSystem
    {
        bool AddListener(EventListener listener, uint eventType);

        bool RemoveListener(EventListener listener, uint eventType);

        bool TriggerEvent(IEventData eventData);

        bool QueueEvent(IEventData eventData);

        bool AbortEvent(IEventData eventData, bool allOfType = false);

        bool TickUpdate(int maxMillis = int.MaxValue);
    }
}
