/*
 * Sizes this RectTransform from other RectTransforms. Its width follows the horizontal target's
 * width plus an offset, and its height follows the vertical target's height plus an offset. Match
 * runs every frame when updateEveryFrame is set, in the editor too, or it can be called directly.
 */
using UnityEngine;

namespace CardCreator.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformMatcher : MonoBehaviour
    {
        [Header("Horizontal")]
        [SerializeField] private RectTransform horizontalTarget;
        [SerializeField] private float horizontalOffset;

        [Header("Vertical")]
        [SerializeField] private RectTransform verticalTarget;
        [SerializeField] private float verticalOffset;

        [Header("Settings")]
        [SerializeField] private bool updateEveryFrame;

        private RectTransform rectTransform;

        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            if (updateEveryFrame)
            {
                Match();
            }
        }

        /// <summary>
        /// Each axis is set on its own, and a null target leaves that axis unchanged. For example,
        /// a target 200 wide with an offset of -20 gives a width of 180.
        /// </summary>
        public void Match()
        {
            // Makes sure the cached RectTransform is assigned even if Match is reached before
            // Awake has run.
            GetRectTransform();
            
            if (horizontalTarget != null)
            {
                rectTransform.sizeDelta = new Vector2(horizontalTarget.rect.width + horizontalOffset, rectTransform.sizeDelta.y);
            }

            if (verticalTarget != null)
            {
                rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, verticalTarget.rect.height + verticalOffset);
            }
        }

        private RectTransform GetRectTransform()
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }

            return rectTransform;
        }
    }
}
