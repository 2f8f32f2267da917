/*
 * Reports where a pointer presses or drags on this rect through OnTouched. The point is in the
 * rect's local space, or divided by the rect's size when relative is set.
 */
using CardCreator.UnityEvents;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class TouchNotifier : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        [Header("Options")]
        [SerializeField] protected bool relative;

        [SerializeField]
        public Vector2Event OnTouched = new Vector2Event();

        protected RectTransform rectTransform;

        protected void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            Notify(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            Notify(eventData);
        }

        protected void Notify(PointerEventData eventData)
        {
            Vector2 point;

            // Points that cannot be projected onto the rect's plane are dropped. Local points are
            // measured from the pivot, so relative values are fractions of width and height from
            // the pivot. For example, a 200x100 rect with a centered pivot, touched at its
            // top-right corner, gives (0.5, 0.5). Drags outside the rect still report values
            // beyond its extent.
            if (OnTouched != null && RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, eventData.position, eventData.pressEventCamera, out point))
            {
                if (relative)
                {
                    Rect rect = rectTransform.rect;
                    point = new Vector2(point.x / rect.width, point.y / rect.height);
                }

                OnTouched.Invoke(point);
            }
        }
    }
}
