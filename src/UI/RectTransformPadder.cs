/*
 * Insets this RectTransform inside its parent by a Padding, allowing for the object's z rotation.
 * The size delta is blended between an unrotated and a quarter-turn value by |sin(angle)|. In the
 * quarter-turn value the padding axes swap and the parent's width/height difference is added. The
 * position is shifted by half the padding imbalance.
 */
using CardCreator.Models;
using UnityEngine;

namespace CardCreator.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformPadder : MonoBehaviour
    {
        [SerializeField] private Padding padding;

        private float currentRotationAngle
        {
            get { return transform.localEulerAngles.z; }
            set { transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, value); }
        }

        private RectTransform rectTransform;
        private RectTransform parent;
        /// <summary>
        /// Lets RecalculateSize set up the references itself, so SetPadding and Refresh work even
        /// when called before Awake.
        /// </summary>
        private bool initializedAsAwake;

        private void Awake()
        {
            InitializeAsAwake();
        }

        public void SetPadding(Padding padding)
        {
            this.padding = padding;
            Refresh();
        }

        public void Refresh()
        {
            RecalculateSize();
        }
        
        private void RecalculateSize()
        {
            InitializeAsAwake();

            // Worked example: for a 400x300 parent with 10 padding on every side, the unrotated
            // value is (-20,-20). The full-rotation value is (-20+(300-400), -20+(400-300)) =
            // (-120,80). At 90 degrees the sine is 1, which gives (-120,80). At 0 or 180 degrees
            // it gives (-20,-20).
            float translatedPaddingLeftRight = padding.Left + padding.Right;
            float translatedPaddingTopBottom = padding.Top + padding.Bottom;
            float fromHeight = parent.rect.width;
            float toHeight = parent.rect.height;
            float fromWidth = parent.rect.height;
            float toWidth = parent.rect.width;

            Vector2 noRotationVector = new Vector2(-translatedPaddingLeftRight, -translatedPaddingTopBottom);
            Vector2 fullRotationVector = new Vector2(-translatedPaddingTopBottom + (fromWidth - fromHeight), -translatedPaddingLeftRight + (toWidth - toHeight));
            float agressiveness = Mathf.Abs(Mathf.Sin(currentRotationAngle * Mathf.Deg2Rad));

            // The position is zeroed before sizing, then set to half the left/right and bottom/top
            // differences. For example, left 30 and right 10 move the rect 10 units right.
            rectTransform.localPosition = Vector3.zero;
            rectTransform.sizeDelta = Vector2.Lerp(noRotationVector, fullRotationVector, agressiveness);
            rectTransform.localPosition = new Vector3((padding.Left - padding.Right), (padding.Bottom - padding.Top), 0.0f) * 0.5f;
        }

        private void InitializeAsAwake()
        {
            if (!initializedAsAwake)
            {
                rectTransform = GetComponent<RectTransform>();
                parent = transform.parent.GetComponent<RectTransform>();
                initializedAsAwake = true;
            }
        }
    }
}
