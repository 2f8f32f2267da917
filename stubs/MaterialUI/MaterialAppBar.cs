// Stand-in for the MaterialUI asset: MaterialAppBar, the bar at the top of the window with a
// title, a panel and buttons (the navigation button first). It keeps the buttons and colours the
// panel, the title and the buttons' icons.
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    public class MaterialAppBar : MonoBehaviour
    {
        /// <summary>The buttons of the bar, by role.</summary>
        public enum ButtonElement
        {
            /// <summary>The navigation button, the first of the bar's buttons.</summary>
            Nav
        }

        [SerializeField]
        private Text m_TitleText;

        [SerializeField]
        private Graphic m_PanelGraphic;

        [SerializeField]
        private MaterialButton[] m_Buttons = new MaterialButton[0];

        public MaterialButton[] buttons
        {
            get { return m_Buttons; }
            set { m_Buttons = value ?? new MaterialButton[0]; }
        }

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

        public void SetPanelColor(Color color)
        {
            if (m_PanelGraphic == null)
            {
                m_PanelGraphic = GetComponent<Graphic>();
            }

            if (m_PanelGraphic != null)
            {
                m_PanelGraphic.color = color;
            }
        }

        /// <summary>Colours the icon of the given button.</summary>
        public void SetButtonsGraphicColors(Color color, ButtonElement element)
        {
            if (element == ButtonElement.Nav && m_Buttons.Length > 0 && m_Buttons[0] != null)
            {
                m_Buttons[0].iconColor = color;
            }
        }

        public void SetTitleTextColor(Color color)
        {
            titleText.color = color;
        }
    }
}
