// Stand-in for the Unity engine (UnityEngine.UI): Toggle and ToggleGroup. A toggle keeps its
// state and invokes onValueChanged when it changes; a group keeps at most one of its toggles
// on (and, unless allowSwitchOff, exactly one).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Keeps only the on state, the group and onValueChanged, and turns on only with a left click.
    /// Unity's Toggle also updates a checkmark graphic with a fade transition and answers submit
    /// events.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();

        [SerializeField]
        private ToggleGroup m_Group;

        [SerializeField]
        private bool m_IsOn;

        public ToggleGroup group
        {
            get { return m_Group; }
            set { SetToggleGroup(value, true); }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set { Set(value, true); }
        }

        /// <summary>
        /// This is internal here, while Unity's SetIsOnWithoutNotify is public.
        /// </summary>
        internal void SetIsOnWithoutNotify(bool value)
        {
            Set(value, false);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetToggleGroup(m_Group, false);
        }

        protected override void OnDisable()
        {
            SetToggleGroup(null, false);
            base.OnDisable();
        }

        private void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }

            if (setMemberValue)
            {
                m_Group = newGroup;
            }

            if (newGroup != null && IsActive())
            {
                newGroup.RegisterToggle(this);
                if (m_IsOn)
                {
                    newGroup.NotifyToggleOn(this, true);
                }
            }
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value)
            {
                return;
            }

            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive())
            {
                // A group that may not be left empty turns this toggle back on.
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this, sendCallback);
                }
            }

            if (sendCallback)
            {
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (!IsActive() || !IsInteractable())
            {
                return;
            }

            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField]
        private bool m_AllowSwitchOff = false;

        [NonSerialized]
        private readonly List<Toggle> toggles = new List<Toggle>();

        /// <summary>Whether all toggles of the group may be off at once.</summary>
        public bool allowSwitchOff
        {
            get { return m_AllowSwitchOff; }
            set { m_AllowSwitchOff = value; }
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!toggles.Contains(toggle))
            {
                toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            toggles.Remove(toggle);
        }

        /// <summary>Turns off every other toggle of the group.</summary>
        internal void NotifyToggleOn(Toggle toggle, bool sendCallback)
        {
            // There is no check that the toggle belongs to this group. Unity throws an
            // ArgumentException for a toggle outside it.
            foreach (Toggle other in toggles.ToArray())
            {
                if (other == toggle)
                {
                    continue;
                }

                if (sendCallback)
                {
                    other.isOn = false;
                }
                else
                {
                    other.SetIsOnWithoutNotify(false);
                }
            }
        }

        internal bool AnyTogglesOn()
        {
            return toggles.Exists(each => each != null && each.isOn);
        }

        /// <summary>Once started, a group that may not be empty has its first toggle on.</summary>
        protected override void Start()
        {
            base.Start();
            toggles.RemoveAll(each => each == null);
            if (!m_AllowSwitchOff && toggles.Count > 0 && !AnyTogglesOn())
            {
                toggles[0].isOn = true;
            }
        }
    }
}
