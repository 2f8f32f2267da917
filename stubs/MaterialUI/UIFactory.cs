// Stand-in for the MaterialUI asset: an internal helper that builds the child objects (labels,
// icons, fields) that MaterialUI's prefabs would hold, for objects made in code.
using UnityEngine;

namespace MaterialUI
{
    internal static class UIFactory
    {
        /// <summary>Makes a new UI object (with a RectTransform) under the parent.</summary>
        public static GameObject CreateObject(string name, Transform parent)
        {
            GameObject gameObject = new GameObject(name);
            if (gameObject.GetComponent<RectTransform>() == null)
            {
                gameObject.AddComponent<RectTransform>();
            }

            if (parent != null)
            {
                gameObject.transform.SetParent(parent, false);
            }

            return gameObject;
        }

        /// <summary>Makes a new UI object under the parent and adds a T to it.</summary>
        public static T CreateChild<T>(string name, Transform parent) where T : Component
        {
            return CreateObject(name, parent).AddComponent<T>();
        }
    }
}
