// Stand-in for the Unity engine (UnityEngine.UI): InputField. It keeps its text (limited and
// validated as Unity does when text is set), its caret and selection, and its focus: selecting
// it focuses it, deselecting it ends the edit and invokes onEndEdit. There is no keyboard
// here, so no characters are typed.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IUpdateSelectedHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        public enum LineType
        {
            SingleLine,
            MultiLineSubmit,
            MultiLineNewline
        }

        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        protected Text m_TextComponent;

        [SerializeField]
        private ContentType m_ContentType = ContentType.Standard;

        [SerializeField]
        private LineType m_LineType = LineType.SingleLine;

        [SerializeField]
        private int m_CharacterLimit = 0;

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        [SerializeField]
        protected string m_Text = string.Empty;

        [NonSerialized]
        private bool focused;

        [NonSerialized]
        private int anchorPosition;

        [NonSerialized]
        private int focusPosition;

        public string text
        {
            get { return m_Text; }
            set { SetText(value, true); }
        }

        /// <summary>Called for each character added; returning '\0' drops it.</summary>
        public OnValidateInput onValidateInput { get; set; }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        /// <summary>The most characters the text may hold; 0 means no limit.</summary>
        public int characterLimit
        {
            get { return m_CharacterLimit; }
            set
            {
                int limit = Math.Max(0, value);
                if (m_CharacterLimit == limit)
                {
                    return;
                }

                m_CharacterLimit = limit;
                if (m_CharacterLimit > 0 && m_Text.Length > m_CharacterLimit)
                {
                    SetText(m_Text.Substring(0, m_CharacterLimit), true);
                }
            }
        }

        /// <summary>What the field accepts. Every type but Standard, Autocorrected and Custom is single-line.</summary>
        public ContentType contentType
        {
            get { return m_ContentType; }
            set
            {
                m_ContentType = value;
                if (value != ContentType.Standard && value != ContentType.Autocorrected && value != ContentType.Custom)
                {
                    m_LineType = LineType.SingleLine;
                }
            }
        }

        public LineType lineType
        {
            get { return m_LineType; }
            set
            {
                if (m_LineType == value)
                {
                    return;
                }

                // A predefined content type fixes the line type, so choosing one makes the type Custom.
                m_LineType = value;
                if (m_ContentType != ContentType.Standard && m_ContentType != ContentType.Autocorrected)
                {
                    m_ContentType = ContentType.Custom;
                }
            }
        }

        /// <summary>Whether the field is being edited.</summary>
        public bool isFocused
        {
            get { return focused; }
        }

        /// <summary>The caret, at the focus end of the selection. Setting it clears the selection.</summary>
        public int caretPosition
        {
            get { return focusPosition; }
            set
            {
                anchorPosition = ClampPosition(value);
                focusPosition = anchorPosition;
            }
        }

        public int selectionAnchorPosition
        {
            get { return anchorPosition; }
            set { anchorPosition = ClampPosition(value); }
        }

        public int selectionFocusPosition
        {
            get { return focusPosition; }
            set { focusPosition = ClampPosition(value); }
        }

        private int ClampPosition(int position)
        {
            return Mathf.Clamp(position, 0, m_Text.Length);
        }

        private void SetText(string value, bool sendCallback)
        {
            // Unity also strips '\n' and '\t' from the text when the line type is SingleLine; this
            // stub keeps them.
            string newText = (value ?? string.Empty).Replace("\0", string.Empty);
            if (m_Text == newText)
            {
                return;
            }

            OnValidateInput validator = onValidateInput;
            if (validator == null && NeedsValidation())
            {
                validator = ValidateForContentType;
            }

            if (validator != null)
            {
                string accepted = string.Empty;
                int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, newText.Length) : newText.Length;
                for (int i = 0; i < count; i++)
                {
                    char character = validator(accepted, accepted.Length, newText[i]);
                    if (character != '\0')
                    {
                        accepted += character;
                    }
                }

                newText = accepted;
            }
            else if (m_CharacterLimit > 0 && newText.Length > m_CharacterLimit)
            {
                newText = newText.Substring(0, m_CharacterLimit);
            }

            m_Text = newText;
            anchorPosition = ClampPosition(anchorPosition);
            focusPosition = ClampPosition(focusPosition);

            if (sendCallback)
            {
                m_OnValueChanged.Invoke(m_Text);
            }

            UpdateLabel();
        }

        /// <summary>
        /// In Unity, Name and EmailAddress also validate their characters, and Pin validates as an
        /// integer, so a leading '-' is accepted; here Name and EmailAddress take any character and
        /// Pin takes only digits.
        /// </summary>
        private bool NeedsValidation()
        {
            switch (m_ContentType)
            {
                case ContentType.IntegerNumber:
                case ContentType.DecimalNumber:
                case ContentType.Alphanumeric:
                case ContentType.Pin:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>The characters each content type accepts at a given place.</summary>
        private char ValidateForContentType(string current, int position, char character)
        {
            bool isDigit = character >= '0' && character <= '9';
            switch (m_ContentType)
            {
                case ContentType.Pin:
                    return isDigit ? character : '\0';
                case ContentType.IntegerNumber:
                    if (isDigit || (character == '-' && position == 0 && current.IndexOf('-') < 0))
                    {
                        return character;
                    }

                    return '\0';
                case ContentType.DecimalNumber:
                    if (isDigit || (character == '-' && position == 0 && current.IndexOf('-') < 0))
                    {
                        return character;
                    }

                    if ((character == '.' || character == ',') && current.IndexOf('.') < 0 && current.IndexOf(',') < 0)
                    {
                        return character;
                    }

                    return '\0';
                case ContentType.Alphanumeric:
                    bool isLetter = (character >= 'a' && character <= 'z') || (character >= 'A' && character <= 'Z');
                    return isDigit || isLetter ? character : '\0';
                default:
                    return character;
            }
        }

        /// <summary>Starts editing: the field becomes focused and selected, with all its text selected.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            EventSystem system = EventSystem.current;
            if (system != null && !system.alreadySelecting && system.currentSelectedGameObject != gameObject)
            {
                system.SetSelectedGameObject(gameObject);
            }

            if (focused)
            {
                return;
            }

            // Focus takes effect at once here. Unity's ActivateInputField only flags the field and
            // focuses it on its next LateUpdate, and it returns early when no text component with
            // a font is set, a check this stub does not make.
            focused = true;
            anchorPosition = m_Text.Length;
            focusPosition = 0;
            UpdateLabel();
        }

        /// <summary>Ends editing, invoking onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!focused)
            {
                return;
            }

            // Unity invokes onEndEdit, and resets the caret to 0, only when a text component is
            // set and the field is interactable. This stub invokes it on every deactivation of a
            // focused field and keeps the caret at the focus end.
            focused = false;
            anchorPosition = focusPosition;
            UpdateLabel();
            m_OnEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        /// <summary>Handles the keys pressed while selected; no key is ever pressed here.</summary>
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!focused)
            {
                return;
            }

            eventData.Use();
        }

        public void ForceLabelUpdate()
        {
            UpdateLabel();
        }

        /// <summary>Shows the text (masked for passwords and pins) in the text component.</summary>
        protected void UpdateLabel()
        {
            if (m_TextComponent != null)
            {
                bool masked = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin;
                m_TextComponent.text = masked ? new string('*', m_Text.Length) : m_Text;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }
}
