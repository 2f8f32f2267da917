/*
 * Exposes a MaterialInputField to the inspector without a multiline switch. Character limit, text
 * and hint pass straight through to the wrapped control. Awake re-raises the inner InputField's
 * value-changed and end-edit callbacks on this component's own StringEvents.
 */
using CardCreator.UnityEvents;
using MaterialUI;
using UnityEngine.UI;
using UnityEngine;

namespace CardCreator.UI {
	/// <summary>
	/// Text input field for the inspector panel.
	/// </summary>
	public class TextboxInspectorField : InspectorField {

		[SerializeField]
		private MaterialInputField inputField;

		/// <summary>
		/// Reports the same TextInput type as the single-line text field, so code that switches on
		/// FieldType cannot tell the two apart.
		/// </summary>
		public override InspectorFieldType FieldType {
			get { return InspectorFieldType.TextInput; }
		}

		public int CharacterLimit {
			get {
				return inputField.characterLimit;
			}
			set {
				inputField.characterLimit = value;
			}
		}

		public string Text {
			get {
				return inputField.inputField.text;
			}
			set {
				inputField.inputField.text = value;
			}
		}

		public string HintText {
			get {
				return inputField.hintText;
			}
			set {
				inputField.hintText = value;
			}
		}

		private StringEvent onValueChanged = new StringEvent();
		public StringEvent OnValueChanged {
			get { return onValueChanged; }
		}

		private StringEvent onEndEdit = new StringEvent();
		public StringEvent OnEndEdit {
			get { return onEndEdit; }
		}

		private void Awake() {
			inputField.inputField.onValueChanged.AddListener(delegate (string value) {
				onValueChanged.InvokeIfNotNull(value);
			});
			inputField.inputField.onEndEdit.AddListener(delegate (string value) {
				onEndEdit.InvokeIfNotNull(value);
			});
		}

		public override void Select() {
			inputField.inputField.Select();
		}
	}
}
