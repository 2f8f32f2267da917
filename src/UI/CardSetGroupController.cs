/*
 * Shows one card set on the collection screen, either as a thumbnail grid or as a data table, and
 * keeps the two child views and the set's header in step with the model. Setup binds a CardSet,
 * builds the chosen view and subscribes to the project, collection, format, code-replacement,
 * inline-graphics and screen managers. Each listener drops events for other sets or other
 * blueprints and forwards the rest only to the view that is operative, meaning unfolded and in the
 * current mode. Format, code and graphic changes go through FlagRefresh, which rebuilds at once
 * when visible and otherwise marks views dirty for RefreshModePanels to catch up later. Rename,
 * sort, duplicate, remove and move requests are queued as commands on the history manager, and
 * Dispose undoes Setup's subscriptions before recycling the object.
 */
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using DG.Tweening;
using MaterialUI;
using RSG;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI {
	/// <summary>
	/// Each instance serves one card set between a Setup call and the matching Dispose call;
	/// between those calls CardSet is null and the refresh paths skip their work.
	/// </summary>
	public class CardSetGroupController : MonoBehaviour {
		#region INSPECTOR
		[Header("References")]
		[SerializeField]
		private VerticalLayoutGroup layoutGroup;
		[SerializeField]
		private EditableTextController cardSetName;
		[SerializeField]
		private MaterialButton sortButton;
		[SerializeField]
		private MaterialDropdown sortDropdown;
		[SerializeField]
		private MaterialDropdown moreOptionsButton;
		[SerializeField]
		private ThumbnailModeController thumbnailModeController;
		[SerializeField]
		private DataModeTable dataModeController;
		[SerializeField]
		private LayoutElement blinder;
		[SerializeField]
		private Draggable dragHandler;
		#endregion
		/// <summary>
		/// Manager references are fetched once in Awake from Core and are used for lookups, command
		/// queuing and event subscriptions.
		/// </summary>
		private ProjectManager projectManager;
		private CollectionManager collectionManager;
		private HistoryManager historyManager;
		private FormatManager formatManager;
		private ScreenManager screenManager;
		private CodeReplacementManager replacementManager;
		private InlineGraphicsManager graphicsManager;
		/// <summary>
		/// Found among the children in Awake; its IsFolded state gates every view update, because
		/// both views are disposed while folded.
		/// </summary>
		private Foldout foldout;
		/// <summary>
		/// Holds the enum's default value until Setup runs, which is why Setup forces the first
		/// build rather than relying on a mode change.
		/// </summary>
		private CollectionDisplayMode currentMode;
		/// <summary>
		/// Kept so the thumbnail view is initialized with the latest size when it is rebuilt after
		/// a mode switch or an unfold, not only when SetCardSize is called.
		/// </summary>
		private float currentCardSize;
		/// <summary>
		/// Set when a change arrives that cannot be shown now; RefreshModePanels clears each flag
		/// only after rebuilding that view.
		/// </summary>
		private bool isThumbnailDirty;
		private bool isDataDirty;
		/// <summary>
		/// Tags the DOTween sequence of a mode-change animation so that a new switch can kill the
		/// one still running.
		/// </summary>
		private Guid sequenceId = Guid.NewGuid();
		#region PROPERTIES
		/// <summary>
		/// Re-raises slot preview clicks from the thumbnail view, so outside code listens to this
		/// group instead of to its child controller.
		/// </summary>
		public EventSystem Events { get; private set; }
		public CardSet CardSet { get; private set; }
		public ThumbnailModeController ThumbnailMode { get { return thumbnailModeController; } }
		public DataModeTable DataMode { get { return dataModeController; } }
		public Draggable DragHandler { get { return dragHandler; } }
		/// <summary>
		/// Must be set before Setup, which copies it into the thumbnail controller once; setting it
		/// later is not forwarded.
		/// </summary>
		public RectTransform ThumbnailParentOnDrag { get; set; }
		#endregion
		/// <summary>
		/// The empty default lets the forwarding lambda in Awake call it without a null check.
		/// </summary>
		public DataModeRow.CellFocusDelegate OnCellFocused = (DataModeCell a) => { };

		#region MONOBEHAVIOURS
		/// <summary>
		/// Runs once per object, so the button, dropdown, cell-focus and foldout hooks wired here
		/// stay in place across Dispose and Setup cycles, unlike the subscriptions in
		/// SubscribeEvents.
		/// </summary>
		private void Awake() {
			// Created before anything can trigger it, so the slot click forwarding in
			// OnSlotPreviewClicked always has a target.
			Events = new EventSystem();

			projectManager = Core.Get<ProjectManager>();
			collectionManager = Core.Get<CollectionManager>();
			historyManager = Core.Get<HistoryManager>();
			formatManager = Core.Get<FormatManager>();
			screenManager = Core.Get<ScreenManager>();
			replacementManager = Core.Get<CodeReplacementManager>();
			graphicsManager = Core.Get<InlineGraphicsManager>();


			sortButton.buttonObject.onClick.AddListener(RequestShowSortDropdown);
			moreOptionsButton.onItemSelected.AddListener(SelectMoreOption);
			// The lambda reads the OnCellFocused field at call time, so a handler assigned to that
			// public field after Awake still receives focus events.
			dataModeController.OnCellFocused += (cell) => {
				OnCellFocused(cell);
			};

			// A Foldout must exist on this object or below it, since IsFolded is read by the
			// operative checks, FlagRefresh and RefreshModePanels.
			foldout = GetComponentInChildren<Foldout>();
			foldout.OnPrepareToUnfold += OnPrepareToUnfold;
			foldout.OnFold += OnFold;
		}
		/// <summary>
		/// Catches up on changes that were flagged dirty while the object was inactive; before
		/// Setup, CardSet is null and nothing happens.
		/// </summary>
		private void OnEnable() {
			RefreshModePanels();
		}
		#endregion

		#region SETUP
		/// <summary>
		/// Predicts this group's size for a given mode without switching to it. The prediction
		/// starts from the current rect, subtracts the height of whichever views are active and
		/// adds the predicted height of the requested mode. Example: rect height 500 with an active
		/// 400-high thumbnail view, asking for Data whose table needs 200, gives 500 - 400 + 200 =
		/// 300.
		/// </summary>
		public Vector2 GetPreferredSize(CollectionDisplayMode displayMode, int cardCount, float panelWidth, float cardSize, float cardAspect) {
			var rectTransform = transform as RectTransform;
			Vector2 size = new Vector2(rectTransform.rect.width, rectTransform.rect.height);

			if (thumbnailModeController.gameObject.activeSelf) {
				size.y -= (thumbnailModeController.transform as RectTransform).rect.height;
			}
			if (dataModeController.gameObject.activeSelf) {
				size.y -= (dataModeController.transform as RectTransform).rect.height;
			}

			if (displayMode == CollectionDisplayMode.Thumbnail) {
				// The thumbnail grid gets the panel width minus the layout group's horizontal
				// padding, because that is the space left for its cards.
				size.y += thumbnailModeController.GetPreferredHeight(
					cardCount,
					panelWidth - layoutGroup.padding.horizontal,
					cardSize, cardAspect
				);
			}
			else {
				size.y += dataModeController.GetPreferredHeight(cardCount);
			}
			return size;
		}
		/// <summary>
		/// CardSet is assigned first because the sort check and the view build read it. The first
		/// build is forced and not animated, and events are subscribed last so no listener runs
		/// before a view exists. Pair each Setup with one Dispose, since only Dispose undoes
		/// SubscribeEvents.
		/// </summary>
		public void Setup(CardSet cardSet, CollectionDisplayMode displayMode, float cardSize) {
			CardSet = cardSet;
			currentCardSize = cardSize;
			// FindSortablePanels looks up the set's blueprint in the project formats, so
			// BlueprintId must match an existing format when Setup runs.
			sortButton.interactable = FindSortablePanels().Count > 0;
			thumbnailModeController.ParentOnDrag = ThumbnailParentOnDrag;
			SetDisplayModeInternal(displayMode, true, false);
			RefreshCardSetInfo();
			SubscribeEvents();
		}
		#endregion
		#region EVENTS
		/// <summary>
		/// Forces a rebuild of the current mode, because OnFold disposed both views and the usual
		/// mode-change guard would otherwise skip the work.
		/// </summary>
		private void OnPrepareToUnfold() {
			SetDisplayModeInternal(currentMode, true, false);
		}
		/// <summary>
		/// Frees both views while folded; listeners skip them meanwhile because the operative
		/// checks test IsFolded.
		/// </summary>
		private void OnFold() {
			thumbnailModeController.Dispose();
			dataModeController.Dispose();
		}
		#region REQUESTS
		/// <summary>
		/// Skips unchanged names so that no empty rename enters the undo history; the label itself
		/// is updated later by OnCardSetChangeNameEvent when the command runs.
		/// </summary>
		public void RequestChangeCardSetName(string setName) {
			if (CardSet.Name != setName) {
				historyManager.EnqueueAction(CommandCatalog.RenameCardSet(CardSet.Id, setName));
			}
		}
		public void RequestPrintSet() {
			OutputUtils.RequestPrintAndShow(CardSet);
		}
        #endregion
        /// <summary>
        /// Unsubscribes first so that no event reaches handlers that read CardSet after it is
        /// nulled. Once CardSet is null, RefreshModePanels and GetCardNumber do nothing, and
        /// Recycle is called last, after all state is cleared.
        /// </summary>
        public void Dispose() {
			UnsubscribeEvents();
			thumbnailModeController.Dispose();
			dataModeController.Dispose();

			CardSet = null;
			this.Recycle();
		}
		#region MANAGER LISTENERS
		/// <summary>
		/// Membership is tested with the set's card list, not the card's CardSetId. Both views are
		/// given the move, but only the operative one acts on it.
		/// </summary>
		public void OnMoveCardEvent(IEventData eventData) {
			var data = eventData as CardCollectionMoveCardEvent;
			if (CardSet.CardList.Contains(data.Card)) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.MoveCard(data.Card, data.NewIndex);
				}
				if (DataControllerIsOperative()) {
					dataModeController.MoveCard(data.Card, data.NewIndex);
				}
			}
		}
		/// <summary>
		/// Registered for the same event type as OnPanelChangeSetEvent. This handler matches the
		/// card by CardSetId and only updates the data table.
		/// </summary>
		public void OnPanelChangeIsSetEvent(IEventData eventData) {
			var data = eventData as CardCollectionPanelSetEnabledEvent;
			if (data.CardInfo.CardSetId == CardSet.Id && DataControllerIsOperative()) {
				dataModeController.RefreshPanelIsEnabled(data.CardInfo, data.Panel, data.IsEnabled);
			}
		}
		#endregion
		#endregion
		/// <summary>
		/// The size is always stored for later rebuilds, but it is applied immediately only when
		/// the thumbnail grid is on screen.
		/// </summary>
		public void SetCardSize(float value) {
			currentCardSize = value;
			if (ThumbnailControllerIsOperative()) {
				thumbnailModeController.SetCardSize(value);
			}
		}
		/// <summary>
		/// Animated and not forced, so asking for the mode that is already current does nothing.
		/// </summary>
		public void SetDisplayMode(CollectionDisplayMode mode) {
			SetDisplayModeInternal(mode, false, true);
		}
		/// <summary>
		/// With force, the current mode is rebuilt even if unchanged. Without animation, the other
		/// view is hidden and disposed and the target is disposed and initialized fresh. With
		/// animation, the target is initialized first so AnimateModeChange can measure its
		/// preferred height, and the old view is disposed only when the animation's promise
		/// resolves.
		/// </summary>
		private void SetDisplayModeInternal(CollectionDisplayMode mode, bool force, bool animate) {
			if (mode != currentMode || force) {
				switch (mode) {
					case CollectionDisplayMode.Thumbnail:
						if (animate) {
							thumbnailModeController.Initialize(CardSet, GetCardNumber(), currentCardSize);
							AnimateModeChange(dataModeController.transform as RectTransform, thumbnailModeController.transform as RectTransform)
								.Done(() => { dataModeController.Dispose(); });
						}
						else {
							dataModeController.gameObject.SetActive(false);
							dataModeController.Dispose();

							thumbnailModeController.Dispose();
							thumbnailModeController.Initialize(CardSet, GetCardNumber(), currentCardSize);
							thumbnailModeController.gameObject.SetActive(true);
						}						
						break;
					case CollectionDisplayMode.Data:
						if (animate) {
							dataModeController.Initialize(CardSet);
							AnimateModeChange(thumbnailModeController.transform as RectTransform, dataModeController.transform as RectTransform)
								.Done(() => { thumbnailModeController.Dispose(); });
						}
						else {
							thumbnailModeController.gameObject.SetActive(false);
							thumbnailModeController.Dispose();

							dataModeController.Dispose();
							dataModeController.gameObject.SetActive(true);
							dataModeController.Initialize(CardSet);
						}						
						break;
				}
				// Set right away, even while an animation is still running, so listeners already
				// route updates to the incoming view during the transition.
				currentMode = mode;
			}
		}
        #region ANIMATE
        /// <summary>
        /// Cross-fades between two panels through a blinder overlay and returns a promise that
        /// resolves when the blinder is hidden. Steps: fade the blinder in for 0.2 s, hide the old
        /// panel and let the blinder hold its height in the layout, resize the blinder to the new
        /// panel's height for 0.2 s, show the new panel, then fade the blinder out for 0.2 s.
        /// </summary>
        private IPromise AnimateModeChange(RectTransform currentPanel, RectTransform nextPanel) {
			var promise = new Promise();
			// Kills any earlier sequence with this id so that two switches never drive the blinder
			// at once.
			DOTween.Kill(sequenceId);

			// Both panels are activated because LayoutUtility can only measure their preferred
			// heights while they are active.
			currentPanel.gameObject.SetActive(true);
			nextPanel.gameObject.SetActive(true);
			blinder.gameObject.SetActive(true);
			// With ignoreLayout set and anchors stretched to the full rect, the blinder covers the
			// group without taking space in the vertical layout.
			blinder.ignoreLayout = true;

			var blinderTransform = blinder.transform as RectTransform;
			blinderTransform.anchorMin = Vector2.zero;
			blinderTransform.anchorMax = Vector2.one;
			blinderTransform.anchoredPosition = Vector2.zero;
			blinderTransform.sizeDelta = Vector2.zero;

			var initialHeight = LayoutUtility.GetPreferredHeight(currentPanel);
			var targetHeight = LayoutUtility.GetPreferredHeight(nextPanel);
			var group = blinder.GetOrAddComponent<CanvasGroup>();
			// The blinder starts fully transparent so that the first step fades it in over the
			// current panel.
			group.alpha = 0;

			// The next panel is hidden again after its height is measured, so only the current
			// panel sits under the blinder while it fades in.
			nextPanel.gameObject.SetActive(false);
			DOTween.Sequence()
				.SetId(sequenceId)
				.Append(group.DOFade(1f, .2f))
				.AppendCallback(() => {
					currentPanel.gameObject.SetActive(false);
					// The blinder joins the layout at the old panel's height at the moment the old
					// panel is hidden, so the group does not jump in size.
					blinder.ignoreLayout = false;
					blinder.preferredHeight = initialHeight;
				})
				.Append(blinder.DOPreferredSize(new Vector2(blinderTransform.rect.width, targetHeight), .2f))
				.AppendCallback(() => {
					// Returns the blinder to overlay mode before the new panel appears, so that
					// both do not take layout space at once.
					blinder.ignoreLayout = true;
					blinderTransform.anchorMin = Vector2.zero;
					blinderTransform.anchorMax = Vector2.one;
					blinderTransform.anchoredPosition = Vector2.zero;
					blinderTransform.sizeDelta = Vector2.zero;
					nextPanel.gameObject.SetActive(true);
				})
				.Append(group.DOFade(0f, .2f))
				.AppendCallback(() => {
					blinder.gameObject.SetActive(false);
					promise.Resolve();
				});
			return promise;
		}
		#endregion

		#region LISTENERS
		/// <summary>
		/// Unlike OnPanelChangeIsSetEvent, this handler matches the card through the set's list and
		/// also refreshes the thumbnail preview of that card.
		/// </summary>
		private void OnPanelChangeSetEvent(IEventData eventData) {
			var data = eventData as CardCollectionPanelSetEnabledEvent;
			if (CardSet.CardList.Contains(data.CardInfo)) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.RefreshSlotPreview(data.CardInfo);
				}
				if (DataControllerIsOperative()) {
					dataModeController.RefreshPanelIsEnabled(
						data.CardInfo,
						data.Panel,
						data.IsEnabled
					);
				}
			}
		}
		/// <summary>
		/// Padding and rotation changes on a card panel only affect the drawn preview, so the data
		/// table is left untouched.
		/// </summary>
		private void OnPanelChangePaddingEvent(IEventData eventData) {
			var data = eventData as CardCollectionChangePanelPaddingEvent;
			if (CardSet.CardList.Contains(data.Card)) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.RefreshSlotPreview(data.Card);
				}
			}
		}
		private void OnPanelChangeRotationEvent(IEventData eventData) {
			var data = eventData as CardCollectionChangePanelRotationEvent;
			if (CardSet.CardList.Contains(data.Card)) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.RefreshSlotPreview(data.Card);
				}
			}
		}
		/// <summary>
		/// Matches the renamed format against the set's blueprint and updates the name shown in the
		/// thumbnail header.
		/// </summary>
		private void OnFormatRenameEvent(IEventData eventData) {
			var data = eventData as ProjectManagerRenameFormatEvent;
			if (data != null && data.Format.Id == CardSet.BlueprintId) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.UpdateBlueprintNameText(data.FormatName);
				}
			}
		}
		/// <summary>
		/// Compares the card set by reference, not by Id, so the event must carry this same
		/// instance.
		/// </summary>
		private void OnCardSetChangeNameEvent(IEventData eventData) {
			var data = eventData as CardCollectionRenameCardSetEvent;
			if (data.CardSet == CardSet) {
					cardSetName.SetText(data.NewName);
			}
		}
		/// <summary>
		/// The card is inserted at the event's index. The thumbnail count is then recomputed
		/// because it totals amounts rather than counting entries.
		/// </summary>
		private void OnCardAddedEvent(IEventData eventData) {
			var data = eventData as CardCollectionAddCardEvent;
			if (data.Card.CardSetId == CardSet.Id) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.AddCard(data.Card, data.Index, true);
					thumbnailModeController.UpdateCardNumber(GetCardNumber());
				}
				if (DataControllerIsOperative()) {
					dataModeController.AddRow(data.Card, data.Index);
				}
			}
		}
		private void OnCardPanelUpdateContent(IEventData eventData) {
			var data = eventData as CardPanelUpdateContentEvent;
			if (data.Card.CardSetId == CardSet.Id) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.RefreshSlotPreview(data.Card);
				}
				if (DataControllerIsOperative()) {
					dataModeController.UpdatePanelContent(data.Card, data.Panel, data.NewContent);
				}
			}
		}
		/// <summary>
		/// Paste events identify the set by Id and hand both the previous and the new content to
		/// the view, which initializes the pasted card.
		/// </summary>
		private void OnCardPasteEvent(IEventData eventData) {
			var data = eventData as CardCollectionPasteCardEvent;
			if (data.CardSet.Id == CardSet.Id) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.InitializeSlot(data.LastContent, data.NewContent);
				}
				if (DataControllerIsOperative()) {
					dataModeController.InitializeCard(data.LastContent, data.NewContent);
				}
			}
		}
		/// <summary>
		/// A changed amount changes the total shown by UpdateCardNumber, so the count is recomputed
		/// after refreshing the slot.
		/// </summary>
		private void OnCardUpdateAmount(IEventData eventData) {
			var data = eventData as CardCollectionUpdateAmountEvent;
			if (data.Card.CardSetId == CardSet.Id) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.RefreshSlotAmount(data.Card);
					thumbnailModeController.UpdateCardNumber(GetCardNumber());
				}
				if (DataControllerIsOperative()) {
					dataModeController.RefreshCardAmount(data.Card, data.Amount);
				}
			}
		}
		
		/// <summary>
		/// Changing the blueprint's main field affects every slot, so the whole thumbnail grid is
		/// refreshed, not one slot.
		/// </summary>
		private void OnFormatUpdateMainField(IEventData eventData) {
			var data = eventData as FormatChangeMainFieldEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.RefreshAllSlots();
				}
			}
		}
		/// <summary>
		/// The grid is refreshed right away for new dimensions, then FlagRefresh either rebuilds
		/// the shown view or marks both views dirty.
		/// </summary>
		private void OnFormatChangeSize(IEventData eventData) {
			var data = eventData as CardFormatChangeDimensionsEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.RefreshGrid();
				}
				FlagRefresh();
			}
		}
		/// <summary>
		/// This and the following format listeners only pass on changes to this set's blueprint;
		/// FlagRefresh decides whether to rebuild now or later.
		/// </summary>
		private void OnFormatRemoveLayerEvent(IEventData eventData) {
			var data = eventData as FormatLayerRemoveEvent;
			if (data.CardFormat.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnFormatLayerChangeIndexEvent(IEventData eventData) {
			var data = eventData as FormatLayerChangeIndexEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnLayerChangePaddingEvent(IEventData eventData) {
			var data = eventData as FormatLayerChangePaddingEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnPanelChangeMaterialEvent(IEventData eventData) {
			var data = eventData as FormatPanelSetPanelMaterialEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		/// <summary>
		/// The header cell is renamed directly in the data table, and FlagRefresh covers the
		/// thumbnail previews and the sort options.
		/// </summary>
		private void OnFormatPanelChangeNameEvent(IEventData eventData) {
			var data = eventData as FormatPanelChangeNameEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				if (DataControllerIsOperative()) {
					dataModeController.UpdatePanelName(data.Panel, data.PanelName);
				}
				FlagRefresh();
			}
		}
		/// <summary>
		/// Only the data table shows panel order, as its column headers, so this change is ignored
		/// in thumbnail mode.
		/// </summary>
		private void OnFormatPanelChangeSortOrderEvent(IEventData eventData) {
			var data = eventData as CardFormatChangePanelSortOrderEvent;
			if (data.Format.Id == CardSet.BlueprintId && DataControllerIsOperative()) {
				dataModeController.ChangeHeaderOrder(data.ResortOrigin);
			}
		}
		/// <summary>
		/// Editability shows in the table's header and cells, so both are redrawn, but only while
		/// the data table is operative.
		/// </summary>
		private void OnFormatPanelChangeIsLockedEvent(IEventData eventData) {
			var data = eventData as FormatPanelChangeIsEditableEvent;
			if (data.Format.Id == CardSet.BlueprintId && DataControllerIsOperative()) {
				dataModeController.RefreshHeader();
				dataModeController.RefreshAllRows();
			}
		}
		private void OnFormatPanelChangePaddingEvent(IEventData eventData) {
			var data = eventData as FormatPanelChangePaddingEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnFormatPanelChangeRotationEvent(IEventData eventData) {
			var data = eventData as FormatPanelChangeRotationEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnPanelChangeEnabledEvent(IEventData eventData) {
			var data = eventData as FormatPanelChangeEnableEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnPanelResizeEvent(IEventData eventData) {
			var data = eventData as ResizePanelEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnCardFormatPanelChangeContentEvent(IEventData eventData) {
			var data = eventData as FormatPanelChangeContentEvent;
			if (data.CardFormat.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnCardFormatPanelUpdateContent(IEventData eventData) {
			var data = eventData as FormatPanelUpdateContentEvent;
			if(data.CardFormat.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnCardFormatChangeSplitSpacingEvent(IEventData eventData) {
			var data = eventData as FormatChangeSplitSpacingEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnCardFormatNewPanelEvent(IEventData eventData) {
			var data = eventData as NewFormatPanelEvent;
			if (data.Format.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnCardFormatPanelSplitEvent(IEventData eventData) {
			var data = eventData as PanelSplitEvent;
			if (data.CardFormat.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnCardFormatMergetPanelsEvent(IEventData eventData) {
			var data = eventData as PanelMergeEvent;
			if (data.CardFormat.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		private void OnCardFormatDummyEvent(IEventData eventData) {
			var data = eventData as FormatDummyUpdateEvent;
			if (data.CardFormat.Id == CardSet.BlueprintId) {
				FlagRefresh();
			}
		}
		
		
		/// <summary>
		/// Removal is matched by the card's CardSetId; the thumbnail total is recomputed after the
		/// slot is removed.
		/// </summary>
		private void OnRemoveCard(IEventData eventData) {
			var data = eventData as CardCollectionRemoveCardEvent;
			if (data.Card.CardSetId == CardSet.Id) {
				if (ThumbnailControllerIsOperative()) {
					thumbnailModeController.RemoveCard(data.Card);
					thumbnailModeController.UpdateCardNumber(GetCardNumber());
				}
				if (DataControllerIsOperative()) {
					dataModeController.RemoveCard(data.Card);
				}
			}
		}
		/// <summary>
		/// Uses the event's index directly as this object's sibling index under its parent.
		/// </summary>
		private void OnCardSetMove(IEventData eventData) {
			var data = eventData as CardCollectionMoveCardSetEvent;
			if (CardSet.Id == data.CardSet.Id) {
				transform.SetSiblingIndex(data.Index);
			}
		}
		/// <summary>
		/// Code replacements and inline graphics can appear in any card's text, so these changes
		/// are not filtered by set or blueprint.
		/// </summary>
		private void OnReplacementCodeChange(IEventData eventData) {
			FlagRefresh();
		}
		private void OnInlineGraphicChange(IEventData eventData) {
			FlagRefresh();
		}

		/// <summary>
		/// Returning to the collection screen rebuilds only views that were flagged dirty while
		/// another screen was shown.
		/// </summary>
		private void OnScreenChange(IEventData eventData) {
			var data = eventData as ScreenChangedEvent;
			if (data.NewScreen == ScreenType.Collection) {
				RefreshModePanels();
			}
		}

		/// <summary>
		/// Passes the same event data on unchanged to this group's own listeners.
		/// </summary>
		private void OnSlotPreviewClicked(IEventData eventData) {
			Events.TriggerEvent(eventData);
		}
		#endregion

		/// <summary>
		/// A view is operative only when the group is unfolded and that view is the current mode;
		/// the other view may still hold content during an animation.
		/// </summary>
		private bool ThumbnailControllerIsOperative() {
			return !foldout.IsFolded && currentMode == CollectionDisplayMode.Thumbnail;
		}
		private bool DataControllerIsOperative() {
			return !foldout.IsFolded && currentMode == CollectionDisplayMode.Data;
		}
		/// <summary>
		/// Rebuilds now only if the object is active, the collection screen is current and the
		/// group is unfolded. Otherwise both views are marked dirty for OnEnable, OnScreenChange or
		/// a later call to catch up.
		/// </summary>
		private void FlagRefresh() {
			if (gameObject.activeInHierarchy && screenManager.GetCurrentScreenType() == ScreenType.Collection && !foldout.IsFolded) {
				RefreshModePanels(true);
			}
			else {
				isThumbnailDirty = true;
				isDataDirty = true;
			}
		}
		/// <summary>
		/// With markAsDirty set, a view that cannot be rebuilt now is flagged to be rebuilt later.
		/// The shown view is then rebuilt at once. Without markAsDirty, a clean view is not
		/// rebuilt, and an active view that is already dirty is rebuilt and its flag is cleared.
		/// </summary>
		private void RefreshModePanels(bool markAsDirty = false) {
			// Does nothing before Setup and after Dispose, when CardSet is null.
			if (CardSet != null) {
				// Format changes can add, remove or rename text panels, so the sort button's state
				// is recomputed on every refresh.
				sortButton.interactable = FindSortablePanels().Count > 0;
				if (!foldout.IsFolded) {
					// Example with markAsDirty true, unfolded, in Data mode: this test fails
					// because of the mode, so isThumbnailDirty becomes true; the data branch then
					// rebuilds the table and clears isDataDirty.
					if ((isThumbnailDirty || markAsDirty) && currentMode == CollectionDisplayMode.Thumbnail) {
						thumbnailModeController.RefreshBlueprintPreview();
						thumbnailModeController.RefreshAllSlots();
						// The blueprint must exist among the project formats here, since its name
						// is read without a check.
						var format = Core.Get<ProjectManager>().Formats.Find(x => x.Id == CardSet.BlueprintId);
						thumbnailModeController.UpdateBlueprintNameText(format.Name);
						thumbnailModeController.UpdateCardNumber(GetCardNumber());
						isThumbnailDirty = false;
					}
					else if (markAsDirty) {
						isThumbnailDirty = true;
					}

					if ((isDataDirty || markAsDirty) && currentMode == CollectionDisplayMode.Data) {
						dataModeController.RefreshHeader();
						dataModeController.RefreshAllRows();

						isDataDirty = false;
					}
					else if (markAsDirty) {
						isDataDirty = true;
					}
				}
				else if (markAsDirty) {
					isThumbnailDirty = true;
					isDataDirty = true;
				}
			}
		}
		private void RefreshCardSetInfo() {
			cardSetName.SetText(CardSet.Name);
		}

		#region BUTTONS
		/// <summary>
		/// The indices follow the order of the items in the more-options dropdown; any index
		/// outside 0 to 4 is ignored. Print and CSV export and import are called directly, not
		/// queued on the history manager.
		/// </summary>
		private void SelectMoreOption(int index) {
			switch (index) {
				case 0:
					RequestDuplicate();
					break;
				case 1:
					RequestPrintSet();
					break;
				case 2:
					CSVManager.ExportCSV(CardSet);
					break;
				case 3:
					CSVManager.ImportCSV(CardSet);
					break;
				case 4:
					RequestRemove();
					break;
			}
		}
		/// <summary>
		/// The options are rebuilt on each opening so they match the blueprint's current sortable
		/// panels. Each option sorts a copy of the card list by the text in its own panel and
		/// queues one MoveCard command per card to its sorted index, grouped so one undo restores
		/// the order.
		/// </summary>
		private void RequestShowSortDropdown() {
			this.sortDropdown.ClearData();
			foreach (var panel in FindSortablePanels()) {
				sortDropdown.AddData(new OptionData(panel.PanelName, null, () => {
					// Sorting a copy leaves the set's list unchanged until the queued commands
					// run.
					List<CardInfo> sortedCards = new List<CardInfo>(CardSet.CardList);
					// Example: texts "B", "A", "C" sort to A, B, C and give moves to indices 0, 1
					// and 2. List.Sort is not stable, so cards with equal text may swap places.
					// Every card needs a panel with this FormatPanelId whose content is
					// TextPanelContent, because of the cast.
					sortedCards.Sort((a, b) => {
						var panelA = a.FindPanel(x => x.FormatPanelId == panel.Id);
						var panelB = b.FindPanel(x => x.FormatPanelId == panel.Id);
						var textA = ((TextPanelContent)panelA.PanelContent).Text.Value;
						var textB = ((TextPanelContent)panelB.PanelContent).Text.Value;
						// String.CompareTo compares using the current culture, so the resulting
						// order follows culture rules rather than ordinal code points.
						return textA.CompareTo(textB);
					});
					List<ICommand> commandList = new List<ICommand>();
					for (int i = 0; i < sortedCards.Count; i++) {
							commandList.Add(CommandCatalog.MoveCard(CardSet.Id, sortedCards[i], i));
					}
					// Grouping the moves means one history entry covers the whole reorder.
					historyManager.EnqueueAction(CommandCatalog.GetGroupedCommand(commandList.ToArray()));
				}));
			}
			sortDropdown.Show();
		}
		private void RequestDuplicate() {
			historyManager.EnqueueAction(CommandCatalog.DuplicateCardSet(CardSet.Id));
		}
		private void RequestRemove() {
			historyManager.EnqueueAction(CommandCatalog.RemoveCardSet(CardSet.Id));
		}
		/// <summary>
		/// Only the drop index is used; the drop areas and the original index are ignored.
		/// </summary>
		private void OnDragEnd(Draggable draggable, DropArea originalArea, DropArea destinyArea, int originalIndex, int dropIndex) {
			RequestMove(dropIndex);
		}
		/// <summary>
		/// The set's current position in the collection is compared with the target so that no
		/// empty move is queued.
		/// </summary>
		private void RequestMove(int index) {
			var original = collectionManager.CardCollection.CardSetList.IndexOf(CardSet);
			if (original != index) {
				historyManager.EnqueueAction(CommandCatalog.MoveCardSet(CardSet, index));
			}
		}
		#endregion
		
		/// <summary>
		/// Totals the Amount of each entry instead of counting entries, and returns 0 when no set
		/// is bound. Example: three entries with amounts 2, 1 and 4 give 7.
		/// </summary>
		public int GetCardNumber() {
			var number = 0;
			if (CardSet != null) {
				foreach (var cardInfo in CardSet.CardList) {
					number += cardInfo.Amount;
				}
			}
			return number;
		}
		/// <summary>
		/// Collects the panels the sort dropdown can offer: leaf panels that are enabled, have a
		/// non-empty name and hold text content. They are listed layer by layer in the blueprint's
		/// panel order, and an empty list disables the sort button.
		/// </summary>
		private List<FormatPanel> FindSortablePanels() {
			var list = new List<FormatPanel>();
			var format = projectManager.Formats.Find(x => x.Id == CardSet.BlueprintId);
			foreach (var layer in format.GetLayerPanelsList()) {
				foreach (var panel in layer.Panels) {
					if (panel.IsLeaf && panel.IsEnabled && !string.IsNullOrEmpty(panel.PanelName) && panel.PanelContentFormat.PanelType == PanelType.Text) {
						list.Add(panel);
					}
				}
			}
			return list;
		}
		#region SYSTEM
		/// <summary>
		/// Every listener added here has a matching removal in UnsubscribeEvents, using the same
		/// handler and event type. Keep the two methods in step when adding events.
		/// </summary>
		private void SubscribeEvents() {
			//PROJECT
			projectManager.Events.AddListener(OnFormatRenameEvent, ProjectManagerRenameFormatEvent.EVENT_TYPE);

			//COLLECTION
			collectionManager.Events.AddListener(OnCardSetChangeNameEvent, CardCollectionRenameCardSetEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnCardAddedEvent, CardCollectionAddCardEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnRemoveCard, CardCollectionRemoveCardEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnMoveCardEvent, CardCollectionMoveCardEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnPanelChangeIsSetEvent, CardCollectionPanelSetEnabledEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnPanelChangeSetEvent, CardCollectionPanelSetEnabledEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnPanelChangePaddingEvent, CardCollectionChangePanelPaddingEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnPanelChangeRotationEvent, CardCollectionChangePanelRotationEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnCardPanelUpdateContent, CardPanelUpdateContentEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnCardPasteEvent, CardCollectionPasteCardEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnCardUpdateAmount, CardCollectionUpdateAmountEvent.EVENT_TYPE);
			collectionManager.Events.AddListener(OnCardSetMove, CardCollectionMoveCardSetEvent.EVENT_TYPE);
			//FORMAT
			formatManager.Events.AddListener(OnFormatUpdateMainField, FormatChangeMainFieldEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatChangeSize, CardFormatChangeDimensionsEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatRemoveLayerEvent, FormatLayerRemoveEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatLayerChangeIndexEvent, FormatLayerChangeIndexEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnPanelChangeEnabledEvent, FormatPanelChangeEnableEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnPanelResizeEvent, ResizePanelEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnLayerChangePaddingEvent, FormatLayerChangePaddingEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnPanelChangeMaterialEvent, FormatPanelSetPanelMaterialEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatPanelChangeNameEvent, FormatPanelChangeNameEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatPanelChangeSortOrderEvent, CardFormatChangePanelSortOrderEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatPanelChangeIsLockedEvent, FormatPanelChangeIsEditableEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatPanelChangePaddingEvent, FormatPanelChangePaddingEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnFormatPanelChangeRotationEvent, FormatPanelChangeRotationEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnCardFormatPanelChangeContentEvent, FormatPanelChangeContentEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnCardFormatPanelUpdateContent, FormatPanelUpdateContentEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnCardFormatChangeSplitSpacingEvent, FormatChangeSplitSpacingEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnCardFormatNewPanelEvent, NewFormatPanelEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnCardFormatPanelSplitEvent, PanelSplitEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnCardFormatMergetPanelsEvent, PanelMergeEvent.EVENT_TYPE);
			formatManager.Events.AddListener(OnCardFormatDummyEvent, FormatDummyUpdateEvent.EVENT_TYPE);
			//CODES AND GRAPHICS
			replacementManager.Events.AddListener(OnReplacementCodeChange, CodeReplacementAddEvent.EVENT_TYPE);
			replacementManager.Events.AddListener(OnReplacementCodeChange, CodeReplacementRemoveEvent.EVENT_TYPE);
			replacementManager.Events.AddListener(OnReplacementCodeChange, CodeReplacementRenameEvent.EVENT_TYPE);
			replacementManager.Events.AddListener(OnReplacementCodeChange, CodeReplacementUpdateEvent.EVENT_TYPE);

			graphicsManager.Events.AddListener(OnInlineGraphicChange, InlineGraphicsAddEvent.EVENT_TYPE);
			graphicsManager.Events.AddListener(OnInlineGraphicChange, InlineGraphicsEditEvent.EVENT_TYPE);
			graphicsManager.Events.AddListener(OnInlineGraphicChange, InlineGraphicsRemoveEvent.EVENT_TYPE);
			graphicsManager.Events.AddListener(OnInlineGraphicChange, InlineGraphicsRenameEvent.EVENT_TYPE);

			//SCREEN
			screenManager.Events.AddListener(OnScreenChange, ScreenChangedEvent.EVENT_TYPE);

			//UI
			cardSetName.OnSubmit += RequestChangeCardSetName;
			// Slot clicks from the thumbnail view are forwarded through this group's Events by
			// OnSlotPreviewClicked.
			thumbnailModeController.Events.AddListener(OnSlotPreviewClicked, CardSlotControllerPreviewClickEvent.EVENT_TYPE);
			dragHandler.OnEndDragEvent += OnDragEnd;
		}
		/// <summary>
		/// Called from Dispose, before CardSet is cleared. It mirrors SubscribeEvents entry for
		/// entry, so no manager keeps calling handlers on a recycled object.
		/// </summary>
		private void UnsubscribeEvents() {
			//PROJECT
			projectManager.Events.RemoveListener(OnFormatRenameEvent, ProjectManagerRenameFormatEvent.EVENT_TYPE);

			//COLLECTION
			collectionManager.Events.RemoveListener(OnCardSetChangeNameEvent, CardCollectionRenameCardSetEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnCardAddedEvent, CardCollectionAddCardEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnRemoveCard, CardCollectionRemoveCardEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnMoveCardEvent, CardCollectionMoveCardEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnPanelChangeIsSetEvent, CardCollectionPanelSetEnabledEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnPanelChangeSetEvent, CardCollectionPanelSetEnabledEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnPanelChangePaddingEvent, CardCollectionChangePanelPaddingEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnPanelChangeRotationEvent, CardCollectionChangePanelRotationEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnCardPanelUpdateContent, CardPanelUpdateContentEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnCardPasteEvent, CardCollectionPasteCardEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnCardUpdateAmount, CardCollectionUpdateAmountEvent.EVENT_TYPE);
			collectionManager.Events.RemoveListener(OnCardSetMove, CardCollectionMoveCardSetEvent.EVENT_TYPE);
			//FORMAT
			formatManager.Events.RemoveListener(OnFormatUpdateMainField, FormatChangeMainFieldEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnFormatChangeSize, CardFormatChangeDimensionsEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnFormatRemoveLayerEvent, FormatLayerRemoveEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnFormatLayerChangeIndexEvent, FormatLayerChangeIndexEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnPanelChangeEnabledEvent, FormatPanelChangeEnableEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnPanelResizeEvent, ResizePanelEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnLayerChangePaddingEvent, FormatLayerChangePaddingEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnPanelChangeMaterialEvent, FormatPanelSetPanelMaterialEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnFormatPanelChangeNameEvent, FormatPanelChangeNameEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnFormatPanelChangeSortOrderEvent, CardFormatChangePanelSortOrderEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnFormatPanelChangeIsLockedEvent, FormatPanelChangeIsEditableEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnFormatPanelChangePaddingEvent, FormatPanelChangePaddingEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnFormatPanelChangeRotationEvent, FormatPanelChangeRotationEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnCardFormatPanelChangeContentEvent, FormatPanelChangeContentEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnCardFormatPanelUpdateContent, FormatPanelUpdateContentEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnCardFormatChangeSplitSpacingEvent, FormatChangeSplitSpacingEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnCardFormatNewPanelEvent, NewFormatPanelEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnCardFormatPanelSplitEvent, PanelSplitEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnCardFormatMergetPanelsEvent, PanelMergeEvent.EVENT_TYPE);
			formatManager.Events.RemoveListener(OnCardFormatDummyEvent, FormatDummyUpdateEvent.EVENT_TYPE);
			//CODES AND GRAPHICS
			replacementManager.Events.RemoveListener(OnReplacementCodeChange, CodeReplacementAddEvent.EVENT_TYPE);
			replacementManager.Events.RemoveListener(OnReplacementCodeChange, CodeReplacementRemoveEvent.EVENT_TYPE);
			replacementManager.Events.RemoveListener(OnReplacementCodeChange, CodeReplacementRenameEvent.EVENT_TYPE);
			replacementManager.Events.RemoveListener(OnReplacementCodeChange, CodeReplacementUpdateEvent.EVENT_TYPE);

			graphicsManager.Events.RemoveListener(OnInlineGraphicChange, InlineGraphicsAddEvent.EVENT_TYPE);
			graphicsManager.Events.RemoveListener(OnInlineGraphicChange, InlineGraphicsEditEvent.EVENT_TYPE);
			graphicsManager.Events.RemoveListener(OnInlineGraphicChange, InlineGraphicsRemoveEvent.EVENT_TYPE);
			graphicsManager.Events.RemoveListener(OnInlineGraphicChange, InlineGraphicsRenameEvent.EVENT_TYPE);

			//SCREEN
			screenManager.Events.RemoveListener(OnScreenChange, ScreenChangedEvent.EVENT_TYPE);

			//UI
			cardSetName.OnSubmit -= RequestChangeCardSetName;
			thumbnailModeController.Events.RemoveListener(OnSlotPreviewClicked, CardSlotControllerPreviewClickEvent.EVENT_TYPE);
			dragHandler.OnEndDragEvent -= OnDragEnd;
		}
		#endregion
	}
}
