// Stand-in for the MaterialUI asset: MaterialSwitch, MaterialCheckbox and MaterialRadio, the
// styled toggles. Their on/off state is the engine's Toggle on the same object; the "instant"
// calls show or hide the mark of the on state (check mark, radio dot) without MaterialUI's
// switching animation, which has nothing to draw here.
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    internal static class ToggleGraphic
    {
        /// <summary>Shows or hides the mark that draws the "on" state, when there is one.</summary>
        public static void Show(Graphic mark, bool on)
        {
            if (mark != null)
            {
                mark.gameObject.SetActive(on);
            }
        }
    }

    public class MaterialSwitch : MonoBehaviour
    {
        [SerializeField]
        private Toggle m_Toggle;

        public Toggle toggle
        {
            get
            {
                if (m_Toggle == null)
                {
                    m_Toggle = gameObject.GetAddComponent<Toggle>();
                }

                return m_Toggle;
            }
        }

        public bool interactable
        {
            get { return toggle.interactable; }
            set { toggle.interactable = value; }
        }

        private void Awake()
        {
            _ = toggle;
        }
    }

    public class MaterialCheckbox : MonoBehaviour
    {
        [SerializeField]
        private Toggle m_Toggle;

        [SerializeField]
        private Graphic m_OnMark = null;

        public Toggle toggle
        {
            get
            {
                if (m_Toggle == null)
                {
                    m_Toggle = gameObject.GetAddComponent<Toggle>();
                }

                return m_Toggle;
            }
        }

        /// <summary>Shows the checkbox as checked at once (the caller sets toggle.isOn).</summary>
        public void TurnOnInstant()
        {
            ToggleGraphic.Show(m_OnMark, true);
        }

        /// <summary>Shows the checkbox as unchecked at once (the caller sets toggle.isOn).</summary>
        public void TurnOffInstant()
        {
            ToggleGraphic.Show(m_OnMark, false);
        }

        private void Awake()
        {
            _ = toggle;
        }
    }

    public class MaterialRadio : MonoBehaviour
    {
        [SerializeField]
        private Toggle m_Toggle;

        [SerializeField]
        private Graphic m_OnMark = null;

        public Toggle toggle
        {
            get
            {
                if (m_Toggle == null)
                {
                    m_Toggle = gameObject.GetAddComponent<Toggle>();
                }

                return m_Toggle;
            }
        }

        /// <summary>Shows the radio button as on at once (the caller sets toggle.isOn).</summary>
        public void TurnOnInstant()
        {
            ToggleGraphic.Show(m_OnMark, true);
        }

        private void Awake()
        {
            _ = toggle;
        }
    }
}
