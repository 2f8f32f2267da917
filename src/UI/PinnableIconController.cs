/*
 * Wraps an icon with a pin checkbox: clicking the icon raises OnClick, and changes to the checkbox
 * raise OnPinnedChange. Refresh shows a new icon and pin state without raising OnPinnedChange.
 */
using CardCreator.UnityEvents;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class PinnableIconController : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private IconController iconController;
        [SerializeField] private MaterialCheckbox pinnedToggle;

        [Header("Events")]
        public UnityEngine.Events.UnityEvent OnClick = new UnityEngine.Events.UnityEvent();
        public BoolEvent OnPinnedChange = new BoolEvent();

        public Icon Icon => iconController.Icon;
        public bool Pinned => pinnedToggle.toggle.isOn;
        
        /// <summary>
        /// Last known pin state; the toggle listener raises OnPinnedChange only when the new value
        /// differs from it.
        /// </summary>
        private bool currentPinnedValue;

        private void Awake()
        {
            iconController.GetAddComponent<Button>().onClick.AddListener(() =>
            {
                OnClick.InvokeIfNotNull();
            });

            pinnedToggle.toggle.onValueChanged.AddListener(value =>
            {
                if (value != currentPinnedValue)
                {
                    currentPinnedValue = value;
                    OnPinnedChange.InvokeIfNotNull(value);
                }
            });
        }

        public void Refresh(Icon icon, bool pinned)
        {
            iconController.Refresh(icon);

            // Set before the toggle changes, so the listener sees no difference and a Refresh does
            // not report a pin change.
            currentPinnedValue = pinned;
            // The instant turn on or off updates the checkbox without animation; isOn is then also
            // set directly.
            if (pinned)
            {
                pinnedToggle.TurnOnInstant();
            }
            else
            {
                pinnedToggle.TurnOffInstant();
            }
            
            pinnedToggle.toggle.isOn = pinned;
        }
    }
}
