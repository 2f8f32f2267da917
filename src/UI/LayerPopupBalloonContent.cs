/*
 * Renames or removes one layer, found by card side and index. Initialize fills the input field
 * with the layer's current name and starts listening for the end of an edit. Each finished edit
 * renames the layer through the format manager, and Dispose stops listening.
 */
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using CardCreator.Models;
using CardCreator.Logic;
using Atto;

namespace CardCreator.UI
{
	public class LayerPopupBalloonContent : MonoBehaviour
	{
        #region INSPECTOR

        [Header("References")]

        [SerializeField]
        private MaterialInputField nameInputField;

        #endregion

        #region ATTRIBUTES

        private CardSide cardSide;
        /// <summary>
        /// Side and index are fixed at Initialize and address the layer for every later rename or
        /// delete.
        /// </summary>
        private int layerIndex;

        private FormatManager formatManager;

        #endregion

        #region METHODS

        /// <summary>
        /// Call this method to initialize this view content 
        /// </summary>
        public void Initialize(CardSide cardSide, int layerIndex)
        {
            this.cardSide = cardSide;
            this.layerIndex = layerIndex;

            this.formatManager = Core.Get<FormatManager>();

            nameInputField.inputField.text = formatManager.CardFormat[cardSide, layerIndex].LayerName;
            nameInputField.inputField.onEndEdit.AddListener(OnNameEndEdit);
        }

        /// <summary>
        /// Dispose this instance
        /// </summary>
        public void Dispose()
        {
            nameInputField.inputField.onEndEdit.RemoveListener(OnNameEndEdit);
        }            

        /// <summary>
        /// Delete this instance's layer
        /// </summary>
        public void DeleteLayerRequest()
        {
            // Calls the format manager directly instead of queuing a history action; Initialize
            // must have run first so that the manager is set.
            formatManager.RemoveLayer(cardSide, layerIndex);            
        }

        /// <summary>
        /// Edit this instancen's layer name
        /// </summary>
        private void OnNameEndEdit(string value)
        {
            // Runs once per finished edit and passes the field's text through unchanged.
            formatManager.SetLayerName(cardSide, layerIndex, value);
        }

        #endregion
    }
}
