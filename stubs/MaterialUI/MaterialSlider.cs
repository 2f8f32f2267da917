// Stand-in for the MaterialUI asset: MaterialSlider, a Slider with a fill bar and a handle. The
// value lives on the engine's Slider on the same object; the fill follows it.
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    public class MaterialSlider : MonoBehaviour
    {
        [SerializeField]
        private Slider m_Slider;

        [SerializeField]
        private RectTransform m_FillAreaTransform;

        [SerializeField]
        private RectTransform m_FillTransform;

        [SerializeField]
        private RectTransform m_HandleGraphicTransform = null;

        [SerializeField]
        private Graphic m_FillGraphic;

        [SerializeField]
        private Color m_EnabledColor = Color.black;

        [SerializeField]
        private Color m_DisabledColor = new Color(0f, 0f, 0f, 0.38f);

        private bool m_Listening;

        public Slider slider
        {
            get
            {
                if (m_Slider == null)
                {
                    m_Slider = gameObject.GetAddComponent<Slider>();
                }

                if (!m_Listening)
                {
                    m_Listening = true;
                    m_Slider.onValueChanged.AddListener(OnSliderValueChanged);
                }

                return m_Slider;
            }
        }

        public bool interactable
        {
            get { return slider.interactable; }
            set
            {
                slider.interactable = value;
                UpdateColors();
            }
        }

        /// <summary>The area the fill bar spans at the maximum value.</summary>
        public RectTransform fillAreaTransform
        {
            get
            {
                if (m_FillAreaTransform == null)
                {
                    m_FillAreaTransform = UIFactory.CreateObject("Fill Area", transform).GetComponent<RectTransform>();
                }

                return m_FillAreaTransform;
            }
        }

        /// <summary>The fill bar; its width is the value's share of the fill area.</summary>
        public RectTransform fillTransform
        {
            get
            {
                if (m_FillTransform == null)
                {
                    Image fill = UIFactory.CreateChild<Image>("Fill", fillAreaTransform);
                    m_FillGraphic = fill;
                    m_FillTransform = fill.rectTransform;
                }

                return m_FillTransform;
            }
        }

        /// <summary>The handle's graphic, when the slider has one.</summary>
        public RectTransform handleGraphicTransform
        {
            get { return m_HandleGraphicTransform; }
        }

        /// <summary>Resizes the fill bar to the slider's value.</summary>
        public void OnSliderValueChanged(float value)
        {
            RectTransform fill = fillTransform;
            float width = fillAreaTransform.rect.width * slider.normalizedValue;
            fill.sizeDelta = new Vector2(width, fill.sizeDelta.y);
        }

        /// <summary>Colours the fill bar for the interactable state.</summary>
        public void UpdateColors()
        {
            if (m_FillGraphic != null)
            {
                m_FillGraphic.color = slider.interactable ? m_EnabledColor : m_DisabledColor;
            }
        }

        private void Awake()
        {
            _ = slider;
        }
    }
}
