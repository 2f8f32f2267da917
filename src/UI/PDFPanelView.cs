/*
 * Connects the PDF panel's spacing slider, scale override field, paper size dropdown, rotation
 * switch and page intercalation switch to the controller's setters while the panel is enabled.
 * Refresh writes the stored values back into them. Changes to spacing, scale, size or rotation
 * rebuild the card pages through the export manager.
 */
using MaterialUI;
using UnityEngine;

namespace CardCreator.UI {
	public class PDFPanelView : OutputPanelView {
		[Header("UI References")]
		[SerializeField]
		private MaterialSwitch intercalatePagesToggle;
		[SerializeField]
		private MaterialDropdown paperSizeDropdown;
		[SerializeField]
		private MaterialSwitch rotateToggle;
		[SerializeField]
		private NumericInputInspectorField scaleOverrideInputField;
		[SerializeField]
		private MaterialSlider spacingSlider;

		#region Protected Methods

		protected override void SubscribeUIEvents() {
			base.SubscribeUIEvents();
			spacingSlider.slider.onValueChanged.AddListener(controller.SetCardSpacing);
			scaleOverrideInputField.OnEndEdit.AddListener(controller.SetScaleOverride);
			paperSizeDropdown.onItemSelected.AddListener(controller.SetSize);
			rotateToggle.toggle.onValueChanged.AddListener(controller.SetRotation);
			intercalatePagesToggle.toggle.onValueChanged.AddListener(controller.SetIntercalatePages);
		}

		protected override void UnsubscribeUIEvents() {
			base.UnsubscribeUIEvents();
			spacingSlider.slider.onValueChanged.RemoveListener(controller.SetCardSpacing);
			scaleOverrideInputField.OnEndEdit.RemoveListener(controller.SetScaleOverride);
			paperSizeDropdown.onItemSelected.RemoveListener(controller.SetSize);
			rotateToggle.toggle.onValueChanged.RemoveListener(controller.SetRotation);
			intercalatePagesToggle.toggle.onValueChanged.RemoveListener(controller.SetIntercalatePages);
		}

		#endregion

		#region MonoDispatcher Methods

		public override void Refresh() {
			base.Refresh();
			spacingSlider.slider.value = controller.CardSpacing;
			scaleOverrideInputField.Value = controller.ScaleOverride;
			// Dropdown items must follow the PaperFormat enum order, because SetSize casts the
			// index the same way.
			paperSizeDropdown.currentlySelected = (int)controller.PaperFormat;
			// Setting isOn fires onValueChanged, and the setters' equality checks turn that echo
			// into a no-op, so no rotation tween plays on refresh.
			rotateToggle.toggle.isOn = controller.RotatedPaper;
			intercalatePagesToggle.toggle.isOn = controller.IntercalatePages;
		}

		#endregion
	}
}
