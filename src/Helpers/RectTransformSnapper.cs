/*
 * Moves this RectTransform so that a chosen anchor point on it lands on a chosen anchor point of a
 * target rect, plus an offset, all in world space. Snap runs from the context menu, from callers,
 * or every LateUpdate when updateEveryFrame is set. It also runs in edit mode.
 */
using UnityEngine;
using Atto;

namespace CardCreator.Helpers
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformSnapper : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] protected RectTransform target = null;

        [Header("Settings")]
        [SerializeField] protected TextAnchor anchor = TextAnchor.UpperLeft;
        [SerializeField] protected TextAnchor targetAnchor = TextAnchor.UpperLeft;
        /// <summary>
        /// Added in world units after alignment.
        /// </summary>
        [SerializeField] protected Vector2 offset = Vector2.zero;
        [SerializeField] protected bool updateEveryFrame = false;

        RectTransform rectTransform;

        public RectTransform Target { get => target; set => target = value; }
        public TextAnchor Anchor { get => anchor; set => anchor = value; }
        public TextAnchor TargetAnchor { get => targetAnchor; set => targetAnchor = value; }
        public Vector2 Offset { get => offset; set => offset = value; }

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        [ContextMenu("Snap")]
        public void Snap()
        {
            if (target != null)
            {
                // Fetched lazily so Snap works even before rectTransform has been assigned.
                GetRectTransform();

                Rect worldRect = rectTransform.GetWorldRect();
                Rect targetWorldRect = target.GetWorldRect();

                // Distance from this rect's anchor point to its position, kept so the position can
                // be rebuilt from the target point.
                Vector2 localPositionDiff = rectTransform.position - (Vector3)GetAnchorPoint(worldRect,  anchor);
                // Example: a 100x50 rect at (0,0) with position (50,25) and UpperLeft gives a diff
                // of (50,-25). A 40x40 target at (200,100) with LowerRight gives (240,100), so the
                // new position is (290,75).
                Vector3 snappedPosition = GetAnchorPoint(targetWorldRect, targetAnchor) + localPositionDiff + offset;
                rectTransform.position = snappedPosition;
            }
        }

        void LateUpdate()
        {
            if (updateEveryFrame)
            {
                Snap();
            }
        }

        /// <summary>
        /// Maps each of the nine anchors to a corner, edge midpoint or centre of a world rect whose
        /// y grows upward. Unlisted values fall back to UpperLeft.
        /// </summary>
        Vector2 GetAnchorPoint(Rect rect, TextAnchor anchor)
        {
            Vector2 point;
            switch (anchor)
            {
                default: case TextAnchor.UpperLeft: point = rect.min + Vector2.up * rect.height; break;
                case TextAnchor.UpperCenter: point = rect.max + Vector2.left * rect.width/2f; break;
                case TextAnchor.UpperRight: point = rect.max; break;
                case TextAnchor.MiddleLeft: point = rect.min + Vector2.up * (rect.height/2f); break;
                case TextAnchor.MiddleCenter: point = rect.center; break;
                case TextAnchor.MiddleRight: point = rect.max + Vector2.down * rect.height/2f; break;
                case TextAnchor.LowerLeft: point = rect.min; break;
                case TextAnchor.LowerCenter: point = rect.min + Vector2.right * rect.width/2f; break;
                case TextAnchor.LowerRight: point = rect.min + Vector2.right * rect.width; break;
            }
            return point;
        }

        RectTransform GetRectTransform()
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }

            return rectTransform;
        }
    }
}
