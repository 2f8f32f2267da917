/*
 * Keeps a copy of the sibling InputField's caret and selection. The copy is refreshed when the
 * pointer is released over this object and on each frame while either Shift key is held. It
 * changes only then, so it still holds the last selection after focus moves elsewhere, which is
 * what the rich-text field's tag buttons read.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace CardCreator.UI {
	/// <summary>
	/// This class should not contain any custom text manipulation or rich-text function. It stores control
	/// information regarding the managed InputField.
	/// </summary>
	public class TextboxRichTextHelper : MonoBehaviour, IPointerUpHandler {

		InputField inputField;
		public int caretPosition {
			get; private set;
		}
		public int selectionAnchorPosition {
			get; private set;
		}
		public int selectionFocusPosition {
			get;
			private set;
		}
		public int selectionStart {
			get; private set;
		}
		public int selectionLength {
			get; private set;
		}

		void Start() {
			// Requires an InputField on the same GameObject; UpdateData reads it without a null
			// check.
			inputField = GetComponent<InputField>();
		}

		void UpdateData() {
			caretPosition = inputField.caretPosition;
			selectionAnchorPosition = inputField.selectionAnchorPosition;
			selectionFocusPosition = inputField.selectionFocusPosition;
			// Anchor and focus can come in either order. For anchor 7 and focus 3, the start is 3
			// and the length is 4.
			selectionStart = Mathf.Min(inputField.selectionAnchorPosition, inputField.selectionFocusPosition);
			selectionLength = Mathf.Abs(inputField.selectionAnchorPosition - inputField.selectionFocusPosition);
		}

		void Update() {
			// Only frames with Shift held are sampled, which covers keyboard selection; plain
			// caret moves by arrow keys are not recorded.
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
				UpdateData();
			}
		}

		public void OnPointerUp(PointerEventData eventData) {
			UpdateData();
		}


	}
}
