// Stand-in for the Unity engine (UnityEngine.EventSystems): ExecuteEvents sends an event to the
// handlers on a GameObject, or on the first object up its hierarchy that handles it.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IScrollHandler> scrollHandler { get; } =
            (handler, eventData) => handler.OnScroll(ValidateEventData<PointerEventData>(eventData));

        internal static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } =
            (handler, eventData) => handler.OnUpdateSelected(eventData);

        internal static EventFunction<ISelectHandler> selectHandler { get; } =
            (handler, eventData) => handler.OnSelect(eventData);

        internal static EventFunction<IDeselectHandler> deselectHandler { get; } =
            (handler, eventData) => handler.OnDeselect(eventData);

        private static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T result = data as T;
            if (result == null)
            {
                throw new System.ArgumentException(string.Format("Invalid type: {0} passed to event expecting {1}",
                    data == null ? "null" : data.GetType().ToString(), typeof(T)));
            }

            return result;
        }

        /// <summary>
        /// Calls the functor on every active and enabled component of the target that implements
        /// T. Returns whether there was any.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
            {
                functor(handler, eventData);
            }

            return handlers.Count > 0;
        }

        /// <summary>
        /// Sends the event to the root, or else to the nearest parent that handles it. Returns the
        /// object that handled it, or null.
        /// </summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction)
            where T : IEventSystemHandler
        {
            Transform current = root != null ? root.transform : null;
            while (current != null)
            {
                GameObject candidate = current.gameObject;
                if (Execute(candidate, eventData, callbackFunction))
                {
                    return candidate;
                }

                current = current.parent;
            }

            return null;
        }

        private static List<T> GetHandlers<T>(GameObject target)
        {
            var handlers = new List<T>();
            if (target == null || !target.activeInHierarchy)
            {
                return handlers;
            }

            foreach (Component component in target.GetComponents<Component>())
            {
                if (!(component is T))
                {
                    continue;
                }

                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.enabled)
                {
                    continue;
                }

                handlers.Add((T)(object)component);
            }

            return handlers;
        }
    }
}
