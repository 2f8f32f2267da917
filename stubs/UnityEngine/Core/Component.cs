// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public Component()
        {
            // AddComponent names the owner before constructing, so gameObject works in constructors.
            m_GameObject = GameObject.s_Constructing;
            GameObject.s_Constructing = null;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject != null ? m_GameObject.transform : this as Transform; }
        }

        public string tag
        {
            get { return m_GameObject.tag; }
            set { m_GameObject.tag = value; }
        }

        internal override string GetName()
        {
            return m_GameObject != null ? m_GameObject.name : base.GetName();
        }

        internal override void SetName(string value)
        {
            if (m_GameObject != null)
            {
                m_GameObject.name = value;
            }
            else
            {
                base.SetName(value);
            }
        }

        public T GetComponent<T>()
        {
            return m_GameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return m_GameObject.GetComponent(type);
        }

        public T GetComponentInChildren<T>()
        {
            return m_GameObject.GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return m_GameObject.GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return m_GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return m_GameObject.GetComponentInParent<T>();
        }

        public T[] GetComponents<T>()
        {
            return m_GameObject.GetComponents<T>();
        }

        /// <summary>Called by GameObject right after the component joined it (engine components set themselves up).</summary>
        internal virtual void OnAddedToGameObject()
        {
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                OnEnabledChanged();
            }
        }

        /// <summary>True while the component is enabled and its GameObject is active in the hierarchy.</summary>
        public bool isActiveAndEnabled
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        internal virtual void OnEnabledChanged()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnabledCalled;
        internal bool m_StartPending;

        internal override void OnEnabledChanged()
        {
            if (m_GameObject == null || !m_Awoken || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                return;
            }
            if (enabled)
            {
                Lifecycle.Enable(this);
            }
            else
            {
                Lifecycle.Disable(this);
            }
        }

        /// <summary>Runs the routine at once up to its first yield, then on the frame loop.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineScheduler.Start(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_Owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            CoroutineScheduler.StopByRoutine(this, routine);
        }

        public void StopAllCoroutines()
        {
            CoroutineScheduler.StopAll(this);
        }

        /// <summary>Calls the method of that name (any visibility, no parameters) after time seconds of game time.</summary>
        public void Invoke(string methodName, float time)
        {
            // Only the one-shot form is offered here; Unity's MonoBehaviour also has
            // InvokeRepeating, CancelInvoke and IsInvoking.
            EngineLoop.QueueInvoke(this, methodName, time);
        }
    }
}
