// Stand-in for the Unity engine (UnityEngine.UI): Dropdown, which keeps its options and the
// chosen index and invokes onValueChanged when the index changes. No list is ever shown.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            [SerializeField]
            private Sprite m_Image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                m_Text = text;
            }

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }

            public Sprite image
            {
                get { return m_Image; }
                set { m_Image = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();

        [SerializeField]
        private int m_Value;

        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return m_Options; }
            set { m_Options = value ?? new List<OptionData>(); }
        }

        /// <summary>The index of the chosen option, kept within the options.</summary>
        public int value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        private void Set(int input)
        {
            // With no options this clamps to 0 and fires onValueChanged if the value was not 0,
            // while Unity ignores the set during play when the list is empty and also refreshes
            // the caption.
            int newValue = Mathf.Clamp(input, 0, Math.Max(0, m_Options.Count - 1));
            if (m_Value == newValue)
            {
                return;
            }

            m_Value = newValue;
            m_OnValueChanged.Invoke(m_Value);
        }
    }
}
