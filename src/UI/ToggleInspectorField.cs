/*
 * Exposes a MaterialSwitch's inner Toggle to the inspector: IsOn reads and writes its state
 * directly. Awake re-raises each change of the toggle's value on this component's own BoolEvent.
 */
using MaterialUI;
using CardCreator.UnityEvents;
using UnityEngine;

namespace CardCreator.UI {

	/// <summary>
	/// Toggle input field for the inspector panel
	/// </summary>
	public class ToggleInspectorField : InspectorField {
		[SerializeField]
		private MaterialSwitch toggle;

		public override InspectorFieldType FieldType {
			get { return InspectorFieldType.Toggle; }
		}

		public bool IsOn {
			get {
				return toggle.toggle.isOn;
			}
			set {
				toggle.toggle.isOn = value;
			}
		}

		private BoolEvent onValueChanged = new BoolEvent();
		public BoolEvent OnValueChanged {
			get { return onValueChanged; }
		}

		private void Awake() {
			toggle.toggle.onValueChanged.AddListener(delegate (bool value) {
				onValueChanged.InvokeIfNotNull(value);
			});
		}

		/// <summary>
		/// Gives keyboard focus to the inner Toggle rather than to the switch wrapper.
		/// </summary>
		public override void Select() {
			toggle.toggle.Select();
		}
	}
}
