/*
 * Wraps a text input for numbers and re-raises its edits as float events, along with a press of
 * the clear button. Typing raises OnValueChanged only for text that parses. Finishing the edit
 * raises OnEndEdit, with zero in place of unparsable text.
 */
using MaterialUI;
using UnityEngine;
using UnityEngine.Events;

namespace CardCreator.UI
{
    using UnityEvents;

    public class NumericInputInspectorField : InspectorField
    {
        [SerializeField]
        private MaterialInputField inputField = null;
        [SerializeField]
        private MaterialButton clearButton = null;

        private FloatEvent onValueChanged = new FloatEvent();
        private FloatEvent onEndEdit = new FloatEvent();
        private UnityEvent onClearPressed = new UnityEvent();

        public override InspectorFieldType FieldType
        {
            get { return InspectorFieldType.NumericInput; }
        }

        public MaterialInputField InputField
        {
            get { return inputField; }
        }

        public float Value
        {
            // Parses the text directly, so an empty field or a lone minus sign makes float.Parse
            // throw.
            get { return float.Parse(inputField.inputField.text); }
            set { inputField.inputField.text = value.ToString(); }
        }

        public string HintText
        {
            get
            {
                return inputField.hintText;
            }
            set
            {
                inputField.hintText = value;
            }
        }

        public bool ShowClearButton
        {
            get { return clearButton.gameObject.activeSelf; }
            set { clearButton.gameObject.SetActive(value); }
        }

        public FloatEvent OnValueChanged
        {
            get { return onValueChanged; }
        }

        public FloatEvent OnEndEdit
        {
            get { return onEndEdit; }
        }

        public UnityEvent OnClearPressed
        {
            get { return onClearPressed; }
        }

        private void Awake()
        {
            inputField.inputField.onValueChanged.AddListener((string value) =>
            {
                if (float.TryParse(value, out float iValue))
                {
                    // Partial input such as "-" or "" does not parse, so nothing is raised until
                    // the text forms a number.
                    onValueChanged.InvokeIfNotNull(iValue);
                }
            });

            inputField.inputField.onEndEdit.AddListener((string value) =>
            {
                float iValue = 0;
                // The parse result is ignored: text such as "abc" leaves iValue at 0, and 0 is
                // reported.
                float.TryParse(value, out iValue);
                onEndEdit.InvokeIfNotNull(iValue);
            });

            // The button only raises the event; clearing the text is left to the listeners.
            clearButton.buttonObject.onClick.AddListener(() => OnClearPressed.InvokeIfNotNull());
        }
    }
}
