// Stand-in for the Unity engine (UnityEngine.UI): Slider and Scrollbar. Each keeps its value
// within its range and invokes onValueChanged when the value changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's Slider, there are no fill or handle rects, direction, dragging, arrow-key
    /// moves or SetValueWithoutNotify. A press only selects it, and the value changes only through
    /// these properties.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue = 0;

        [SerializeField]
        private float m_MaxValue = 1;

        [SerializeField]
        private bool m_WholeNumbers = false;

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue == value)
                {
                    return;
                }

                m_MinValue = value;
                Set(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue == value)
                {
                    return;
                }

                m_MaxValue = value;
                Set(m_Value);
            }
        }

        /// <summary>Whether the value is rounded to whole numbers.</summary>
        public bool wholeNumbers
        {
            get { return m_WholeNumbers; }
            set
            {
                if (m_WholeNumbers == value)
                {
                    return;
                }

                m_WholeNumbers = value;
                Set(m_Value);
            }
        }

        public virtual float value
        {
            get { return m_WholeNumbers ? Mathf.Round(m_Value) : m_Value; }
            set { Set(value); }
        }

        /// <summary>The value mapped onto 0..1 over the range.</summary>
        public float normalizedValue
        {
            get
            {
                if (Mathf.Approximately(m_MinValue, m_MaxValue))
                {
                    return 0;
                }

                return Mathf.InverseLerp(m_MinValue, m_MaxValue, value);
            }
            set { this.value = Mathf.Lerp(m_MinValue, m_MaxValue, value); }
        }

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private float ClampValue(float input)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_WholeNumbers)
            {
                clamped = Mathf.Round(clamped);
            }

            return clamped;
        }

        private void Set(float input)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue)
            {
                return;
            }

            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }

    /// <summary>
    /// Unity's Scrollbar also has a size, a direction, a handle and a number of steps that rounds
    /// its value. Here a press only selects it.
    /// </summary>
    public class Scrollbar : Selectable
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        /// <summary>The scroll position, within 0..1.</summary>
        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        public ScrollEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private void Set(float input)
        {
            float newValue = Mathf.Clamp01(input);
            if (m_Value == newValue)
            {
                return;
            }

            m_Value = newValue;
            m_OnValueChanged.Invoke(newValue);
        }
    }
}
