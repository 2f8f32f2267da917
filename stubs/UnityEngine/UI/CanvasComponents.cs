// Stand-in for the Unity engine (UnityEngine.UI): the canvas helpers CanvasScaler and
// GraphicRaycaster, the masks Mask and RectMask2D, and DefaultControls. They keep their
// settings; there is no renderer to scale, clip or hit-test.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField]
        protected float m_ScaleFactor = 1;

        [SerializeField]
        protected float m_DynamicPixelsPerUnit = 1;

        /// <summary>How many screen pixels one UI unit covers.</summary>
        public float scaleFactor
        {
            get { return m_ScaleFactor; }
            set { m_ScaleFactor = Mathf.Max(0.01f, value); }
        }

        /// <summary>Pixels per unit for dynamically created bitmaps such as text glyphs.</summary>
        public float dynamicPixelsPerUnit
        {
            get { return m_DynamicPixelsPerUnit; }
            set { m_DynamicPixelsPerUnit = value; }
        }
    }

    /// <summary>Hit-tests the graphics of its canvas for pointer events (none arrive here).</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }

    /// <summary>Clips children to the shape of the graphic on the same object.</summary>
    public class Mask : UIBehaviour
    {
    }

    /// <summary>Clips children to the object's rect.</summary>
    public class RectMask2D : UIBehaviour
    {
    }

    /// <summary>Makes the standard UI controls as new GameObjects.</summary>
    public static class DefaultControls
    {
        /// <summary>The sprites the controls are made with.</summary>
        public struct Resources
        {
        }

        private static readonly Vector2 ImageElementSize = new Vector2(100f, 100f);

        /// <summary>A GameObject named "Image" with an Image, 100 x 100.</summary>
        public static GameObject CreateImage(Resources resources)
        {
            var gameObject = new GameObject("Image");
            gameObject.AddComponent<Image>();
            RectTransform rectTransform = gameObject.transform as RectTransform;
            if (rectTransform != null)
            {
                rectTransform.sizeDelta = ImageElementSize;
            }

            return gameObject;
        }
    }
}
