/*
 * One row of the layer list. It shows the layer's 1-based index and its format layer name, and it
 * has a visibility button. Every state change swaps the icon and raises
 * CardEditorLayerToggleVisibilityEvent on the row's own event system. Initialize depends on the
 * project manager that Awake resolves.
 */
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI {
	public class CardEditorLayerItemController : MonoBehaviour {
		[Header("References")]
		[SerializeField] private Text layerIndexText;
		[SerializeField] private Text layerNameText;
		[SerializeField] private MaterialButton visibilityButton;

		[Header("Settings")]
		[SerializeField] private VectorImageData visibleIcon;
		[SerializeField] private VectorImageData invisibleIcon;

		private ProjectManager projectManager;

		private EventSystem events;
		public EventSystem Events { get { return events; } }

		private CardLayer layer;
		private CardSide cardSide;

		/// <summary>
		/// Starts false, so the SetVisibility(true) call in Initialize flips it and raises an
		/// event.
		/// </summary>
		private bool isVisible;

		private void Awake() {
			this.projectManager = Atto.Core.Get<ProjectManager>();
			this.events = new EventSystem(false);

			visibilityButton.buttonObject.onClick.AddListener(ToggleVisibility);
		}

		public void Initialize(CardLayer layer, CardSide cardSide, int layerIndex) {
			this.layer = layer;
			this.cardSide = cardSide;

            FormatLayer formatLayer = projectManager.FindFormatLayer(x => x.Id == layer.FormatLayerId);
            this.layerNameText.text = formatLayer.LayerName;

            SetVisibility(true);

            // Index 0 is shown as "#1".
            layerIndexText.text = string.Format("#{0}", layerIndex + 1);
        }

        public void SetVisibility(bool value) {
            // Does nothing when the state already matches, so no event is raised.
            if (value != isVisible) {
                ToggleVisibility();
            }
        }

		private void ToggleVisibility() {
			isVisible = !isVisible;

			if (isVisible) {
				visibilityButton.iconVectorImageData = visibleIcon;
			} else {
				visibilityButton.iconVectorImageData = invisibleIcon;
			}

			// Carries the layer, its side and the new state for the list controller to relay.
			events.TriggerEvent(new CardEditorLayerToggleVisibilityEvent(layer, cardSide, isVisible));
		}
	}
}
