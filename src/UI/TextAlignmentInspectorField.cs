/*
 * Maps a row of left, center, right and justify toggles to a rich text alignment in both
 * directions. SetAlignment turns on the toggle for the column of a rich text anchor. Because each
 * toggle's listener raises OnSelectedToggleChange whenever a toggle turns on, a change made there
 * can also raise the event. GetAlignment reads the toggles back.
 */
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    using Logic;
    using Models;
    using Utils;

    public class TextAlignmentInspectorField : InspectorField
    {
        [SerializeField]
        private Toggle leftToggle = null;
        [SerializeField]
        private Toggle centerToggle = null;
        [SerializeField]
        private Toggle rightToggle = null;
        [SerializeField]
        private Toggle justifyToggle = null;

        public override InspectorFieldType FieldType
        {
            get { return InspectorFieldType.TextAlignment; }
        }

        public EventX<RichTextAlignment> OnSelectedToggleChange
        {
            get { return onSelectedToggleChange; }
        }

        private EventX<RichTextAlignment> onSelectedToggleChange = new EventX<RichTextAlignment>("event");

        private void Awake()
        {
            leftToggle.onValueChanged.AddListener((value) => OnToggleChangeValue(leftToggle));
            centerToggle.onValueChanged.AddListener((value) => OnToggleChangeValue(centerToggle));
            rightToggle.onValueChanged.AddListener((value) => OnToggleChangeValue(rightToggle));
            justifyToggle.onValueChanged.AddListener((value) => OnToggleChangeValue(justifyToggle));
        }

        /// <summary>
        /// Upper, middle and lower anchors in one column all select the same toggle; an anchor
        /// outside these twelve cases changes nothing.
        /// </summary>
        public void SetAlignment(RichTextAnchor anchor)
        {
            switch (anchor)
            {
                case RichTextAnchor.UpperLeft:
                case RichTextAnchor.MiddleLeft:
                case RichTextAnchor.LowerLeft:
                    leftToggle.isOn = true;
                    break;
                case RichTextAnchor.UpperCenter:
                case RichTextAnchor.MiddleCenter:
                case RichTextAnchor.LowerCenter:
                    centerToggle.isOn = true;
                    break;
                case RichTextAnchor.UpperRight:
                case RichTextAnchor.MiddleRight:
                case RichTextAnchor.LowerRight:
                    rightToggle.isOn = true;
                    break;
                case RichTextAnchor.UpperJustify:
                case RichTextAnchor.MiddleJustify:
                case RichTextAnchor.LowerJustify:
                    justifyToggle.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Checks left, center and right in turn; the result is Justify when none of them is on,
        /// including when no toggle is on at all.
        /// </summary>
        public RichTextAlignment GetAlignment()
        {
            RichTextAlignment alignment;
            if (leftToggle.isOn)
            {
                alignment = RichTextAlignment.Left;
            }
            else if (centerToggle.isOn)
            {
                alignment = RichTextAlignment.Center;
            }
            else if (rightToggle.isOn)
            {
                alignment = RichTextAlignment.Right;
            }
            else
            {
                alignment = RichTextAlignment.Justify;
            }

            return alignment;
        }

        /// <summary>
        /// Turning a toggle off is ignored, so a move between toggles is reported once, for the
        /// newly selected one.
        /// </summary>
        private void OnToggleChangeValue(Toggle toggle)
        {
            if (toggle.isOn)
            {
                OnToggleOn(toggle);
            }
        }

        /// <summary>
        /// Any toggle other than left, center and right, which here is the justify toggle, is
        /// reported as Justify.
        /// </summary>
        private void OnToggleOn(Toggle toggle)
        {
            if (onSelectedToggleChange != null)
            {
                RichTextAlignment alignment;
                if (toggle == leftToggle)
                {
                    alignment = RichTextAlignment.Left;
                }
                else if (toggle == centerToggle)
                {
                    alignment = RichTextAlignment.Center;
                }
                else if (toggle == rightToggle)
                {
                    alignment = RichTextAlignment.Right;
                }
                else
                {
                    alignment = RichTextAlignment.Justify;
                }

                onSelectedToggleChange.Invoke(alignment);
            }
        }
    }
}
