// Stand-in for the Unity engine (UnityEngine): ScriptableObject, a data asset.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public ScriptableObject()
        {
            SceneRegistry.AddAsset(this);
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        /// <summary>Constructs the asset and calls its Awake and OnEnable, as Unity does.</summary>
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject instance = Construct(type);
            instance.AwakeAndEnable();
            return instance;
        }

        internal static ScriptableObject Construct(Type type)
        {
            return (ScriptableObject)Activator.CreateInstance(type, true);
        }

        /// <summary>Awake and OnEnable, once the asset holds its data (loading fills it in first).</summary>
        internal void AwakeAndEnable()
        {
            Lifecycle.Call(this, "Awake");
            Lifecycle.Call(this, "OnEnable");
        }
    }
}
