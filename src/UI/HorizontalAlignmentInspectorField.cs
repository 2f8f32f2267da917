/*
 * Maps a row of left, center and right toggles to a horizontal alignment in both directions.
 * SetAlignment turns on the toggle that matches the column of a text anchor. Each toggle's
 * listener raises OnSelectedToggleChange only when a toggle turns on, so setting a toggle from
 * code can also raise the event. GetAlignment reads the toggles back.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    using UnityEvents;

    public class HorizontalAlignmentInspectorField : InspectorField
    {
        [SerializeField]
        private Toggle leftToggle = null;
        [SerializeField]
        private Toggle centerToggle = null;
        [SerializeField]
        private Toggle rightToggle = null;

        public override InspectorFieldType FieldType
        {
            get { return InspectorFieldType.HorizontalAlignment; }
        }

        public HorizontalAlignmentEvent OnSelectedToggleChange
        {
            get { return onSelectedToggleChange; }
        }

        private HorizontalAlignmentEvent onSelectedToggleChange = new HorizontalAlignmentEvent();

        private void Awake()
        {
            leftToggle.onValueChanged.AddListener((value) => OnToggleChangeValue(leftToggle));
            centerToggle.onValueChanged.AddListener((value) => OnToggleChangeValue(centerToggle));
            rightToggle.onValueChanged.AddListener((value) => OnToggleChangeValue(rightToggle));
        }

        /// <summary>
        /// Only the column of the anchor matters: UpperLeft, MiddleLeft and LowerLeft all turn the
        /// left toggle on. Turning a toggle on raises OnSelectedToggleChange through the listener
        /// added in Awake.
        /// </summary>
        public void SetAlignment(TextAnchor anchor)
        {
            switch (anchor)
            {
                case TextAnchor.UpperLeft:
                case TextAnchor.MiddleLeft:
                case TextAnchor.LowerLeft:
                    leftToggle.isOn = true;
                    break;
                case TextAnchor.UpperCenter:
                case TextAnchor.MiddleCenter:
                case TextAnchor.LowerCenter:
                    centerToggle.isOn = true;
                    break;
                case TextAnchor.UpperRight:
                case TextAnchor.MiddleRight:
                case TextAnchor.LowerRight:
                    rightToggle.isOn = true;
                    break;
            }
        }

        /// <summary>
        /// Checks left, then center; if neither is on, the result is Right, even when no toggle is
        /// on.
        /// </summary>
        public HorizontalAlignment GetAlignment()
        {
            HorizontalAlignment alignment;
            if (leftToggle.isOn)
            {
                alignment = HorizontalAlignment.Left;
            }
            else if (centerToggle.isOn)
            {
                alignment = HorizontalAlignment.Center;
            }
            else
            {
                alignment = HorizontalAlignment.Right;
            }

            return alignment;
        }

        /// <summary>
        /// Turning a toggle off is ignored, so a switch from one toggle to another is reported
        /// once, for the toggle that turned on.
        /// </summary>
        private void OnToggleChangeValue(Toggle toggle)
        {
            if (toggle.isOn)
            {
                OnToggleOn(toggle);
            }
        }

        /// <summary>
        /// Any toggle that is neither left nor center is reported as Right.
        /// </summary>
        private void OnToggleOn(Toggle toggle)
        {
            if (onSelectedToggleChange != null)
            {
                HorizontalAlignment alignment;
                if (toggle == leftToggle)
                {
                    alignment = HorizontalAlignment.Left;
                }
                else if (toggle == centerToggle)
                {
                    alignment = HorizontalAlignment.Center;
                }
                else
                {
                    alignment = HorizontalAlignment.Right;
                }

                onSelectedToggleChange.Invoke(alignment);
            }
        }
    }
}
