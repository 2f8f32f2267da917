// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent, UnityEvent<T0> and their
// delegates. Listeners are called in the order they were added; persistent (Inspector-set)
// listeners don't exist here, so their count is 0.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Holds the runtime listeners of an event. Invoke works on a snapshot, so a listener added
    /// or removed while the event runs doesn't disturb that run.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        private readonly List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
            {
                listeners.Add(listener);
            }
        }

        protected void RemoveDelegate(Delegate listener)
        {
            if (listener != null)
            {
                listeners.RemoveAll(each => each.Equals(listener));
            }
        }

        protected Delegate[] GetDelegates()
        {
            return listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        public int GetPersistentEventCount()
        {
            return 0;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveDelegate(call);
        }

        public void Invoke()
        {
            foreach (Delegate each in GetDelegates())
            {
                ((UnityAction)each)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveDelegate(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate each in GetDelegates())
            {
                ((UnityAction<T0>)each)(arg0);
            }
        }
    }
}
