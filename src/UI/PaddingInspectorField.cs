/*
 * Edits four padding sides as whole numbers from -99 to 100 through four text inputs. SetPadding
 * rounds, clamps and displays a given padding. On every edit, and when editing ends, each input is
 * turned into a clamped integer that replaces its side of the stored padding. OnValueChange is
 * raised with the whole padding only when that side actually changed.
 */
using UnityEngine;

namespace CardCreator.UI
{
    using Models;
    using UnityEvents;

    public class PaddingInspectorField : InspectorField
    {
        public static readonly int MinValue = -99;
        public static readonly int MaxValue = 100;

        [SerializeField]
        private MaterialUI.MaterialInputField topField = null;
        [SerializeField]
        private MaterialUI.MaterialInputField rightField = null;
        [SerializeField]
        private MaterialUI.MaterialInputField bottomField = null;
        [SerializeField]
        private MaterialUI.MaterialInputField leftField = null;

        /// <summary>
        /// Rebuilt as a whole on each side change; each listener copies the three untouched sides
        /// from it.
        /// </summary>
        private Models.Padding padding;

        public override InspectorFieldType FieldType
        {
            get { return InspectorFieldType.Padding; }
        }

        private PaddingEvent onValueChange = new PaddingEvent();

        public PaddingEvent OnValueChange
        {
            get { return onValueChange; }
        }

        private void Awake()
        {
            AddFieldListeners();
        }

        public void SetPadding(Models.Padding padding)
        {
            int top = CurateFloatValue(padding.Top);
            int right = CurateFloatValue(padding.Right);
            int bottom = CurateFloatValue(padding.Bottom);
            int left = CurateFloatValue(padding.Left);

            // Stored before the inputs are rewritten, so the change listeners triggered by the new
            // text find nothing changed and raise no event.
            this.padding = new Models.Padding(top, right, bottom, left);

            RefreshInputFields();
        }

        private int CurateFloatValue(float value)
        {
            // 2.6 rounds to 3; 150 clamps to 100, and -120 clamps to -99.
            return Mathf.Clamp(Mathf.RoundToInt(value), MinValue, MaxValue);
        }

        private int CurateStringValue(string value)
        {
            int result;
            // Empty or non-integer text counts as 0, and "250" clamps to 100.
            if (string.IsNullOrEmpty(value) || int.TryParse(value, out result) == false)
            {
                result = 0;
            }

            return Mathf.Clamp(result, MinValue, MaxValue);
        }

        private void RefreshInputFields()
        {
            topField.inputField.text = padding.Top.ToString();
            rightField.inputField.text = padding.Right.ToString();
            bottomField.inputField.text = padding.Bottom.ToString();
            leftField.inputField.text = padding.Left.ToString();
        }

        private void AddFieldListeners()
        {
            AddFieldListener(topField, () => padding.Top, (value) => padding = new Models.Padding(value, padding.Right, padding.Bottom, padding.Left));
            AddFieldListener(rightField, () => padding.Right, (value) => padding = new Models.Padding(padding.Top, value, padding.Bottom, padding.Left));
            AddFieldListener(bottomField, () => padding.Bottom, (value) => padding = new Models.Padding(padding.Top, padding.Right, value, padding.Left));
            AddFieldListener(leftField, () => padding.Left, (value) => padding = new Models.Padding(padding.Top, padding.Right, padding.Bottom, value));
        }

        private void AddFieldListener(MaterialUI.MaterialInputField inputField, System.Func<float> currentValueGetter, System.Action<float> paddingUpdater)
        {
            System.Action<string> refreshInputField = (string value) =>
            {
                // Compared against the side picked by the getter, so only a real change updates
                // the padding and notifies listeners.
                int number = CurateStringValue(value);
                if (number != currentValueGetter())
                {
                    paddingUpdater.Invoke(number);
                    onValueChange.Invoke(padding);
                }

                // Text not in canonical form is replaced: "007" becomes "7" and "150" becomes
                // "100". The rewrite re-enters this handler with matching text and an unchanged
                // value, so it stops there.
                if (value != number.ToString())
                {
                    inputField.inputField.text = number.ToString();
                }
            };

            inputField.inputField.onValueChanged.AddListener((string value) =>
            {
                // A lone minus sign is left alone while typing, so a negative value can be started
                // without being reset to 0; onEndEdit still turns it into 0.
                if (value != "-")
                {
                    refreshInputField(value);
                }
            });
            inputField.inputField.onEndEdit.AddListener((string value) => refreshInputField(value));
        }
    }
}
