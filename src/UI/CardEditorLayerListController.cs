/*
 * Lists one card side's layers as items and holds a master visibility toggle. Initialize must run
 * after Awake and before any other ShowCardSide call, because it stores the card that rebuilding
 * reads from. Each item's visibility-toggle event is relayed through this controller's own event
 * system. The button flips one shared flag, swaps its icon and applies the flag to every current
 * item.
 */
using CardCreator.Events;
using CardCreator.Models;
using MaterialUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI {
	public class CardEditorLayerListController : MonoBehaviour {
		[Header("Prefabs")]
		[SerializeField] private CardEditorLayerItemController listItemPrefab;

		[Header("References")]
		[SerializeField] private MaterialButton visibilityButton;
		[SerializeField] private RectTransform listContainer;

		[Header("Settings")]
		[SerializeField] private VectorImageData visibleIcon;
		[SerializeField] private VectorImageData invisibleIcon;

		private EventSystem events;
		public EventSystem Events { get { return events; } }

		private CardInfo card;
		private CardSide currentCardSide;
		private bool visibilityOn;

		private List<CardEditorLayerItemController> layerItems;

		private void Awake() {
			this.events = new EventSystem(false);
			this.layerItems = new List<CardEditorLayerItemController>();

			visibilityButton.buttonObject.onClick.AddListener(ToggleVisibility);
		}

		// PUBLIC
		public void Initialize(CardInfo card, CardSide cardSide) {
			this.card = card;

			ShowCardSide(cardSide, true);
			// visibilityOn starts false, so this toggles once, setting the visible icon and
			// showing the freshly built items.
			SetVisibility(true);
		}

		public void ShowCardSide(CardSide cardSide, bool forceUpdate = false) {
			// forceUpdate lets Initialize rebuild even when cardSide already equals
			// currentCardSide's default value.
			if (currentCardSide != cardSide || forceUpdate) {
				CleanupTransform(listContainer);
				layerItems.Clear();

				List<CardLayer> layers = card.GetLayers(cardSide);

				// We need to instantiate the layer items in the reversed order.
				for (int i = layers.Count - 1; i >= 0; i--) {
					// With three layers, items are created for indices 2, 1, 0, so child order is
					// reversed but each item keeps its true index.
					CardEditorLayerItemController item = GameObject.Instantiate(listItemPrefab, listContainer);
					item.GetComponent<RectTransform>().localScale = Vector3.one;
					// Subscribed first, so the item's initial show event reaches the card layer.
					SubscribeToItemEvents(item);
					item.Initialize(layers[i], cardSide, i);

					layerItems.Add(item);
				}

				currentCardSide = cardSide;
			}
		}

		private void OnLayerToggleVisibility(IEventData eventData) {
			// Relays the event unchanged so outside listeners subscribe only here, not to each
			// item.
			events.TriggerEvent(eventData);
		}

		private void CleanupTransform(Transform targetTransform) {
			while (targetTransform.childCount > 0) {
				Transform child = targetTransform.GetChild(targetTransform.childCount - 1);
				// Destroy is deferred to the frame's end, so detaching is what lowers childCount
				// and lets the loop finish.
				child.SetParent(null);
				GameObject.Destroy(child.gameObject);
			}
		}

		private void SubscribeToItemEvents(CardEditorLayerItemController item) {
			item.Events.AddListener(OnLayerToggleVisibility, CardEditorLayerToggleVisibilityEvent.EVENT_TYPE);
		}

		// VISIBILITY
		private void SetVisibility(bool value) {
			// Acts only on a change, since toggling unconditionally would invert an already
			// matching state.
			if (visibilityOn != value) {
				ToggleVisibility();
			}
		}

		private void ToggleVisibility() {
			visibilityOn = !visibilityOn;

			if (visibilityOn) {
				visibilityButton.iconVectorImageData = visibleIcon;
			} else {
				visibilityButton.iconVectorImageData = invisibleIcon;
			}

			for (int i = 0; i < layerItems.Count; i++) {
				layerItems[i].SetVisibility(visibilityOn);
			}
		}
	}
}
