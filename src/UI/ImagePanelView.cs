/*
 * Connects the image export panel to the controller. While the panel is enabled, edits to the
 * format, height, DPI and file-name pattern go to the controller's setters. Refresh rewrites all
 * four fields from the stored settings, and the DPI shown is derived from the stored height rather
 * than stored itself.
 */
using UnityEngine;
using MaterialUI;

namespace CardCreator.UI {
	public class ImagePanelView : OutputPanelView {
		[Header("UI References")]
		[SerializeField]
		private MaterialDropdown imageFormatDropdown;
		[SerializeField]
		private MaterialInputField imageHeightInput;
		[SerializeField]
		private MaterialInputField imageDpiInput;
		[SerializeField]
		private MaterialInputField imageFileNameFormatInput;

		#region Protected Methods

		protected override void SubscribeUIEvents() {
			base.SubscribeUIEvents();
			imageFormatDropdown.onItemSelected.AddListener(controller.SetImageFormat);
			imageHeightInput.inputField.onEndEdit.AddListener(controller.SetImageHeight);
			// SetDpi does not keep the DPI; it turns it into an image height and clamps that like
			// a typed height.
			imageDpiInput.inputField.onEndEdit.AddListener(controller.SetDpi);
			imageFileNameFormatInput.inputField.onEndEdit.AddListener(controller.SetImageFileNameFormat);
		}

		protected override void UnsubscribeUIEvents() {
			base.UnsubscribeUIEvents();
			imageFormatDropdown.onItemSelected.RemoveListener(controller.SetImageFormat);
			imageHeightInput.inputField.onEndEdit.RemoveListener(controller.SetImageHeight);
			imageDpiInput.inputField.onEndEdit.RemoveListener(controller.SetDpi);
			imageFileNameFormatInput.inputField.onEndEdit.RemoveListener(controller.SetImageFileNameFormat);
		}

		#endregion

		#region MonoDispatcher Methods

		public override void Refresh() {
			base.Refresh();

			imageFormatDropdown.currentlySelected = (int)controller.OutputFormatType;
			imageHeightInput.inputField.text = controller.OutputImageHeight.ToString();
			// Example: height 1050 with an 88.9 mm card gives 1050 / (88.9 / 25.4) = 300 DPI.
			float dpmm = controller.GetScaledCardHeight(controller.CurrentPage) / 25.4f;
			// Rounding here pairs with the floor in SetDpi. For an 88.9 mm card, entering 299
			// stores floor(1046.5) = 1046, and 1046 / 3.5 = 298.9 shows as 299 again.
			imageDpiInput.inputField.text = Mathf.RoundToInt(controller.OutputImageHeight / dpmm).ToString();
			// If the pattern field is emptied, the controller's default pattern comes back here.
			imageFileNameFormatInput.inputField.text = controller.ImageFileNameFormat;
		}

		#endregion
	}
}
