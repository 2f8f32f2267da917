/*
 * Connects the card image settings panel to the shared OutputScreenView. While the panel is
 * enabled, the format dropdown, height field and quality slider forward edits to the controller's
 * setters. Refresh copies the stored settings back into those widgets.
 */
using MaterialUI;
using UnityEngine;

namespace CardCreator.UI {
	public class CardPanelView : OutputPanelView {
		[Header("UI References")]
		[SerializeField]
		private MaterialDropdown imageFormatDropdown;
		[SerializeField]
		private MaterialInputField imageHeightInput;
		[SerializeField]
		private MaterialSlider imageQualitySlider;

		#region Protected Methods

		protected override void SubscribeUIEvents() {
			base.SubscribeUIEvents();
			imageFormatDropdown.onItemSelected.AddListener(controller.SetImageFormat);
			imageHeightInput.inputField.onEndEdit.AddListener(controller.SetImageHeight);
			imageQualitySlider.slider.onValueChanged.AddListener(controller.SetImageQuality);
		}

		protected override void UnsubscribeUIEvents() {
			base.UnsubscribeUIEvents();
			imageFormatDropdown.onItemSelected.RemoveListener(controller.SetImageFormat);
			imageHeightInput.inputField.onEndEdit.RemoveListener(controller.SetImageHeight);
			imageQualitySlider.slider.onValueChanged.RemoveListener(controller.SetImageQuality);
		}

		#endregion

		#region MonoDispatcher Methods

		public override void Refresh() {
			base.Refresh();
			// Dropdown item order has to follow the FormatType enum, since SetImageFormat casts
			// the index to the enum and this line casts it back the same way.
			imageFormatDropdown.currentlySelected = (int)controller.OutputFormatType;
			imageHeightInput.inputField.text = controller.OutputImageHeight.ToString();
			// Assigning the slider value fires onValueChanged, and the equality check in
			// SetImageQuality keeps that echo from setting the dirty flag again.
			imageQualitySlider.slider.value = controller.ImageQuality;
		}

		#endregion
	}
}
