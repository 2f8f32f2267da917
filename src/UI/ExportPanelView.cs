/*
 * Drives the export destination fields. Path and name edits go to the controller. The browser
 * button and the export manager's browser-path event keep the path field in step. The options
 * component reports changes straight into the print settings. Name typing is checked one character
 * at a time against a fixed set of forbidden characters, and a pop-up shows while the last typed
 * character was rejected.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
	public class ExportPanelView : OutputPanelView {
		private const string NOT_VALID_NAME_CHARSET = "/\\?%\"*:|<>.";

		[Header("UI References")]
		[SerializeField]
		private InputField pathInputField;
		[SerializeField]
		private InputField nameInputField;
		[SerializeField]
		private Button openBrowserButton;
		[SerializeField]
		private GameObject validNamePopUp;
		[SerializeField]
		private Text validNameText;
		[SerializeField]
		private ExportOptionsController exportOptions;

		private void Awake() {
			// The help text is a format string, and its placeholder receives the forbidden
			// characters separated by spaces.
			validNameText.text = string.Format(validNameText.text, GetSeparatedNotValidNameCharset());
			SubscribeEvents();
		}

		#region Private Methods

		void SubscribeEvents() {
			// SetExportPath stores only existing directories but always sets the dirty flag, so an
			// unknown path is replaced by the stored one on the next Refresh.
			pathInputField.onEndEdit.AddListener(x => { controller.SetExportPath(x); });
			nameInputField.onEndEdit.AddListener(x => { UpdateExportName(x); });
			controller.ExportManager.OnChangeBrowserPath += UpdateExportPath;
			nameInputField.onValidateInput += ValidateName;
			exportOptions.onOptionChanged += controller.SetExportOptions;
			openBrowserButton.onClick.AddListener(controller.ExportManager.ShowPathBrowser);
		}

		protected override void OnEnable() {
			base.OnEnable();
			// The options component is filled from the print settings only here on enable, because
			// Refresh does not touch it.
			exportOptions.Refresh(controller.ExportManager.PrintSettings.ExportOptions);
		}

		#endregion

		#region Protected Methods

		protected override void SubscribeUIEvents() {
			base.SubscribeUIEvents();
		}

		protected override void UnsubscribeUIEvents() {
			base.UnsubscribeUIEvents();
		}

		#endregion

		#region MonoDispatcher Methods

		public override void Refresh() {
			base.Refresh();
			UpdateExportPath(controller.ExportManager.ExportPath);
			UpdateExportName(controller.GetExportName());
		}

		void UpdateExportPath(string path) {
			pathInputField.text = path;
		}

		/// <summary>
		/// An emptied field is refilled with the stored name instead of staying blank, and any
		/// other text becomes the new export name.
		/// </summary>
		void UpdateExportName(string name) {
			if (name == "") {
				nameInputField.text = controller.GetExportName();
			}
			else {
				nameInputField.text = name;
				controller.SetExportName(name);
			}

			validNamePopUp.SetActive(false);
		}

		/// <summary>
		/// Returning the null character makes the InputField drop the typed character, so typing
		/// ':' leaves the text unchanged and shows the pop-up.
		/// </summary>
		private char ValidateName(string text, int charIndex, char addedChar) {
			if (NOT_VALID_NAME_CHARSET.Contains(addedChar)) {
				validNamePopUp.SetActive(true);
				return '\0';
			}

			validNamePopUp.SetActive(false);
			return addedChar;
		}

		/// <summary>
		/// Each forbidden character is followed by a space, and one backspace character is appended
		/// after the last space.
		/// </summary>
		private string GetSeparatedNotValidNameCharset() {
			StringBuilder builder = new StringBuilder();

			foreach (char c in NOT_VALID_NAME_CHARSET) {
				builder.Append(c);
				builder.Append(' ');
			}
			builder.Append('\b');

			return builder.ToString();
		}
		#endregion
	}
}
