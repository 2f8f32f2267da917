/*
 * A serialized on/off flag that raises a bool UnityEvent whenever Active or Toggle changes its
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ButtonToggler : MonoBehaviour
{
    [SerializeField]
    private bool active = false;

    [SerializeField]
    private ButtonTogglerEvent onValueChanged;

    private bool previousActive = false;

    public bool Active
    {
        get
        {
            return active;
        }
        set
        {
            // The event fires before the field is written, so listeners get the new value as their
            // argument while Active still returns the old one; setting the same value fires
            // nothing.
            if(active != value)
            {
                TriggerOnValueChanged(value);
            }

            active = value;
        }
    }

    public void Toggle()
    {
        Active = !active;
    }

    private void TriggerOnValueChanged(bool value)
    {
        // Both persistent listeners set in the Inspector and listeners added at runtime are called.
        onValueChanged.Invoke(value);
    }
}

[Serializable]
public class ButtonTogglerEvent : UnityEvent<bool>
{
}
