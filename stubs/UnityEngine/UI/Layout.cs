// Stand-in for the Unity engine (UnityEngine.UI): the layout components and helpers. They keep
// their settings; no layout pass runs here, so rebuild requests do nothing and children keep
// the sizes and positions they are given.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class LayoutElement : UIBehaviour
    {
        [SerializeField]
        private bool m_IgnoreLayout = false;

        [SerializeField]
        private float m_MinWidth = -1;

        [SerializeField]
        private float m_MinHeight = -1;

        [SerializeField]
        private float m_PreferredWidth = -1;

        [SerializeField]
        private float m_PreferredHeight = -1;

        [SerializeField]
        private float m_FlexibleWidth = -1;

        [SerializeField]
        private float m_FlexibleHeight = -1;

        /// <summary>Whether layout groups leave this element out.</summary>
        public virtual bool ignoreLayout
        {
            get { return m_IgnoreLayout; }
            set { Set(ref m_IgnoreLayout, value); }
        }

        /// <summary>The sizes below are -1 while unset.</summary>
        public virtual float minWidth
        {
            get { return m_MinWidth; }
            set { Set(ref m_MinWidth, value); }
        }

        public virtual float minHeight
        {
            get { return m_MinHeight; }
            set { Set(ref m_MinHeight, value); }
        }

        public virtual float preferredWidth
        {
            get { return m_PreferredWidth; }
            set { Set(ref m_PreferredWidth, value); }
        }

        public virtual float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { Set(ref m_PreferredHeight, value); }
        }

        public virtual float flexibleWidth
        {
            get { return m_FlexibleWidth; }
            set { Set(ref m_FlexibleWidth, value); }
        }

        public virtual float flexibleHeight
        {
            get { return m_FlexibleHeight; }
            set { Set(ref m_FlexibleHeight, value); }
        }

        private void Set<T>(ref T field, T value)
        {
            if (Equals(field, value))
            {
                return;
            }

            field = value;
            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField]
        protected RectOffset m_Padding = new RectOffset(0, 0, 0, 0);

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected float m_Spacing = 0;

        /// <summary>The gap between neighbouring children.</summary>
        public float spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected Vector2 m_CellSize = new Vector2(100, 100);

        [SerializeField]
        protected Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing
        {
            get { return m_Spacing; }
            set { m_Spacing = value; }
        }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Asks for a layout pass over the rect; no layout runs here.</summary>
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }

        /// <summary>Runs a layout pass over the rect at once; no layout runs here.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }

    public static class LayoutUtility
    {
        /// <summary>
        /// The preferred height the rect's enabled LayoutElements give (the larger of their
        /// minimum and preferred heights), or 0 when none sets one.
        /// </summary>
        public static float GetPreferredHeight(RectTransform rect)
        {
            float result = 0;
            if (rect == null)
            {
                return result;
            }

            foreach (LayoutElement element in rect.GetComponents<LayoutElement>())
            {
                if (!element.enabled || element.ignoreLayout)
                {
                    continue;
                }

                result = Mathf.Max(result, Mathf.Max(element.minHeight, element.preferredHeight));
            }

            return result;
        }
    }
}
