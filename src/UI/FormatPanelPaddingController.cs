/*
 * Draws a padding frame from eight images whose anchors are fractions of this object's rect; the
 * middle centre is left empty. SetPadding takes each side as a fraction. Each side should stay
 * between 0 and 1, and left plus right, like top plus bottom, should be at most 1, so that the
 * centre strips keep a non-negative size. For example, Left 0.1 and Top 0.2 place topLeft at x
 * 0..0.1 and y 0.8..1.
 */
using Atto;
using CardCreator.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class FormatPanelPaddingController : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private Image topLeft;
        [SerializeField] private Image topCenter;
        [SerializeField] private Image topRight;
        [SerializeField] private Image middleLeft;
        [SerializeField] private Image middleRight;
        [SerializeField] private Image bottomLeft;
        [SerializeField] private Image bottomCenter;
        [SerializeField] private Image bottomRight;

        /// <summary>
        /// Set color of the padding selection.
        /// </summary>
        /// <param name="color"></param>
        public void SetColor(Color color)
        {
            topLeft.color = color;
            topCenter.color = color;
            topRight.color = color;
            middleLeft.color = color;
            middleRight.color = color;
            bottomLeft.color = color;
            bottomCenter.color = color;
            bottomRight.color = color;
        }

        /// <summary>
        /// Set padding size.
        /// </summary>
        /// <param name="padding"></param>
        public void SetPadding(Models.Padding padding)
        {
            // Row by row: the top strip spans from 1 − Top to 1, the middle row spans from Bottom
            // to 1 − Top, and the bottom strip spans from 0 to Bottom.
            SetAnchors(topLeft.rectTransform, 0, padding.Left, 1 - padding.Top, 1);
            SetAnchors(topCenter.rectTransform, padding.Left, 1 - padding.Right, 1 - padding.Top, 1);
            SetAnchors(topRight.rectTransform, 1 - padding.Right, 1, 1 - padding.Top, 1);

            SetAnchors(middleLeft.rectTransform, 0, padding.Left, padding.Bottom, 1 - padding.Top);
            SetAnchors(middleRight.rectTransform, 1 - padding.Right, 1, padding.Bottom, 1 - padding.Top);

            SetAnchors(bottomLeft.rectTransform, 0, padding.Left, 0, padding.Bottom);
            SetAnchors(bottomCenter.rectTransform, padding.Left, 1 - padding.Right, 0, padding.Bottom);
            SetAnchors(bottomRight.rectTransform, 1 - padding.Right, 1, 0, padding.Bottom);
        }

        private void SetAnchors(RectTransform element, float xMin, float xMax, float yMin, float yMax)
        {
            element.anchorMin = new Vector2(xMin, yMin);
            element.anchorMax = new Vector2(xMax, yMax);
            // Zero offsets make each image exactly fill its anchor box, so only the anchors decide
            // its size.
            element.offsetMin = Vector2.zero;
            element.offsetMax = Vector2.zero;
        }
    }
}
