// Stand-in for the MaterialUI asset: the extension methods the project calls (namespace
// MaterialUI): GetAddComponent, InvokeIfNotNull and Graphic.SetImage.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MaterialUI
{
    public static class ExtensionMethods
    {
        /// <summary>Returns the component of type T on the object, adding one when there is none.</summary>
        public static T GetAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                component = gameObject.AddComponent<T>();
            }

            return component;
        }

        /// <summary>Returns the component of type T on the component's object, adding one when there is none.</summary>
        public static T GetAddComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.GetAddComponent<T>();
        }

        public static void InvokeIfNotNull(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void InvokeIfNotNull<T>(this Action<T> action, T parameter)
        {
            if (action != null)
            {
                action(parameter);
            }
        }

        public static void InvokeIfNotNull(this UnityEvent unityEvent)
        {
            if (unityEvent != null)
            {
                unityEvent.Invoke();
            }
        }

        public static void InvokeIfNotNull<T>(this UnityEvent<T> unityEvent, T parameter)
        {
            if (unityEvent != null)
            {
                unityEvent.Invoke(parameter);
            }
        }

        /// <summary>Shows the sprite on the graphic when it is an Image; other graphics keep theirs.</summary>
        public static void SetImage(this Graphic graphic, Sprite sprite)
        {
            Image image = graphic as Image;
            if (image != null)
            {
                image.sprite = sprite;
            }
        }
    }
}
