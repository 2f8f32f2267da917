// Stand-in for the Unity engine (UnityEngine): Object, the base of everything the engine owns.
// A destroyed Object compares equal to null, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;

        private int m_InstanceId;
        private string m_Name = "";
        internal bool m_Destroyed;

        public Object()
        {
            m_InstanceId = ++s_NextInstanceId;
        }

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return m_Name;
        }

        internal virtual void SetName(string value)
        {
            m_Name = value ?? "";
        }

        /// <summary>A field-by-field copy with its own identity (Instantiate of assets).</summary>
        internal virtual Object CloneAsset()
        {
            // MemberwiseClone copies fields shallowly, so a list or other reference-typed field
            // stays shared between original and copy, whereas Unity's Instantiate gives the copy
            // its own serialized data.
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextInstanceId;
            return copy;
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.m_Destroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroys the object at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null)
            {
                return;
            }
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>No scenes are loaded here, so every object already survives; nothing to do.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Cloner.Instantiate(original, null, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent, false, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return Cloner.Instantiate(original, parent, worldPositionStays, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Cloner.Instantiate(original, null, true, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return Cloner.Instantiate(original, parent, true, true, position, rotation);
        }

        /// <summary>The first live object of type T: components on active GameObjects, or live assets.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in SceneRegistry.FindAll<T>(false))
            {
                return found;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return new List<T>(SceneRegistry.FindAll<T>(false)).ToArray();
        }
    }
}
