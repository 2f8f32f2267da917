/*
 * Wraps a MaterialInputField as a text field for the inspector. Its properties read and write
 * straight through to the wrapped control. Awake subscribes once to the inner InputField, so that
 * its value-changed and end-edit callbacks are raised again, with the same string, on this
 * component's own StringEvents.
 */
using I2.Loc;
using MaterialUI;
using CardCreator.UnityEvents;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CardCreator.UI {

	/// <summary>
	/// Text input field for the inspector panel.
	/// </summary>
	public class TextInputInspectorField : InspectorField {
		[SerializeField]
		private MaterialInputField inputField;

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

		public bool Multiline {
			set {
				// True gives multi-line input, where Enter inserts a newline; false gives
				// single-line input. There is no getter, so the current mode can only be read from
				// the wrapped control.
				inputField.inputField.lineType = value ? InputField.LineType.MultiLineNewline : InputField.LineType.SingleLine;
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

		/// <summary>
		/// The forwarding is attached in Awake, so it exists before any Start method runs.
		/// </summary>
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
