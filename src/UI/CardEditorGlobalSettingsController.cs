/*
 * Drives the card editor's header and its flip and rotate buttons, and applies layer visibility
 * changes from the layer list to the card's front or back layer views. Awake resolves the managers
 * and wires the buttons. Start subscribes to the layer list's and the collection manager's event
 * systems. SetContext must run before Initialize, because Initialize rotates the card through the
 * editor controller's card controller. Edits to the format's main panel refresh the header text.
 */
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using MaterialUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI {
	public class CardEditorGlobalSettingsController : MonoBehaviour {
		[Header("References")]
		[SerializeField] private Text header;
		[SerializeField] private CardEditorLayerListController layerListController;
		[SerializeField] private MaterialButton flipButton;
		[SerializeField] private MaterialButton rotate180Button;

		/// <summary>
		/// Filled with the collection number and the card name, so number 3 and name "Goblin" give
		/// "#3. Goblin".
		/// </summary>
		private static readonly string HeaderFormat = "#{0}. {1}";

		private CollectionManager collectionManager;
		private ProjectManager projectManager;
		private CardEditorController cardEditorController;

		private CardInfo card;
		private CardFormat format;

		/// <summary>
		/// Decides the next rotation target in ToggleRotate; Initialize resets it to false along
		/// with the rotation.
		/// </summary>
		private bool isCardFlipped;

		private void Awake() {
			collectionManager = Atto.Core.Get<CollectionManager>();
			projectManager = Atto.Core.Get<ProjectManager>();

			flipButton.buttonObject.onClick.AddListener(ToggleFlip);
			rotate180Button.buttonObject.onClick.AddListener(ToggleRotate);

			isCardFlipped = false;
		}

		private void Start() {
			// Subscribing here rather than in Awake relies on the layer list having created its
			// event system in its own Awake.
			SubscribeListeners();
		}

		public void OnCardChangeVisibleSideEvent(IEventData eventData) {
			CollectionCardControllerChangeVisibleSideEvent e = eventData as CollectionCardControllerChangeVisibleSideEvent;
			// ShowCardSide rebuilds the rows only when this side differs from the one already
			// listed.
			layerListController.ShowCardSide(e.CardSide);
		}

		private void OnLayerToggleVisibility(IEventData eventData) {
			CardEditorLayerToggleVisibilityEvent layerEvent = eventData as CardEditorLayerToggleVisibilityEvent;
			List<CollectionLayerController> layerList;
			if (layerEvent.CardSide == CardSide.Front) {
				layerList = cardEditorController.CardController.FrontLayers;
			} else {
				layerList = cardEditorController.CardController.BackLayers;
			}

			// Picks the row's layer from the side named in the event; if no controller has that
			// layer, nothing happens.
			CollectionLayerController targetLayer = layerList.Find(x => x.Layer == layerEvent.Layer);
			if (targetLayer != null) {
				targetLayer.SetVisible(layerEvent.IsVisible);
			}
		}

		private void OnPanelUpdateValue(IEventData eventData) {
			CardPanelUpdateContentEvent evt = eventData as CardPanelUpdateContentEvent;
			// Content changes to any panel other than the format's main panel leave the header
			// alone.
			if (evt.Panel.FormatPanelId == format.MainPanelId) {
                UpdateName(evt.Panel);
			}
		}

		public void SetContext(CardEditorController context) {
			cardEditorController = context;
		}

		public void Initialize(CardInfo card, CardSide cardSide) {
			this.card = card;
			format = projectManager.Formats.Find(x => x.Id == card.FormatId);

			// The name panel is found by the format's main panel id, but the header text itself
			// comes from the collection manager.
			CardPanel namePanel = card.FindPanel(x => x.FormatPanelId == format.MainPanelId);
            UpdateName(namePanel);

			// Flip to front
			SetCardRotation(0, 0);
			// With the flag cleared, the next rotate press passes 180.
			isCardFlipped = false;

			// Layers
			layerListController.Initialize(card, cardSide);
		}

		private void SubscribeListeners() {
			layerListController.Events.AddListener(OnLayerToggleVisibility, CardEditorLayerToggleVisibilityEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnPanelUpdateValue, CardPanelUpdateContentEvent.EVENT_TYPE);
		}

		private void UpdateName(CardPanel namePanel) {
			// Both the number and the name are looked up by card id, not read from the panel
			// argument.
			header.text = string.Format(HeaderFormat, collectionManager.GetCollectionNumber(card.Id), collectionManager.GetCardName(card.Id));
		}

		private void ToggleFlip() {
			cardEditorController.CardController.Flip();
		}

		private void ToggleRotate() {
			// The value passed alternates 180, 360, 180 and so on, starting from the reset to 0.
			float rotation = isCardFlipped ? 360 : 180;
			SetCardRotation(rotation);
			isCardFlipped = !isCardFlipped;
		}

        /// <summary>
        /// Time defaults to 1, and Initialize passes 0 to reset the rotation.
        /// </summary>
        private void SetCardRotation(float rotation, float time = 1) {
            cardEditorController.CardController.Rotate(rotation, time);
        }
	}
}
