// Stand-in for the Unity engine (UnityEngine): what Object.Instantiate does. A GameObject tree is
// copied with its components; the fields Unity serializes (public or [SerializeField]) are copied,
// and references to objects inside the copied tree point at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags DeclaredInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxDepth = 10;

        private class IdentityComparer : IEqualityComparer<object>
        {
            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        internal static T Instantiate<T>(T original, Transform parent, bool worldPositionStays, bool setPose, Vector3 position, Quaternion rotation) where T : Object
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Component originalComponent = original as Component;
            GameObject source = original as GameObject ?? (originalComponent != null ? originalComponent.gameObject : null);
            if (source == null)
            {
                return (T)CloneAsset(original);
            }

            Dictionary<object, object> map = new Dictionary<object, object>(new IdentityComparer());
            GameObject root = BuildTree(source, null, map);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map, 0);
                }
            }

            root.transform.SetParent(parent, worldPositionStays);
            if (setPose)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            root.SetActiveRaw(source.activeSelf);
            Lifecycle.ApplyActivationChange(root, false);
            return (T)map[original];
        }

        private static Object CloneAsset(Object original)
        {
            ScriptableObject asset = original as ScriptableObject;
            if (asset == null)
            {
                return original.CloneAsset();
            }
            ScriptableObject copy = ScriptableObject.Construct(asset.GetType());
            CopyFields(asset, copy, new Dictionary<object, object>(new IdentityComparer()), 0);
            copy.name = asset.name + "(Clone)";
            copy.AwakeAndEnable();
            return copy;
        }

        // Builds the copies of the objects and components (inactive, so no lifecycle method runs yet).
        private static GameObject BuildTree(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.SetActiveRaw(parent != null && source.activeSelf);
            copy.layer = source.layer;
            copy.tag = source.tag;
            map[source] = copy;
            RectTransform sourceRect = (RectTransform)source.transform;
            RectTransform copyRect = (RectTransform)copy.transform;
            // The Transform copy gets its state from CopyLayoutFrom below, not from CopyFields,
            // which the caller skips for Transforms.
            map[sourceRect] = copyRect;
            if (parent != null)
            {
                copyRect.SetParent(parent, false);
            }
            copyRect.CopyLayoutFrom(sourceRect);
            foreach (Component component in source.m_Components)
            {
                if (component is Transform || component.m_Destroyed)
                {
                    continue;
                }
                Component componentCopy = copy.Construct(component.GetType());
                if (componentCopy == null)
                {
                    continue;
                }
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null)
                {
                    ((Behaviour)componentCopy).enabled = behaviour.enabled;
                }
                map[component] = componentCopy;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                BuildTree(child.gameObject, copyRect, map);
            }
            return copy;
        }

        private static bool IsEngineBase(Type type)
        {
            return type == typeof(object) || type == typeof(Object) || type == typeof(Component) || type == typeof(Behaviour)
                || type == typeof(MonoBehaviour) || type == typeof(ScriptableObject);
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                // The engine's own types keep their state in plain private fields: all of it is copied.
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(DeclaredInstance))
                {
                    if (field.IsDefined(typeof(NonSerializedAttribute), false) || !IsSerializableType(field.FieldType))
                    {
                        continue;
                    }
                    if (!engineType && (field.IsInitOnly || !(field.IsPublic || field.IsDefined(typeof(SerializeField), false))))
                    {
                        continue;
                    }
                    field.SetValue(to, CopyValue(field.GetValue(from), map, depth));
                }
            }
        }

        private static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(type.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract || type.IsPointer)
            {
                return false;
            }
            if (type.Assembly == typeof(object).Assembly)
            {
                return false;
            }
#pragma warning disable SYSLIB0050 // [Serializable] is what Unity's serializer looks for, too.
            return type.IsValueType || (type.Attributes & TypeAttributes.Serializable) != 0;
#pragma warning restore SYSLIB0050
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null array, list or serializable class field stays null in the copy here; Unity's
            // serializer has no null for these and gives an empty array or list, or a
            // default-built instance.
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if (unityObject != null)
            {
                object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : unityObject;
            }
            Type type = value.GetType();
            // A struct is copied whole, private and non-serialized fields included, unlike Unity,
            // which carries over only a struct's serialized fields and resets the rest to their
            // defaults.
            if (type.IsValueType || value is string)
            {
                return value;
            }
            // Past MaxDepth the value becomes null here; Unity instead stops serializing at its
            // depth limit and reports a warning.
            if (depth >= MaxDepth || !IsSerializableType(type))
            {
                return null;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map, depth + 1));
                }
                return copy;
            }
            object instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
