/*
 * Connects the paper panel's size dropdown and rotation switch to the controller while the panel
 * is enabled, and shows the stored format and rotation on Refresh. Either change rebuilds the card
 * pages, and a rotation also turns the preview sheet.
 */
using MaterialUI;
using UnityEngine;

namespace CardCreator.UI {
	public class PaperPanelView : OutputPanelView {
		[Header("UI References")]
		[SerializeField]
		private MaterialDropdown paperSizeDropdown;
		[SerializeField]
		private MaterialSwitch rotateToggle;

		#region Protected Methods

		protected override void SubscribeUIEvents() {
			base.SubscribeUIEvents();
			paperSizeDropdown.onItemSelected.AddListener(controller.SetSize);
			rotateToggle.toggle.onValueChanged.AddListener(controller.SetRotation);
		}

		protected override void UnsubscribeUIEvents() {
			base.UnsubscribeUIEvents();
			paperSizeDropdown.onItemSelected.RemoveListener(controller.SetSize);
			rotateToggle.toggle.onValueChanged.RemoveListener(controller.SetRotation);
		}

		#endregion

		#region MonoDispatcher Methods

		public override void Refresh() {
			base.Refresh();
			paperSizeDropdown.currentlySelected = (int)controller.PaperFormat;
			rotateToggle.toggle.isOn = controller.RotatedPaper;
		}

		#endregion
	}
}
