/*
 * Raises events when this element starts or stops overlapping the rect of the nearest ScrollRect
 * above it, comparing in world space. Awake finds the ScrollRect by searching toward the root.
 * Visibility is checked again on every scroll value change and compared with the last known state,
 * so each event fires only on a change.
 */
using Atto;
using CardCreator.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using EventX = CardCreator.Utils.EventX;

namespace CardCreator.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRectContentNotifier : MonoBehaviour
    {
        public EventX OnBecameVisible = new EventX("event");
        public EventX OnBecameInvisible = new EventX("event");

        private RectTransform rectTransform;
        private ScrollRect scroll;
        private RectTransform scrollTransform;
        private bool currentlyVisible;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            scroll = transform.GetComponentTowardsRoot<ScrollRect>();
            scrollTransform = scroll.GetComponent<RectTransform>();
        }

        private void Start()
        {
            // Starting from the opposite of the current visibility forces one event at Start,
            // which tells listeners the initial state.
            currentlyVisible = !IsVisible();
            CheckVisibility();

            scroll.onValueChanged.AddListener(OnScroll);
        }

        private void OnDestroy()
        {
            scroll.onValueChanged.RemoveListener(OnScroll);
        }

        private void OnScroll(Vector2 position)
        {
            CheckVisibility();
        }

        private void CheckVisibility()
        {
            bool currentlyVisible = IsVisible();

            if (currentlyVisible != this.currentlyVisible)
            {
                if (currentlyVisible)
                {
                    OnBecameVisible.Invoke();
                }
                else
                {
                    OnBecameInvisible.Invoke();
                }

                this.currentlyVisible = currentlyVisible;
            }
        }

        /// <summary>
        /// Compares world rects, so both rects share one space whatever their parents are. Any
        /// partial overlap counts as visible.
        /// </summary>
        private bool IsVisible()
        {
            Rect rect = rectTransform.GetWorldRect();
            Rect scrollRect = scrollTransform.GetWorldRect();
            return rect.Overlaps(scrollRect);
        }
    }
}
