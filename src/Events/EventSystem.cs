using System.Collections.Generic;
using System.Diagnostics;

namespace CardCreator.Events
{
    /// <summary>
    /// Event bus keyed by event type id. TriggerEvent calls the listeners at once; QueueEvent
    /// keeps a copy of the event for TickUpdate, which EventSystemManager calls every frame for a
    /// bus made with tween.
    /// </summary>
    public class EventSystem : IEventSystem
    {
        private readonly Dictionary<uint, List<EventListener>> listeners = new Dictionary<uint, List<EventListener>>();
        private readonly List<IEventData> queue = new List<IEventData>();

        public EventSystem() : this(true) { }

        /// <summary>
        /// With tween false the queue is only drained by explicit TickUpdate calls.
        /// </summary>
        public EventSystem(bool tween)
        {
            if (tween)
            {
                EventSystemManager.RegisterToUpdate(this);
            }
        }

        /// <summary>
        /// A listener already registered for the type is not added twice.
        /// </summary>
        public bool AddListener(EventListener listener, uint eventType)
        {
            List<EventListener> typeListeners;
            if (!listeners.TryGetValue(eventType, out typeListeners))
            {
                typeListeners = new List<EventListener>();
                listeners.Add(eventType, typeListeners);
            }
            if (listener == null || typeListeners.Contains(listener))
            {
                return false;
            }
            typeListeners.Add(listener);
            return true;
        }

        public bool RemoveListener(EventListener listener, uint eventType)
        {
            List<EventListener> typeListeners;
            return listeners.TryGetValue(eventType, out typeListeners) && typeListeners.Remove(listener);
        }

        /// <summary>
        /// Calls the listeners in the order they were added, over a copy of the list, so a
        /// listener may add or remove listeners. False when nobody listens to the type.
        /// </summary>
        public bool TriggerEvent(IEventData eventData)
        {
            List<EventListener> typeListeners;
            if (!listeners.TryGetValue(eventData.EventType, out typeListeners) || typeListeners.Count == 0)
            {
                return false;
            }
            foreach (EventListener listener in typeListeners.ToArray())
            {
                listener(eventData);
            }
            return true;
        }

        public bool QueueEvent(IEventData eventData)
        {
            if (!listeners.ContainsKey(eventData.EventType))
            {
                return false;
            }
            queue.Add(eventData.Copy());
            return true;
        }

        /// <summary>
        /// Removes the oldest queued event of the same type, or all of them with allOfType.
        /// </summary>
        public bool AbortEvent(IEventData eventData, bool allOfType = false)
        {
            if (allOfType)
            {
                return queue.RemoveAll(x => x.EventType == eventData.EventType) > 0;
            }
            int index = queue.FindIndex(x => x.EventType == eventData.EventType);
            if (index < 0)
            {
                return false;
            }
            queue.RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Delivers the queued events until the queue is empty or maxMillis have passed. Events
        /// queued by a listener wait for the next tick. True when the queue was emptied.
        /// </summary>
        public bool TickUpdate(int maxMillis = int.MaxValue)
        {
            Stopwatch watch = Stopwatch.StartNew();
            int count = queue.Count;
            int delivered = 0;
            while (delivered < count && watch.ElapsedMilliseconds < maxMillis)
            {
                IEventData eventData = queue[0];
                queue.RemoveAt(0);
                delivered++;
                TriggerEvent(eventData);
            }
            return queue.Count == 0;
        }
    }
}
