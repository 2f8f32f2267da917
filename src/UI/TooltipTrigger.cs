using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI
{
    /// <summary>
    /// Attach this script to objects that will trigger a tooltip hover.
    /// </summary>
    public class TooltipTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// The localized tooltip.
        /// </summary>
        [SerializeField]
        private LocalizedString text;

        /// <summary>
        /// This method will be called when the pointer enters the object.
        /// </summary>
        /// <param name="eventData">A event argument with information about the pointer.</param>
        public void OnPointerEnter(PointerEventData eventData)
        {
            // The serialized localized string is passed as is, so it is translated in the current
            // language at the moment of hovering.
            TooltipManager.Show(text);
        }

        /// <summary>
        /// This method will be called when the pointer exits the object.
        /// </summary>
        /// <param name="eventData">A event argument with information about the pointer.</param>
        public void OnPointerExit(PointerEventData eventData)
        {
            TooltipManager.Hide();
        }
    }

}
