/*
 * Selects the referenced layer toggle, switching it on, when this graphic gets a left-button
 * click; clicks with other buttons do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MaterialUI;

namespace CardCreator.UI
{
	public class FormatLayerToggleMouseController : Graphic, IPointerClickHandler
	{

        #region INSPECTOR

        [Header("References")]

        [SerializeField]
        private FormatLayerToggle layerToggle;

        #endregion

        #region UNITY EVENT LISTENERS

        /// <summary>
        /// Callback for click events
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Right and middle clicks fall through without selecting.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                layerToggle.Select();
            }         
        }          

        #endregion
    }
}
