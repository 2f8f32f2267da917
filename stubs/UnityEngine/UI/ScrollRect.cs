// Stand-in for the Unity engine (UnityEngine.UI): ScrollRect. It moves its content inside the
// viewport for normalised positions and invokes onValueChanged after the frame in which the
// content moved. There is no pointer here, so scroll and drag events move nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, there is no movement type, elasticity, inertia, velocity or
    /// scrollbar link, and LateUpdate only reports moves. Content placed past its edges, even by
    /// the normalised setters with values outside 0..1, stays there; Unity's Elastic and Clamped
    /// modes would pull it back or clamp it.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private bool m_Horizontal = true;

        [SerializeField]
        private bool m_Vertical = true;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        // Runtime state: not copied by Instantiate, as Unity doesn't serialize it.
        [NonSerialized]
        private Bounds contentBounds;

        [NonSerialized]
        private Bounds viewBounds;

        [NonSerialized]
        private bool hasPreviousState;

        [NonSerialized]
        private Vector2 previousPosition;

        [NonSerialized]
        private Vector2 previousNormalizedPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public bool horizontal
        {
            get { return m_Horizontal; }
            set { m_Horizontal = value; }
        }

        public bool vertical
        {
            get { return m_Vertical; }
            set { m_Vertical = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>The viewport, or this object's rect when there is none.</summary>
        protected RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        /// <summary>0 with the content's left edge in view, 1 with its right edge in view.</summary>
        public float horizontalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                return GetNormalizedPosition(contentBounds.min.x, contentBounds.size.x, viewBounds.min.x, viewBounds.size.x);
            }
            set { SetNormalizedPosition(value, 0); }
        }

        /// <summary>0 with the content's bottom edge in view, 1 with its top edge in view.</summary>
        public float verticalNormalizedPosition
        {
            get
            {
                UpdateBounds();
                return GetNormalizedPosition(contentBounds.min.y, contentBounds.size.y, viewBounds.min.y, viewBounds.size.y);
            }
            set { SetNormalizedPosition(value, 1); }
        }

        private static float GetNormalizedPosition(float contentMin, float contentSize, float viewMin, float viewSize)
        {
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
            {
                return viewMin > contentMin ? 1 : 0;
            }

            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }

            // Unity first makes sure the canvas layout has been rebuilt before measuring, and
            // zeroes the velocity on that axis when it moves the content. Here the bounds are
            // measured as they stand.
            UpdateBounds();
            float contentMin = axis == 0 ? contentBounds.min.x : contentBounds.min.y;
            float contentSize = axis == 0 ? contentBounds.size.x : contentBounds.size.y;
            float viewMin = axis == 0 ? viewBounds.min.x : viewBounds.min.y;
            float viewSize = axis == 0 ? viewBounds.size.x : viewBounds.size.y;

            float hiddenLength = contentSize - viewSize;
            float wantedContentMin = viewMin - value * hiddenLength;

            Vector3 localPosition = m_Content.localPosition;
            float current = axis == 0 ? localPosition.x : localPosition.y;
            float wanted = current + wantedContentMin - contentMin;
            if (Mathf.Abs(current - wanted) > 0.01f)
            {
                if (axis == 0)
                {
                    localPosition.x = wanted;
                }
                else
                {
                    localPosition.y = wanted;
                }

                m_Content.localPosition = localPosition;
                UpdateBounds();
            }
        }

        public virtual void OnScroll(PointerEventData data)
        {
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
        }

        /// <summary>
        /// Measures the viewport and the content in the viewport's space. Content smaller than
        /// the viewport counts as viewport-sized, grown around its pivot.
        /// </summary>
        protected void UpdateBounds()
        {
            RectTransform view = viewRect;
            Rect rect = view.rect;
            viewBounds = new Bounds(new Vector3(rect.center.x, rect.center.y, 0), new Vector3(rect.size.x, rect.size.y, 0));

            if (m_Content == null)
            {
                contentBounds = new Bounds();
                return;
            }

            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 first = view.InverseTransformPoint(corners[0]);
            float minX = first.x, minY = first.y, maxX = first.x, maxY = first.y;
            for (int i = 1; i < 4; i++)
            {
                Vector3 corner = view.InverseTransformPoint(corners[i]);
                minX = Mathf.Min(minX, corner.x);
                minY = Mathf.Min(minY, corner.y);
                maxX = Mathf.Max(maxX, corner.x);
                maxY = Mathf.Max(maxY, corner.y);
            }

            Vector2 pivot = m_Content.pivot;
            GrowToView(ref minX, ref maxX, rect.width, pivot.x);
            GrowToView(ref minY, ref maxY, rect.height, pivot.y);
            contentBounds = new Bounds(new Vector3((minX + maxX) / 2, (minY + maxY) / 2, 0),
                new Vector3(maxX - minX, maxY - minY, 0));
        }

        private static void GrowToView(ref float min, ref float max, float viewSize, float pivot)
        {
            float extra = viewSize - (max - min);
            if (extra > 0)
            {
                min -= extra * pivot;
                max += extra * (1 - pivot);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            hasPreviousState = false;
        }

        /// <summary>After each frame, reports a moved content through onValueChanged.</summary>
        protected virtual void LateUpdate()
        {
            if (m_Content == null)
            {
                return;
            }

            Vector2 position = m_Content.anchoredPosition;
            Vector2 normalized = normalizedPosition;
            // Unity reports when the view bounds, the content bounds or anchoredPosition differ
            // from the last recorded state. Here only a change of anchoredPosition or of the
            // normalised position counts, so a resize that leaves both the same goes unreported.
            if (hasPreviousState && (position != previousPosition || normalized != previousNormalizedPosition))
            {
                m_OnValueChanged.Invoke(normalized);
            }

            hasPreviousState = true;
            previousPosition = position;
            previousNormalizedPosition = normalized;
        }
    }
}
