/*
 * Animates a ScrollRect vertically so a descendant RectTransform comes fully into view. The
 * animation eases with smootherstep, and its duration is proportional to the distance. ScrollTo
 * measures how far the target pokes past the viewport's top or bottom and turns that into a
 * normalized target. Update then interpolates toward that target each frame. Any user drag cancels
 * the animation and is passed on to the ScrollRect.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Atto;

namespace CardCreator.Helpers
{
    [RequireComponent(typeof(ScrollRect))]
    public class ScrollRectAutoScroller : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// World units per second; the duration is the distance divided by this value.
        /// </summary>
        [SerializeField] protected float scrollSpeed = 10f;

        protected ScrollRect scrollRect = null;
        protected RectTransform rectTransform = null;
        protected RectTransform contentRectTransform = null;

        protected bool autoScrolling;
        protected Vector2 originalNormalizedPosition;
        protected Vector2 targetNormalizedPosition;
        protected float totalScrollTime;
        protected float remainingScrollTime;

        protected void Awake()
        {
            scrollRect = GetComponent<ScrollRect>();
            rectTransform = GetComponent<RectTransform>();
            contentRectTransform = scrollRect.content;
            autoScrolling = false;
        }

        /// <summary>
        /// Time runs down to zero, and the elapsed fraction is eased before lerping, so the motion
        /// starts and ends with zero speed.
        /// </summary>
        protected void Update()
        {
            if (autoScrolling)
            {
                //Get advanced percent
                remainingScrollTime = Mathf.Max(0f, remainingScrollTime - Time.deltaTime);
                float advancedTime = 1f - remainingScrollTime/totalScrollTime;
                float lerpValue = Smootherstep(advancedTime);

                scrollRect.normalizedPosition = Vector2.Lerp(originalNormalizedPosition, targetNormalizedPosition, lerpValue);

                if (remainingScrollTime <= 0f)
                {
                    autoScrolling = false;
                }
            }
        }

        /// <summary>
        /// This handler and the two below cancel any auto-scroll and forward the event, so the user
        /// always overrides it.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData)
        {
            autoScrolling = false;
            scrollRect.OnBeginDrag(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            autoScrolling = false;
            scrollRect.OnEndDrag(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            autoScrolling = false;
            scrollRect.OnDrag(eventData);
        }

        /// <summary>
        /// Works only on descendants and only when the content is taller than the viewport. Content
        /// 1000 high in a 400 viewport gives a range of 600. A target whose top is 60 above the
        /// viewport top adds 0.1 to the normalized y, taking 6 seconds at the default speed.
        /// </summary>
        public void ScrollTo(RectTransform target)
        {
            if (FindObjectTowardsRoot(target.transform, rectTransform))
            {
                Rect rect = rectTransform.GetWorldRect();
                Rect contentRect = contentRectTransform.GetWorldRect();
                float scrollRange = contentRect.height - rect.height;

                //We can only scroll when the content size is bigger than the scroll rect's
                if (scrollRange > 0f)
                {
                    Rect targetRect = target.GetWorldRect();
                    float diffToMax = targetRect.yMax - rect.yMax;
                    float diffToMin = targetRect.yMin - rect.yMin;

                    float pixelOffset = 0;
                    // The top overflow takes priority, so a target taller than the viewport aligns
                    // its top edge.
                    if (diffToMax > 0f)
                    {
                        pixelOffset = diffToMax;
                    }
                    else if (diffToMin < 0f)
                    {
                        pixelOffset = diffToMin;
                    }

                    if (pixelOffset != 0)
                    {
                        float offsetPercent = pixelOffset/scrollRange;

                        float normalizedTarget = scrollRect.normalizedPosition.y + offsetPercent;

                        //Begin auto-Scroll
                        originalNormalizedPosition = scrollRect.normalizedPosition;
                        targetNormalizedPosition = new Vector2(scrollRect.normalizedPosition.x, normalizedTarget);
                        totalScrollTime = Mathf.Abs(pixelOffset)/scrollSpeed;
                        remainingScrollTime = totalScrollTime;
                        autoScrolling = true;
                    }
                }
            }
        }

        /// <summary>
        /// Walks up the parents and returns false when origin is target itself.
        /// </summary>
        protected bool FindObjectTowardsRoot(Transform origin, Transform target)
        {
            bool result = false;
            if (origin != null && origin.parent != null)
            {
                if (origin.parent == target)
                {
                    result = true;
                }
                else
                {
                    result = FindObjectTowardsRoot(origin.parent, target);
                }
            }
            return result;
        }

        /// <summary>
        /// 6t⁵−15t⁴+10t³: it maps 0, 0.5 and 1 to themselves and has zero first and second
        /// derivatives at both ends.
        /// </summary>
        protected float Smootherstep(float t)
        {
            return t * t * t * (t * (6f * t - 15f) + 10f);
        }
    }
}
