// Stand-in for the Atto library (Atto.TransformExtensions): helpers over the transform tree.
using UnityEngine;

namespace Atto
{
    public static class TransformExtensions
    {
        /// <summary>The <typeparamref name="T"/> on the component's GameObject, added when there is none.</summary>
        public static T GetOrAddComponent<T>(this Component component) where T : Component
        {
            T found = component.GetComponent<T>();
            if (found == null)
            {
                found = component.gameObject.AddComponent<T>();
            }
            return found;
        }

        /// <summary>The <typeparamref name="T"/> on the GameObject, added when there is none.</summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T found = gameObject.GetComponent<T>();
            if (found == null)
            {
                found = gameObject.AddComponent<T>();
            }
            return found;
        }

        /// <summary>The world-space rectangle spanned by the transform's corners (x/y plane).</summary>
        public static Rect GetWorldRect(this RectTransform rectTransform)
        {
            Vector3[] corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);
            float xMin = Mathf.Min(Mathf.Min(corners[0].x, corners[1].x), Mathf.Min(corners[2].x, corners[3].x));
            float xMax = Mathf.Max(Mathf.Max(corners[0].x, corners[1].x), Mathf.Max(corners[2].x, corners[3].x));
            float yMin = Mathf.Min(Mathf.Min(corners[0].y, corners[1].y), Mathf.Min(corners[2].y, corners[3].y));
            float yMax = Mathf.Max(Mathf.Max(corners[0].y, corners[1].y), Mathf.Max(corners[2].y, corners[3].y));
            return Rect.MinMaxRect(xMin, yMin, xMax, yMax);
        }

        /// <summary>Destroys every child (as Object.Destroy does, at the end of the frame).</summary>
        public static void ClearChildren(this Transform transform)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Creates a child GameObject named <paramref name="name"/> whose RectTransform fills the parent.
        /// </summary>
        public static RectTransform CreateContainer(this RectTransform parent, string name)
        {
            GameObject child = new GameObject(name, typeof(RectTransform));
            child.layer = parent.gameObject.layer;
            RectTransform container = child.GetComponent<RectTransform>();
            container.SetParent(parent, false);
            container.anchorMin = Vector2.zero;
            container.anchorMax = Vector2.one;
            container.pivot = new Vector2(0.5f, 0.5f);
            container.offsetMin = Vector2.zero;
            container.offsetMax = Vector2.zero;
            container.localScale = Vector3.one;
            return container;
        }

        /// <summary>The nearest <typeparamref name="T"/>: on the transform itself, else on the closest parent.</summary>
        public static T GetComponentTowardsRoot<T>(this Transform transform) where T : Component
        {
            for (Transform current = transform; current != null; current = current.parent)
            {
                T found = current.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>The <typeparamref name="T"/> closest to the root among the transform and its parents.</summary>
        public static T GetFarthestComponentTowardsRoot<T>(this Transform transform) where T : Component
        {
            T farthest = null;
            for (Transform current = transform; current != null; current = current.parent)
            {
                T found = current.GetComponent<T>();
                if (found != null)
                {
                    farthest = found;
                }
            }
            return farthest;
        }
    }
}
