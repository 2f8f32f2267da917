// Stand-in for the MaterialUI asset: MaterialInputField, an InputField with a hint, an underline,
// a validation message and an optional text validator, and ITextValidator. The text lives on
// the engine's InputField on the same object; the validator runs whenever that text changes.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace MaterialUI
{
    /// <summary>Checks the text of a MaterialInputField; writes the reason into validationText when invalid.</summary>
    public interface ITextValidator
    {
        void Init(MaterialInputField materialInputField);

        bool IsTextValid();
    }

    public class MaterialInputField : MonoBehaviour
    {
        [SerializeField]
        private InputField m_InputField;

        [SerializeField]
        private Text m_InputText;

        [SerializeField]
        private Text m_HintTextObject;

        [SerializeField]
        private Text m_ValidationText;

        [SerializeField]
        private RectTransform m_LineTransform;

        [SerializeField]
        private string m_HintText;

        [SerializeField]
        private GameObject m_TextValidator;

        [SerializeField]
        private bool m_ValidateOnStart;

        public Color leftContentActiveColor;
        public Color rightContentActiveColor;
        public Color hintTextActiveColor;
        public Color hintTextInactiveColor;
        public Color lineActiveColor;
        public Color lineInactiveColor;
        public Color counterActiveColor;

        private ITextValidator m_CustomTextValidator;
        private bool m_Listening;

        public InputField inputField
        {
            get
            {
                if (m_InputField == null)
                {
                    m_InputField = gameObject.GetAddComponent<InputField>();
                }

                if (!m_Listening)
                {
                    m_Listening = true;
                    m_InputField.onValueChanged.AddListener(OnTextChanged);
                }

                return m_InputField;
            }
        }

        /// <summary>The Text that shows what was typed; it follows the InputField's text.</summary>
        public Text inputText
        {
            get
            {
                if (m_InputText == null)
                {
                    m_InputText = UIFactory.CreateChild<Text>("Text", transform);
                    m_InputText.text = inputField.text;
                }

                return m_InputText;
            }
        }

        /// <summary>The Text that shows the hint.</summary>
        public Text hintTextObject
        {
            get
            {
                if (m_HintTextObject == null)
                {
                    m_HintTextObject = UIFactory.CreateChild<Text>("Hint", transform);
                    m_HintTextObject.text = m_HintText;
                }

                return m_HintTextObject;
            }
        }

        public string hintText
        {
            get { return m_HintText; }
            set
            {
                m_HintText = value;
                hintTextObject.text = value;
            }
        }

        /// <summary>The Text that tells why the text is invalid; shown only while it is.</summary>
        public Text validationText
        {
            get
            {
                if (m_ValidationText == null)
                {
                    m_ValidationText = UIFactory.CreateChild<Text>("Validation", transform);
                    m_ValidationText.gameObject.SetActive(false);
                }

                return m_ValidationText;
            }
        }

        /// <summary>The underline.</summary>
        public RectTransform lineTransform
        {
            get
            {
                if (m_LineTransform == null)
                {
                    m_LineTransform = UIFactory.CreateChild<Image>("Line", transform).rectTransform;
                }

                return m_LineTransform;
            }
        }

        public int characterLimit
        {
            get { return inputField.characterLimit; }
            set { inputField.characterLimit = value; }
        }

        /// <summary>An object whose ITextValidator component becomes the validator.</summary>
        public GameObject textValidator
        {
            get { return m_TextValidator; }
            set
            {
                m_TextValidator = value;
                ITextValidator validator = FindValidator(value);
                if (validator != null)
                {
                    customTextValidator = validator;
                }
            }
        }

        public ITextValidator customTextValidator
        {
            get { return m_CustomTextValidator; }
            set
            {
                m_CustomTextValidator = value;
                if (value != null)
                {
                    value.Init(this);
                }
            }
        }

        /// <summary>Whether the text is checked once when the field starts, not only when it changes.</summary>
        public bool validateOnStart
        {
            get { return m_ValidateOnStart; }
            set { m_ValidateOnStart = value; }
        }

        /// <summary>Whether the field has the keyboard focus (is the EventSystem's selected object).</summary>
        public bool IsSelected()
        {
            if (inputField.isFocused)
            {
                return true;
            }

            EventSystem system = EventSystem.current;
            return system != null && system.currentSelectedGameObject == inputField.gameObject;
        }

        private void Awake()
        {
            _ = inputField;
            if (m_CustomTextValidator == null && m_TextValidator != null)
            {
                textValidator = m_TextValidator;
            }
        }

        private void Start()
        {
            if (m_ValidateOnStart)
            {
                Validate();
            }
        }

        private void OnTextChanged(string value)
        {
            if (m_InputText != null)
            {
                m_InputText.text = value;
            }

            Validate();
        }

        private void Validate()
        {
            if (m_CustomTextValidator == null)
            {
                return;
            }

            bool valid = m_CustomTextValidator.IsTextValid();
            validationText.gameObject.SetActive(!valid);
        }

        private static ITextValidator FindValidator(GameObject validatorObject)
        {
            if (validatorObject == null)
            {
                return null;
            }

            return validatorObject.GetComponent<ITextValidator>();
        }
    }
}
