// Stand-in for the MaterialUI asset: DialogProgress, a message with a progress bar or spinner
// that stays until Hide. It keeps its body text and the indicator's progress.
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    public class DialogProgress : MaterialDialog
    {
        private Text m_BodyText;
        private ProgressIndicator m_ProgressIndicator;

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

        /// <summary>The bar (linear dialog) or spinner (circular dialog).</summary>
        public ProgressIndicator progressIndicator
        {
            get
            {
                if (m_ProgressIndicator == null)
                {
                    m_ProgressIndicator = UIFactory.CreateChild<ProgressIndicator>("ProgressIndicator", transform);
                }

                return m_ProgressIndicator;
            }
        }

        public void Initialize(string bodyText)
        {
            Initialize();
            this.bodyText.text = bodyText;
            progressIndicator.SetProgress(0f, false);
        }

        /// <summary>Makes the dialog's indicator a spinner.</summary>
        internal void UseCircularIndicator()
        {
            if (m_ProgressIndicator == null)
            {
                m_ProgressIndicator = UIFactory.CreateChild<CircularProgressIndicator>("ProgressIndicator", transform);
            }
        }

        internal override string DescribeForLog()
        {
            return DialogLog.Describe("Progress", null, bodyText.text);
        }
    }
}
