using CardCreator.Models;
using CardCreator.UnityEvents;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI {
	/// <summary>
	/// Inspector field for selecting a text vertical alignment. Values are Top, Middle and Bottom upon triggering <see cref="OnSelectedToggleChange"/>.
	/// </summary>
	public class VerticalAlignmentInspectorField : InspectorField {
		[SerializeField]
		private Toggle topToggle;
		[SerializeField]
		private Toggle middleToggle;
		[SerializeField]
		private Toggle bottomToggle;

		private VerticalAlignmentEvent onSelectedToggleChange = new VerticalAlignmentEvent();
		/// <summary>
		/// Fires event containing top, middle or bottom upon toggle change.
		/// </summary>
		public VerticalAlignmentEvent OnSelectedToggleChange { get { return onSelectedToggleChange; } }

		/// <summary>
		/// Reports VerticalAlignment, matching the alignment it edits.
		/// </summary>
		public override InspectorFieldType FieldType {
			get { return InspectorFieldType.VerticalAlignment; }
		}

		private void Awake() {
			// The toggle state is ignored here; each toggle passes itself, and only toggles
			// turning on raise the event.
			topToggle.onValueChanged.AddListener(delegate (bool value) {
				this.OnToggleChangeValue(topToggle);
			});

			middleToggle.onValueChanged.AddListener(delegate (bool value) {
				this.OnToggleChangeValue(middleToggle);
			});

			bottomToggle.onValueChanged.AddListener(delegate (bool value) {
				this.OnToggleChangeValue(bottomToggle);
			});
		}

		/// <summary>
		/// Sets the corresponding toggle for the given <param name="anchor"></param>.
		/// </summary>
		/// <param name="anchor"></param>
		public void SetAlignment(TextAnchor anchor) {
			// Only the vertical part of the anchor counts; setting a toggle that is already on
			// raises no event.
			switch (anchor) {
				case TextAnchor.UpperLeft:
				case TextAnchor.UpperCenter:
				case TextAnchor.UpperRight: topToggle.isOn = true; break;
				case TextAnchor.MiddleLeft:
				case TextAnchor.MiddleCenter:
				case TextAnchor.MiddleRight: middleToggle.isOn = true; break;
				case TextAnchor.LowerLeft:
				case TextAnchor.LowerCenter:
				case TextAnchor.LowerRight: bottomToggle.isOn = true; break;
			}
		}

		/// <summary>
		/// Sets the corresponding toggle for the given <param name="anchor"></param>.
		/// </summary>
		/// <param name="anchor"></param>
		public void SetAlignment(RichTextAnchor anchor) {
			// Justify anchors map by row the same way as the left, centre and right anchors.
			switch (anchor) {
				case RichTextAnchor.UpperLeft:
				case RichTextAnchor.UpperCenter:
				case RichTextAnchor.UpperRight:
				case RichTextAnchor.UpperJustify: topToggle.isOn = true; break;
				case RichTextAnchor.MiddleLeft:
				case RichTextAnchor.MiddleCenter:
				case RichTextAnchor.MiddleRight:
				case RichTextAnchor.MiddleJustify: middleToggle.isOn = true; break;
				case RichTextAnchor.LowerLeft:
				case RichTextAnchor.LowerCenter:
				case RichTextAnchor.LowerRight:
				case RichTextAnchor.LowerJustify: bottomToggle.isOn = true; break;
			}
		}

		/// <summary>
		/// Bottom is the fallback, so it is also returned when no toggle is on.
		/// </summary>
		public VerticalAlignment GetAlignment() {
			if (topToggle.isOn) {
				return VerticalAlignment.Top;
			}
			else if (middleToggle.isOn) {
				return VerticalAlignment.Middle;
			}
			else {
				return VerticalAlignment.Bottom;
			}
		}

		/// <summary>
		/// Switching between toggles in a group also turns one off; filtering on isOn keeps that to
		/// a single event.
		/// </summary>
		private void OnToggleChangeValue(Toggle toggle) {
			if (toggle.isOn) {
				this.OnToggleOn(toggle);
			}
		}

		private void OnToggleOn(Toggle toggle) {
			if (onSelectedToggleChange != null) {
				VerticalAlignment alignment;
				if (toggle == topToggle) {
					alignment = VerticalAlignment.Top;
				}
				else if (toggle == middleToggle) {
					alignment = VerticalAlignment.Middle;
				}
				else {
					alignment = VerticalAlignment.Bottom;
				}
				onSelectedToggleChange.Invoke(alignment);
			}
		}
	}
}
