// Stand-in for the MaterialUI asset: DialogAlert, a message with a title and up to two buttons.
// It keeps its texts and callbacks; nobody clicks here, so a test presses a button with
// AffirmativeButtonClicked / DismissiveButtonClicked (or the buttons' onClick), which runs the
// callback and hides the dialog.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    public class DialogAlert : MaterialDialog
    {
        private Text m_TitleText;
        private Text m_BodyText;
        private MaterialButton m_AffirmativeButton;
        private MaterialButton m_DismissiveButton;
        private Action m_OnAffirmativeButtonClicked;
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

        public Text bodyText
        {
            get
            {
                if (m_BodyText == null)
                {
                    m_BodyText = UIFactory.CreateChild<Text>("Body", transform);
                }

                return m_BodyText;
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

        /// <summary>
        /// Sets the texts and callbacks. The dismissive button is shown only when it has a text
        /// or a callback; the title only when it is not empty.
        /// </summary>
        public void Initialize(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText,
            string titleText, ImageData icon, Action onDismissiveButtonClicked, string dismissiveButtonText)
        {
            Initialize();
            this.bodyText.text = bodyText;
            this.titleText.text = titleText;
            this.titleText.gameObject.SetActive(!string.IsNullOrEmpty(titleText));

            m_OnAffirmativeButtonClicked = onAffirmativeButtonClicked;
            affirmativeButton.text.text = affirmativeButtonText;

            m_OnDismissiveButtonClicked = onDismissiveButtonClicked;
            dismissiveButton.text.text = dismissiveButtonText;
            dismissiveButton.gameObject.SetActive(!string.IsNullOrEmpty(dismissiveButtonText) || onDismissiveButtonClicked != null);
        }

        /// <summary>Presses the affirmative button: runs its callback and hides the dialog.</summary>
        public void AffirmativeButtonClicked()
        {
            m_OnAffirmativeButtonClicked.InvokeIfNotNull();
            Hide();
        }

        /// <summary>Presses the dismissive button: runs its callback and hides the dialog.</summary>
        public void DismissiveButtonClicked()
        {
            m_OnDismissiveButtonClicked.InvokeIfNotNull();
            Hide();
        }

        internal override string DescribeForLog()
        {
            string buttons = affirmativeButton.text.text;
            if (dismissiveButton.gameObject.activeSelf)
            {
                buttons += " / " + dismissiveButton.text.text;
            }

            return DialogLog.Describe("Alert", titleText.text, bodyText.text) + " [" + buttons + "]";
        }
    }

    /// <summary>How the code-made dialogs write themselves to the log.</summary>
    internal static class DialogLog
    {
        public static string Describe(string kind, string title, string body)
        {
            if (string.IsNullOrEmpty(title))
            {
                return "[" + kind + "] " + body;
            }

            return "[" + kind + "] " + title + ": " + body;
        }
    }
}
