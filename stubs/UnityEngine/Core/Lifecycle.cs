// Stand-in for the Unity engine (UnityEngine): engine-internal bookkeeping. Finds the lifecycle
// methods (Awake, OnEnable, Start, Update, ...) by name, private ones too, and keeps the list of
// live objects that the Find functions search.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>The parameterless instance method of that name, searched from the most derived type upward.</summary>
        internal static MethodInfo Find(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!s_Methods.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                s_Methods[type] = byName;
            }
            MethodInfo method;
            if (!byName.TryGetValue(name, out method))
            {
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo candidate in t.GetMethods(DeclaredInstance))
                    {
                        if (candidate.Name == name && candidate.GetParameters().Length == 0 && !candidate.IsAbstract && !candidate.ContainsGenericParameters)
                        {
                            method = candidate;
                            break;
                        }
                    }
                    if (method != null)
                    {
                        break;
                    }
                }
                byName[name] = method;
            }
            return method;
        }

        internal static bool Has(object target, string name)
        {
            return Find(target.GetType(), name) != null;
        }

        /// <summary>Calls the method if the type has one; an exception is logged, as the player does.</summary>
        internal static void Call(object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                // The return value is discarded. A Start written as an IEnumerator therefore only
                // creates its iterator, and its body never runs. Unity runs such a Start as a
                // coroutine.
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal static void AwakeAndEnable(MonoBehaviour behaviour)
        {
            if (!behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled && !behaviour.m_Destroyed && behaviour.gameObject.activeInHierarchy)
            {
                Enable(behaviour);
            }
        }

        internal static void Enable(MonoBehaviour behaviour)
        {
            if (behaviour.m_EnabledCalled)
            {
                return;
            }
            behaviour.m_EnabledCalled = true;
            if (!behaviour.m_Started && !behaviour.m_StartPending)
            {
                behaviour.m_StartPending = true;
                SceneRegistry.s_PendingStart.Add(behaviour);
            }
            Call(behaviour, "OnEnable");
        }

        internal static void Disable(MonoBehaviour behaviour)
        {
            if (!behaviour.m_EnabledCalled)
            {
                return;
            }
            behaviour.m_EnabledCalled = false;
            Call(behaviour, "OnDisable");
        }

        /// <summary>Runs the transitions after activeSelf or the parent changed.</summary>
        internal static void ApplyActivationChange(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
            {
                Activate(go);
            }
            else if (wasActive && !isActive)
            {
                Deactivate(go);
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour != null && !behaviour.m_Destroyed)
                {
                    AwakeAndEnable(behaviour);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (go.activeInHierarchy && child.gameObject.activeSelf && !child.gameObject.m_Destroyed)
                {
                    Activate(child.gameObject);
                }
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour != null && !behaviour.m_Destroyed)
                {
                    CoroutineScheduler.StopAll(behaviour);
                    Disable(behaviour);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.activeSelf)
                {
                    Deactivate(child.gameObject);
                }
            }
        }

        /// <summary>Destroys now: OnDisable and OnDestroy on the object's behaviours and all its children's.</summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy)
                {
                    Deactivate(go);
                }
                DestroyTree(go);
                Transform parent = go.transform.parent;
                if ((object)parent != null)
                {
                    parent.m_Children.Remove(go.transform);
                    go.transform.m_Parent = null;
                }
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                if (component is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                {
                    CoroutineScheduler.StopAll(behaviour);
                    Disable(behaviour);
                    if (behaviour.m_Awoken)
                    {
                        Call(behaviour, "OnDestroy");
                    }
                    SceneRegistry.RemoveBehaviour(behaviour);
                }
                component.m_Destroyed = true;
                if (component.gameObject != null)
                {
                    component.gameObject.m_Components.Remove(component);
                }
                return;
            }
            if (obj is ScriptableObject)
            {
                Call(obj, "OnDisable");
                Call(obj, "OnDestroy");
                SceneRegistry.RemoveAsset(obj);
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour behaviour = c as MonoBehaviour;
                if (behaviour != null && !behaviour.m_Destroyed)
                {
                    CoroutineScheduler.StopAll(behaviour);
                    if (behaviour.m_Awoken)
                    {
                        Call(behaviour, "OnDestroy");
                    }
                    SceneRegistry.RemoveBehaviour(behaviour);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            SceneRegistry.Remove(go);
        }
    }

    /// <summary>The live objects: GameObjects, MonoBehaviours (for the frame loop) and ScriptableObjects.</summary>
    internal static class SceneRegistry
    {
        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly HashSet<GameObject> s_GameObjectSet = new HashSet<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly HashSet<MonoBehaviour> s_BehaviourSet = new HashSet<MonoBehaviour>();
        private static readonly List<Object> s_Assets = new List<Object>();
        internal static readonly List<MonoBehaviour> s_PendingStart = new List<MonoBehaviour>();

        internal static void Add(GameObject go)
        {
            if (s_GameObjectSet.Add(go))
            {
                s_GameObjects.Add(go);
            }
        }

        internal static void Remove(GameObject go)
        {
            if (s_GameObjectSet.Remove(go))
            {
                s_GameObjects.Remove(go);
            }
        }

        internal static void AddBehaviour(MonoBehaviour behaviour)
        {
            if (s_BehaviourSet.Add(behaviour))
            {
                s_Behaviours.Add(behaviour);
            }
        }

        internal static void RemoveBehaviour(MonoBehaviour behaviour)
        {
            if (s_BehaviourSet.Remove(behaviour))
            {
                s_Behaviours.Remove(behaviour);
            }
        }

        internal static void AddAsset(Object asset)
        {
            s_Assets.Add(asset);
        }

        internal static void RemoveAsset(Object asset)
        {
            s_Assets.Remove(asset);
        }

        internal static GameObject[] GameObjects()
        {
            return s_GameObjects.ToArray();
        }

        internal static MonoBehaviour[] Behaviours()
        {
            return s_Behaviours.ToArray();
        }

        /// <summary>Live objects of type T: GameObjects, their components and ScriptableObjects.</summary>
        internal static IEnumerable<T> FindAll<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in GameObjects())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                T self = go as T;
                if (self != null)
                {
                    yield return self;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    T found = c as T;
                    if (found != null && !c.m_Destroyed)
                    {
                        yield return found;
                    }
                }
            }
            foreach (Object asset in s_Assets.ToArray())
            {
                T found = asset as T;
                if (found != null && !asset.m_Destroyed)
                {
                    yield return found;
                }
            }
        }
    }
}
