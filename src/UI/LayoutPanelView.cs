/*
 * Connects the layout panel's card spacing slider and scale override field to the controller while
 * the panel is enabled. Refresh copies the stored spacing and scale back into them.
 */
using MaterialUI;
using UnityEngine;

namespace CardCreator.UI {
	public class LayoutPanelView : OutputPanelView {
		[Header("UI References")]
		[SerializeField]
		private MaterialSlider spacingSlider;
		[SerializeField]
		private NumericInputInspectorField scaleOverrideInputField;

		#region Protected Methods

		protected override void SubscribeUIEvents() {
			base.SubscribeUIEvents();
			spacingSlider.slider.onValueChanged.AddListener(controller.SetCardSpacing);
			// SetScaleOverride clamps the value to 0.1 to 4.0 and always sets the dirty flag, so
			// an entry of 10 shows as 4 after the next refresh.
			scaleOverrideInputField.OnEndEdit.AddListener(controller.SetScaleOverride);
		}

		protected override void UnsubscribeUIEvents() {
			base.UnsubscribeUIEvents();
			spacingSlider.slider.onValueChanged.RemoveListener(controller.SetCardSpacing);
			scaleOverrideInputField.OnEndEdit.RemoveListener(controller.SetScaleOverride);
		}

		#endregion

		#region MonoDispatcher Methods

		public override void Refresh() {
			base.Refresh();
			spacingSlider.slider.value = controller.CardSpacing;
			scaleOverrideInputField.Value = controller.ScaleOverride;
		}

		#endregion
	}
}
