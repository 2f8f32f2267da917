// Stand-in for the Unity engine (UnityEngine): GameObject, a named holder of components in a
// transform tree. Its transform is always a RectTransform here, so UI code finds one everywhere.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static GameObject s_Constructing;

        internal readonly List<Component> m_Components = new List<Component>();
        private readonly Transform m_Transform;
        private bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            GameObject outer = s_Constructing;
            s_Constructing = this;
            try
            {
                m_Transform = new RectTransform();
            }
            finally
            {
                s_Constructing = outer;
            }
            m_Components.Add(m_Transform);
            SceneRegistry.Add(this);
        }

        public GameObject(string name, params Type[] components)
            : this(name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is stored here. Unity accepts only layers 0 to 31 and logs an error for other
        /// values.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any string is accepted as a tag here. Unity throws a UnityException when the tag is
            // not defined in the project's tag list.
            set { m_Tag = value ?? "Untagged"; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_Destroyed)
                {
                    return false;
                }
                Transform parent = m_Transform.parent;
                return (object)parent == null || parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            // A destroyed object returns here silently. Unity throws a MissingReferenceException
            // when SetActive is called on a destroyed GameObject.
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            Lifecycle.ApplyActivationChange(this, wasActive);
        }

        /// <summary>Sets activeSelf without running any lifecycle method (Instantiate builds clones this way).</summary>
        internal void SetActiveRaw(bool value)
        {
            m_ActiveSelf = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the components named by [RequireComponent] first, then runs Awake and OnEnable when active.</summary>
        public Component AddComponent(Type componentType)
        {
            if (m_Destroyed)
            {
                throw new InvalidOperationException("The object of type 'GameObject' has been destroyed but you are still trying to access it.");
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return m_Transform;
            }
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + componentType.FullName);
                return null;
            }
            AddRequiredComponents(componentType);
            Component component = Construct(componentType);
            if (component == null)
            {
                return null;
            }
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null && activeInHierarchy)
            {
                Lifecycle.AwakeAndEnable(behaviour);
            }
            return component;
        }

        private void AddRequiredComponents(Type componentType)
        {
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type requiredType in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (requiredType != null && !requiredType.IsAbstract && GetComponent(requiredType) == null)
                    {
                        AddComponent(requiredType);
                    }
                }
            }
        }

        /// <summary>Constructs the component on this object and registers it; no lifecycle method runs.</summary>
        internal Component Construct(Type componentType)
        {
            Component component;
            GameObject outer = s_Constructing;
            s_Constructing = this;
            try
            {
                component = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally
            {
                s_Constructing = outer;
            }
            component.m_GameObject = this;
            m_Components.Add(component);
            MonoBehaviour behaviour = component as MonoBehaviour;
            if (behaviour != null)
            {
                SceneRegistry.AddBehaviour(behaviour);
            }
            component.OnAddedToGameObject();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectOwn(result);
            return result.ToArray();
        }

        private void CollectOwn<T>(List<T> result)
        {
            foreach (Component c in m_Components)
            {
                if (c is T && !c.m_Destroyed)
                {
                    result.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        /// <summary>Depth first over this object and its children; inactive ones only when asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return default(T);
            }
            T own = GetComponent<T>();
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            CollectInChildren(result, includeInactive);
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            CollectOwn(result);
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.CollectInChildren(result, includeInactive);
            }
        }

        /// <summary>This object, then its parents; as in Unity, only active objects are searched.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; (object)t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    T found = t.gameObject.GetComponent<T>();
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return default(T);
        }

        /// <summary>The first active GameObject with this name, or a path such as "Parent/Child".</summary>
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in SceneRegistry.GameObjects())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
                {
                    continue;
                }
                if (parts.Length == 1)
                {
                    return go;
                }
                Transform t = go.transform;
                bool matches = true;
                for (int i = parts.Length - 2; i >= 0 && matches; i--)
                {
                    t = t.parent;
                    matches = (object)t != null && t.name == parts[i];
                }
                if (matches && (!name.StartsWith("/") || (object)t.parent == null))
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // An undefined tag simply finds nothing and gives null in this stub. Unity throws a
            // UnityException for a tag that is not defined.
            foreach (GameObject go in SceneRegistry.GameObjects())
            {
                if (go.activeInHierarchy && go.tag == tag)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
