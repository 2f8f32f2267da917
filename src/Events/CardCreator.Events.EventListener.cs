/*
 * Delegate type for handlers that receive one event's data.
 */
namespace CardCreator.Events
{
    public delegate void EventListener(IEventData eventData);
}
