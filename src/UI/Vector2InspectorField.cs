using UnityEngine;
using System;
using UnityEngine.UI;
using MaterialUI;
using CardCreator.UnityEvents;
using Event = CardCreator.UnityEvents.Vector2Event;

namespace CardCreator.UI {
	/// <summary>
	/// Inspector field responsible for handling 2D vectors.
	/// </summary>
	public class Vector2InspectorField : InspectorField {
		[SerializeField]
		private MaterialInputField xField;
		[SerializeField]
		private MaterialInputField yField;
		[SerializeField]
		private MaterialButton clearButton;
		// Minimum always negative. Does not apply for Mathf.Infinity and -Mathf.Infinity
		public static readonly float MinValue = -float.MaxValue;
		public static readonly float MaxValue = float.MaxValue;
		private Vector2 value;

		private Event onValueChange = new Event();
		/// <summary>
		/// Called whenever one of the two inputs is changed.
		/// </summary>
		public Event OnValueChange {
			get { return onValueChange; }
		}

		private Event onEndEdit = new Event();
		public Event OnEndEdit {
			get { return onEndEdit; }
		}

		public override InspectorFieldType FieldType {
			get { return InspectorFieldType.Vector2; }
		}

		private UnityEngine.Events.UnityEvent onClearPressed = new UnityEngine.Events.UnityEvent();
		public UnityEngine.Events.UnityEvent OnClearPressed { get { return onClearPressed; } }

		public bool ShowClearButton {
			get {
				return this.clearButton.gameObject.activeSelf;
			}
			set {
				this.clearButton.gameObject.SetActive(value);
			}
		}

		private void Awake() {
			this.AddFieldListeners();

			this.clearButton.buttonObject.onClick.AddListener(() => {
				this.OnClearPressed.InvokeIfNotNull();
			});
		}
		
		/// <summary>
		/// Updates the stored value and the displayed text without raising either event.
		/// </summary>
		public void SetValue(Vector2 value) {
			this.value = value;
			this.RefreshInputFields();
		}

		public Vector2 GetValue() {
			return this.value;
		}
		
		private void RefreshInputFields() {
			this.xField.inputField.text = value.x.ToString();
			this.yField.inputField.text = value.y.ToString();
		}

		private void AddFieldListeners() {
			this.AddFieldListener(this.xField, () => this.value.x, delegate (float updateValue) {
				this.value = new Vector2(updateValue, this.value.y);
			});
			this.AddFieldListener(this.yField, () => this.value.y, delegate (float updateValue) {
				this.value = new Vector2(this.value.x, updateValue);
			});
		}

		private void AddFieldListener(MaterialInputField inputField, Func<float> currentValueGetter, Action<float> valueUpdater) {
			// Refresh value and send event every time the field is changed.
			Action<string> refreshInputField = delegate (string inputValue) {
				var curatedValue = CurateStringValue(inputValue);
				// Raises OnValueChange only when the parsed value differs from the stored one, so
				// retyping the same number stays silent.
				if (curatedValue != currentValueGetter()) {
					valueUpdater(curatedValue);
					this.onValueChange.Invoke(this.value);
				}
				// Update input field to refresh for invalid characters
				if (inputValue != curatedValue.ToString()) {
					inputField.inputField.text = curatedValue.ToString();
				}
			};

			// Split event handling into sending values automatically AND by user input to grant maximum flexibility for event handling.
			inputField.inputField.onEndEdit.AddListener(delegate (string inputValue) {
				refreshInputField(inputValue);
			});
			inputField.inputField.onEndEdit.AddListener(delegate (string inputValue) {
				var curatedValue = CurateStringValue(inputValue);
				valueUpdater(curatedValue);
				this.OnEndEdit.InvokeIfNotNull(this.value);
			});
		}


		private float CurateStringValue(string stringValue) {
			float output;
			
			// Empty or unparseable input becomes 0 rather than keeping the previous value.
			if (String.IsNullOrEmpty(stringValue) || !float.TryParse(stringValue, out output)) {
				output = 0;
			}
			return Mathf.Clamp(output, MinValue, MaxValue);
		}
	}
}
