// Stand-in for the MaterialUI asset: DialogPrompt, a dialog with one or two input fields. It
// keeps its texts and callbacks; a test types into firstInputField.inputField.text (and the
// second) and presses a button with AffirmativeButtonClicked (the callback gets the fields'
// texts) or DismissiveButtonClicked; both hide the dialog.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    /// <summary>
    /// Builds a prompt with one or two fields, making its parts on first access. Setup fills the
    /// shared title and buttons, and each Initialize keeps just one of the two affirmative
    /// callbacks. AffirmativeButtonClicked passes the typed field texts to that callback and then
    /// calls Hide.
    /// </summary>
    public class DialogPrompt : MaterialDialog
    {
        private Text m_TitleText;
        private MaterialInputField m_FirstInputField;
        private MaterialInputField m_SecondInputField;
        private MaterialButton m_AffirmativeButton;
        private MaterialButton m_DismissiveButton;
        private Action<string> m_OnAffirmativeOneField;
        private Action<string, string> m_OnAffirmativeTwoFields;
        private Action m_OnDismissiveButtonClicked;

        public Text titleText
        {
            get
            {
                if (m_TitleText == null)
                {
                    m_TitleText = UIFactory.CreateChild<Text>("Title", transform);
                }

                return m_TitleText;
            }
        }

        public MaterialInputField firstInputField
        {
            get
            {
                if (m_FirstInputField == null)
                {
                    m_FirstInputField = UIFactory.CreateChild<MaterialInputField>("FirstInputField", transform);
                }

                return m_FirstInputField;
            }
        }

        /// <summary>The second field; inactive in a one-field prompt.</summary>
        public MaterialInputField secondInputField
        {
            get
            {
                if (m_SecondInputField == null)
                {
                    m_SecondInputField = UIFactory.CreateChild<MaterialInputField>("SecondInputField", transform);
                }

                return m_SecondInputField;
            }
        }

        public MaterialButton affirmativeButton
        {
            get
            {
                if (m_AffirmativeButton == null)
                {
                    m_AffirmativeButton = UIFactory.CreateChild<MaterialButton>("AffirmativeButton", transform);
                    m_AffirmativeButton.buttonObject.onClick.AddListener(AffirmativeButtonClicked);
                }

                return m_AffirmativeButton;
            }
        }

        public MaterialButton dismissiveButton
        {
            get
            {
                if (m_DismissiveButton == null)
                {
                    m_DismissiveButton = UIFactory.CreateChild<MaterialButton>("DismissiveButton", transform);
                    m_DismissiveButton.buttonObject.onClick.AddListener(DismissiveButtonClicked);
                }

                return m_DismissiveButton;
            }
        }

        /// <summary>A prompt with one field, named by its hint.</summary>
        public void Initialize(string firstFieldName, Action<string> onAffirmativeButtonClicked,
            string affirmativeButtonText = "OK", string title = null, ImageData icon = null,
            Action onDismissiveButtonClicked = null, string dismissiveButtonText = "Cancel")
        {
            // This stub ignores the icon argument, unlike MaterialUI, which shows the icon beside
            // the title.
            Setup(title, affirmativeButtonText, onDismissiveButtonClicked, dismissiveButtonText);
            firstInputField.hintText = firstFieldName;
            secondInputField.gameObject.SetActive(false);
            m_OnAffirmativeOneField = onAffirmativeButtonClicked;
            m_OnAffirmativeTwoFields = null;
        }

        /// <summary>A prompt with two fields, named by their hints.</summary>
        public void Initialize(string firstFieldName, string secondFieldName, Action<string, string> onAffirmativeButtonClicked,
            string affirmativeButtonText = "OK", string title = null, ImageData icon = null,
            Action onDismissiveButtonClicked = null, string dismissiveButtonText = "Cancel")
        {
            Setup(title, affirmativeButtonText, onDismissiveButtonClicked, dismissiveButtonText);
            firstInputField.hintText = firstFieldName;
            secondInputField.gameObject.SetActive(true);
            secondInputField.hintText = secondFieldName;
            m_OnAffirmativeOneField = null;
            m_OnAffirmativeTwoFields = onAffirmativeButtonClicked;
        }

        /// <summary>Presses the affirmative button: passes the fields' texts to its callback and hides the dialog.</summary>
        public void AffirmativeButtonClicked()
        {
            if (m_OnAffirmativeTwoFields != null)
            {
                m_OnAffirmativeTwoFields(firstInputField.inputField.text, secondInputField.inputField.text);
            }
            else
            {
                m_OnAffirmativeOneField.InvokeIfNotNull(firstInputField.inputField.text);
            }

            Hide();
        }

        /// <summary>Presses the dismissive button: runs its callback and hides the dialog.</summary>
        public void DismissiveButtonClicked()
        {
            m_OnDismissiveButtonClicked.InvokeIfNotNull();
            Hide();
        }

        private void Setup(string title, string affirmativeButtonText, Action onDismissiveButtonClicked, string dismissiveButtonText)
        {
            Initialize();
            titleText.text = title;
            titleText.gameObject.SetActive(!string.IsNullOrEmpty(title));
            affirmativeButton.text.text = affirmativeButtonText;
            m_OnDismissiveButtonClicked = onDismissiveButtonClicked;
            dismissiveButton.text.text = dismissiveButtonText;
            dismissiveButton.gameObject.SetActive(!string.IsNullOrEmpty(dismissiveButtonText) || onDismissiveButtonClicked != null);
        }

        internal override string DescribeForLog()
        {
            string fields = firstInputField.hintText;
            if (secondInputField.gameObject.activeSelf)
            {
                fields += ", " + secondInputField.hintText;
            }

            return DialogLog.Describe("Prompt", titleText.text, fields);
        }
    }
}
