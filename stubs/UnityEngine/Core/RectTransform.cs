// Stand-in for the Unity engine (UnityEngine): RectTransform, a Transform with a rectangle laid out
// against its parent's rectangle through anchors, pivot, sizeDelta and anchoredPosition.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3,
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1,
        }

        private static readonly HashSet<RectTransform> s_Resized = new HashSet<RectTransform>();

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition = Vector2.zero;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private float m_PositionZ;
        private Vector2 m_NotifiedSize = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        /// <summary>Takes over another rect's local layout (Instantiate).</summary>
        internal void CopyLayoutFrom(RectTransform other)
        {
            m_AnchorMin = other.m_AnchorMin;
            m_AnchorMax = other.m_AnchorMax;
            m_AnchoredPosition = other.m_AnchoredPosition;
            m_SizeDelta = other.m_SizeDelta;
            m_Pivot = other.m_Pivot;
            m_PositionZ = other.m_PositionZ;
            m_NotifiedSize = other.m_NotifiedSize;
            localRotation = other.localRotation;
            localScale = other.localScale;
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set
            {
                m_AnchorMin = value;
                MarkResized();
            }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set
            {
                m_AnchorMax = value;
                MarkResized();
            }
        }

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set
            {
                m_SizeDelta = value;
                MarkResized();
            }
        }

        public Vector2 pivot
        {
            get { return m_Pivot; }
            set { m_Pivot = value; }
        }

        /// <summary>The lower-left corner relative to the anchors.</summary>
        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
                MarkResized();
            }
        }

        /// <summary>The upper-right corner relative to the anchors.</summary>
        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
                MarkResized();
            }
        }

        /// <summary>The rectangle in local space: its size follows the parent's size between the anchors plus sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = ParentRect().size;
                Vector2 own = Vector2.Scale(size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * own.x, -m_Pivot.y * own.y, own.x, own.y);
            }
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = m_Parent as RectTransform;
            return (object)parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
        }

        // The point of the parent's rect that anchoredPosition is measured from.
        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            Vector2 anchor = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
            return parentRect.min + Vector2.Scale(parentRect.size, anchor);
        }

        internal override Vector3 LocalPositionCore
        {
            get
            {
                Vector2 p = AnchorReference() + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_PositionZ);
            }
            set
            {
                m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference();
                m_PositionZ = value.z;
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 delta = m_SizeDelta;
            delta[i] = size - ParentRect().size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = delta;
        }

        /// <summary>Anchors to one edge of the parent, inset from it, with the given size along that axis.</summary>
        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool fromEnd = edge == Edge.Top || edge == Edge.Right;
            float anchor = fromEnd ? 1f : 0f;
            Vector2 min = m_AnchorMin;
            Vector2 max = m_AnchorMax;
            min[axis] = anchor;
            max[axis] = anchor;
            m_AnchorMin = min;
            m_AnchorMax = max;
            Vector2 delta = m_SizeDelta;
            delta[axis] = size;
            m_SizeDelta = delta;
            Vector2 position = m_AnchoredPosition;
            position[axis] = fromEnd ? -inset - size * (1f - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            m_AnchoredPosition = position;
            MarkResized();
        }

        /// <summary>The corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            Matrix4x4 m = localToWorldMatrix;
            fourCornersArray[0] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = m.MultiplyPoint3x4(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = m.MultiplyPoint3x4(new Vector3(r.xMax, r.yMin, 0f));
        }

        internal override void OnParentChanged()
        {
            MarkResized();
        }

        private void MarkResized()
        {
            s_Resized.Add(this);
        }

        /// <summary>
        /// End of frame: calls OnRectTransformDimensionsChange on the behaviours of every rect whose
        /// size changed since it was last told, and of the children that follow it.
        /// </summary>
        internal static void NotifyResized()
        {
            for (int pass = 0; pass < 8 && s_Resized.Count > 0; pass++)
            {
                RectTransform[] resized = new RectTransform[s_Resized.Count];
                s_Resized.CopyTo(resized);
                s_Resized.Clear();
                foreach (RectTransform rt in resized)
                {
                    rt.NotifyIfResized();
                }
            }
        }

        private void NotifyIfResized()
        {
            if (m_Destroyed || gameObject == null)
            {
                return;
            }
            Vector2 size = rect.size;
            if (size == m_NotifiedSize)
            {
                return;
            }
            m_NotifiedSize = size;
            if (gameObject.activeInHierarchy)
            {
                foreach (Component c in gameObject.m_Components.ToArray())
                {
                    MonoBehaviour behaviour = c as MonoBehaviour;
                    if (behaviour != null && behaviour.m_Awoken && !behaviour.m_Destroyed)
                    {
                        Lifecycle.Call(behaviour, "OnRectTransformDimensionsChange");
                    }
                }
            }
            foreach (Transform child in m_Children.ToArray())
            {
                RectTransform childRect = child as RectTransform;
                if ((object)childRect != null)
                {
                    childRect.NotifyIfResized();
                }
            }
        }
    }
}
