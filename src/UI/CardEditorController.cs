/*
 * Runs a modal card editor overlay. Show binds it to a collection slot and animates the card out
 * of the slot's thumbnail while the side panels slide in, and Hide plays that animation in reverse
 * back into the thumbnail. SetSlot points the global settings, card and inspector controllers at
 * the slot's card and rewires listeners on every panel of the front and back layers. Panel hover,
 * click and selection events come back here to draw highlights, open a copy/paste menu or be
 * re-broadcast. The arrow keys step through cards across all card sets; their listeners are
 * removed while any tween runs and re-added when it completes.
 */
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Services;
using CardCreator.Utils;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class CardEditorController : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Black at 138/255 alpha (about 54%), used for the dashed outline on both hovered and
        /// selected panels.
        /// </summary>
        private static readonly Color dashedOutlineColor = new Color32(0, 0, 0, 138);
        /// <summary>
        /// White at 170/255 alpha (about 67%) marks hover, so it stays distinct from the opaque
        /// white used for a selected panel.
        /// </summary>
        private static readonly Color highlightHoverColor = new Color32(255, 255, 255, 170);

        #endregion

        #region Inspector fields

        /// <summary>
        /// backgroundShadow is faded in and out with the panels, and SetupCancelZone makes a click
        /// on it act as the app bar's Back button.
        /// </summary>
        [Header("References")]
        [SerializeField] private CanvasGroup backgroundShadow = default;
        [SerializeField] private CardEditorGlobalSettingsController globalSettingsController = default;
        [SerializeField] private CollectionListController collectionListController = default;
        [SerializeField] private CollectionCardController cardController = default;
        [SerializeField] private CardContentInspectorController inspectorController = default;

        /// <summary>
        /// container is inactive from Awake until Show, and it is deactivated again only when the
        /// out tween completes.
        /// </summary>
        [Space]
        [SerializeField] private RectTransform container = default;
        /// <summary>
        /// The layout group is disabled during the in and out tweens so it cannot reposition panels
        /// that are being moved by hand; the tween completion handlers turn it back on.
        /// </summary>
        [SerializeField] private HorizontalOrVerticalLayoutGroup layoutGroup = default;
        [SerializeField] private RectTransform leftPanelTransform = default;
        [SerializeField] private RectTransform cardTransform = default;
        [SerializeField] private RectTransform rightPanelTranform = default;

        /// <summary>
        /// Context menu shown on right-click: item 0 copies the panel and item 1 pastes onto it
        /// (see OnDropdownOptionSelected).
        /// </summary>
        [Space]
        [SerializeField] private MaterialUI.MaterialDropdown dropdown = default;

        #endregion

        #region Exposed objects

        /// <summary>
        /// The editor's own event system; OnPanelSelectionStateChangeEvent re-raises every panel
        /// selection change on it.
        /// </summary>
        public EventSystem Events => events;

        #endregion

        #region Exposed components

        public CardEditorGlobalSettingsController GlobalSettingsController => globalSettingsController;
        public CollectionCardController CardController => cardController;
        public CardContentInspectorController InspectorController => inspectorController;

        #endregion

        #region General fields

        /// <summary>
        /// Services fetched from Core in Awake; the EventSystem is created there directly.
        /// </summary>
        private HistoryManager historyManager = default;
        private InputManager inputManager = default;
        private Clipboard clipboard = default;
        private EventSystem events = default;

        /// <summary>
        /// The slot being edited; it is null while the editor is hidden, and Hide uses that as its
        /// guard.
        /// </summary>
        private CardCollectionSlotController currentSlot = default;
        /// <summary>
        /// The panel currently drawn as selected; the hover handlers skip it so a hover cannot
        /// overwrite its selection look.
        /// </summary>
        private CollectionPanelController selectedPanel = default;
        /// <summary>
        /// Set by ShowDropdown and read and cleared by OnDropdownOptionSelected, so each menu
        /// choice applies to the panel that was right-clicked.
        /// </summary>
        private CollectionPanelController panelToManipulate = default;

        /// <summary>
        /// Limits the forced canvas update in Show to the first call for this component.
        /// </summary>
        private bool canvasAlreadyForced = false;

        #endregion

        #region Unity lifecycle

        /// <summary>
        /// The container starts hidden here, and the dropdown listener is attached once for the
        /// component's lifetime.
        /// </summary>
        private void Awake()
        {
            historyManager = Core.Get<HistoryManager>();
            inputManager = Core.Get<InputManager>();
            clipboard = Core.Get<Clipboard>();
            events = new EventSystem(false);

            container.gameObject.SetActive(false);
            dropdown.onItemSelected.AddListener(OnDropdownOptionSelected);
        }

        /// <summary>
        /// The inspector context is set once here, whereas Show sets the global settings context on
        /// every call.
        /// </summary>
        private void Start()
        {
            DOTween.Init();
            inspectorController.SetContext(this);

            SetupCancelZone();
        }

        #endregion 

        #region Public methods

        /// <summary>
        /// selectedPanel is cleared before SetSlot, so SetSlot does not try to reselect a panel
        /// from whichever card was edited last.
        /// </summary>
        public void Show(CardCollectionSlotController slot)
        {
            selectedPanel = null;
            container.gameObject.SetActive(true);  
            globalSettingsController.SetContext(this);

            if (!canvasAlreadyForced)
            {
                Canvas.ForceUpdateCanvases();
                canvasAlreadyForced = true;
            }

            // The card is initialized before TweenPanelsIn measures cardTransform and starts
            // animating it.
            SetSlot(slot);
            TweenPanelsIn(slot);
        }

        public void Hide()
        {
            // Runs before the out tween; a second call before the tween ends does nothing,
            // because currentSlot is already null by then.
            if (currentSlot == null)
            {
                return;
            }

            // Key and panel listeners are removed before the out tween, so no input reaches the
            // editor while it closes.
            UnsubscribeToInputEvents();
            UnsubscribeCardControllerEvents();
            TweenPanelsOut(currentSlot);
            // TweenPanelsOut already received the slot as an argument, so its completion can still
            // re-show that slot's thumbnail after this field is cleared.
            currentSlot = null;
        }

        #endregion

        #region Panel events

        /// <summary>
        /// Every side flip clears the inspector before the global settings controller handles the
        /// event.
        /// </summary>
        private void OnCardChangeVisibleSideEvent(IEventData eventData)
        {
            inspectorController.Cleanup();
            globalSettingsController.OnCardChangeVisibleSideEvent(eventData);
        }

        /// <summary>
        /// Registered only for the pointer-enter event type in SubscribePanelEvents, so the cast
        /// matches that registration.
        /// </summary>
        private void OnPointerEnterPanelEvent(IEventData eventData)
        {
            CollectionPanelPointerEnterEvent pointerEnterEvent = eventData as CollectionPanelPointerEnterEvent;

            if (pointerEnterEvent.PanelController != selectedPanel)
            {
                pointerEnterEvent.PanelController.Highlight(true, highlightHoverColor);
                pointerEnterEvent.PanelController.Outline(true, dashedOutlineColor);
            }
        }

        /// <summary>
        /// A left click only asks the card controller to select the panel's model; in this class
        /// the selection look is drawn only in OnPanelSelectionStateChangeEvent. A right click
        /// opens the menu at the pointer, and other buttons are ignored.
        /// </summary>
        private void OnPanelClickEvent(IEventData eventData)
        {
            CollectionPanelClickEvent panelClickEvent = eventData as CollectionPanelClickEvent;

            if (panelClickEvent.EventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Left)
            {
                cardController.SelectPanel(panelClickEvent.PanelController.Panel);
            }
            else if (panelClickEvent.EventData.button == UnityEngine.EventSystems.PointerEventData.InputButton.Right)
            {
                ShowDropdown(panelClickEvent.PanelController, panelClickEvent.EventData.position);
            }
        }

        /// <summary>
        /// Mirrors the enter handler: it clears hover styling but leaves the selected panel's look
        /// untouched.
        /// </summary>
        private void OnPointerExitPanelEvent(IEventData eventData)
        {
            CollectionPanelPointerExitEvent pointerExitEvent = eventData as CollectionPanelPointerExitEvent;

            if (pointerExitEvent.PanelController != selectedPanel)
            {
                pointerExitEvent.PanelController.Highlight(false, Color.clear);
                pointerExitEvent.PanelController.Outline(false, dashedOutlineColor);
            }
        }

        /// <summary>
        /// Selecting a panel that is not already recorded gives it opaque white plus the outline
        /// and records it. Deselecting clears the styling only if the panel is the recorded one,
        /// and deselecting any other panel changes nothing here.
        /// </summary>
        private void OnPanelSelectionStateChangeEvent(IEventData eventData)
        {
            CollectionPanelChangeSelectionStateEvent stateChangeEvent = eventData as CollectionPanelChangeSelectionStateEvent;

            if (stateChangeEvent.SelectionState)
            {
                if (stateChangeEvent.PanelController != selectedPanel)
                {
                    stateChangeEvent.PanelController.Highlight(true, Color.white);
                    stateChangeEvent.PanelController.Outline(true, dashedOutlineColor);

                    selectedPanel = stateChangeEvent.PanelController;
                }
            }
            else if (stateChangeEvent.PanelController == selectedPanel)
            {
                selectedPanel.Highlight(false, Color.clear);
                stateChangeEvent.PanelController.Outline(false, dashedOutlineColor);
                selectedPanel = null;
            }

            // The event is re-raised on every call, even when the local selection state did not
            // change.
            events.TriggerEvent(eventData);
        }
        #endregion

        #region UI Events

        /// <summary>
        /// Choices arriving with no right-clicked panel are ignored; any index other than 0 or 1
        /// does nothing but still clears panelToManipulate.
        /// </summary>
        private void OnDropdownOptionSelected(int option)
        {
            if (panelToManipulate != null)
            {
                switch(option)
                {
                    case 0:
                        RequestCopyPanel(panelToManipulate);
                        break;

                    case 1:
                        RequestPastePanel(panelToManipulate);
                        break;
                }

                panelToManipulate = null;
            }
        }

        #endregion

        #region Navigation events

        private void OnPreviousCardRequested()
        {
            // Returns null when the current card is the first one across all sets (see
            // GetPreviousSlot).
            var slot = this.GetPreviousSlot(currentSlot);

            if (slot != null)
            {
                var lastSlot = currentSlot;

                // After the switch, the new slot's thumbnail is hidden and the old one is shown
                // again, so only the edited slot's thumbnail stays hidden, as in Show.
                SetSlot(slot);

                slot.Preview.gameObject.SetActive(false);
                lastSlot.Preview.gameObject.SetActive(true);

                // Tween left
                UnsubscribeToInputEvents();
                // The card jumps 50 world units left and eases back to where it was; the arrow
                // keys are re-enabled only when the tween finishes.
                DOTween.Sequence()
                    .Append(DisplacePanel(cardTransform, cardTransform.position + Vector3.left * 50, cardTransform.position, 0.3f, false))
                    .OnComplete(() => SubscribeToInputEvents());
            }
            else
            {
                // Cancel tween left
                UnsubscribeToInputEvents();

                // At the first card the card shakes instead. ignoreLayout is forced on so the
                // layout group leaves it alone during the shake, and the old value is restored
                // afterwards.
                var panelLayout = cardTransform.GetComponent<LayoutElement>();
                var lastIgnoreLayout = panelLayout.ignoreLayout;
                panelLayout.ignoreLayout = true;

                // Both position.x reads happen when the sequence is built, so with x = 500 the
                // card goes to 460 and back to 500 over 0.6 s.
                DOTween.Sequence()
                    .Append(cardTransform.DOMoveX((cardTransform.position.x - 40), 0.3f).SetEase(Ease.InQuad))
                    .Append(cardTransform.DOMoveX((cardTransform.position.x), 0.3f).SetEase(Ease.InQuint))
                    .OnComplete(() =>
                    {
                        panelLayout.ignoreLayout = lastIgnoreLayout;

                        SubscribeToInputEvents();
                    });
            }
        }

        /// <summary>
        /// Mirror of OnPreviousCardRequested: it moves to the following slot, slides the card in
        /// from 50 units to the right, or shakes 40 units right at the last card.
        /// </summary>
        private void OnNextCardRequested()
        {
            var slot = this.GetNextSlot(currentSlot);
            
            if (slot != null)
            {
                var lastSlot = currentSlot;

                SetSlot(slot);

                slot.Preview.gameObject.SetActive(false);
                lastSlot.Preview.gameObject.SetActive(true);

                // Tween right
                UnsubscribeToInputEvents();
                DOTween.Sequence()
                    .Append(DisplacePanel(cardTransform, cardTransform.position + Vector3.right * 50, cardTransform.position, 0.3f, false))
                    .OnComplete(() => SubscribeToInputEvents());
            }
            else
            {
                UnsubscribeToInputEvents();

                var panelLayout = cardTransform.GetComponent<LayoutElement>();
                var lastIgnoreLayout = panelLayout.ignoreLayout;
                panelLayout.ignoreLayout = true;

                DOTween.Sequence()
                    .Append(cardTransform.DOMoveX((cardTransform.position.x + 40), 0.3f).SetEase(Ease.InQuad))
                    .Append(cardTransform.DOMoveX((cardTransform.position.x), 0.3f).SetEase(Ease.InQuint))
                    .OnComplete(() => 
                    {
                        panelLayout.ignoreLayout = lastIgnoreLayout;
                        SubscribeToInputEvents();
                    });
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// The dimmed background works as a cancel area: a click raises the app bar's Back event
        /// instead of calling Hide directly. A Button is added if none exists.
        /// </summary>
        private void SetupCancelZone()
        {
            backgroundShadow.transform.GetOrAddComponent<Button>().onClick.AddListener(() =>
            {
                AppBarController.Events.TriggerEvent(new AppBarNavButtonClickedEvent(AppBarController.NavButtonType.Back));
            });
        }

        /// <summary>
        /// Listens for side flips and wires every panel of both the front and back layers, so
        /// panels on the hidden side are wired too.
        /// </summary>
        private void SubscribeCardControllerEvents()
        {
            cardController.Events.AddListener(OnCardChangeVisibleSideEvent, CollectionCardControllerChangeVisibleSideEvent.EVENT_TYPE);
            ChangeLayerListSubscription(cardController.FrontLayers, SubscribePanelEvents);
            ChangeLayerListSubscription(cardController.BackLayers, SubscribePanelEvents);
        }

        private void SubscribePanelEvents(CollectionPanelController panel)
        {
            panel.Events.AddListener(OnPointerEnterPanelEvent, CollectionPanelPointerEnterEvent.EVENT_TYPE);
            panel.Events.AddListener(OnPanelClickEvent, CollectionPanelClickEvent.EVENT_TYPE);
            panel.Events.AddListener(OnPointerExitPanelEvent, CollectionPanelPointerExitEvent.EVENT_TYPE);
            panel.Events.AddListener(OnPanelSelectionStateChangeEvent, CollectionPanelChangeSelectionStateEvent.EVENT_TYPE);
        }

        /// <summary>
        /// SetSlot calls this before initializing the next card, so it walks the layer lists of the
        /// card that was being edited.
        /// </summary>
        private void UnsubscribeCardControllerEvents()
        {
            cardController.Events.RemoveListener(OnCardChangeVisibleSideEvent, CollectionCardControllerChangeVisibleSideEvent.EVENT_TYPE);
            ChangeLayerListSubscription(cardController.FrontLayers, UnsubscribePanelEvents);
            ChangeLayerListSubscription(cardController.BackLayers, UnsubscribePanelEvents);
        }

        private void UnsubscribePanelEvents(CollectionPanelController panel)
        {
            panel.Events.RemoveListener(OnPointerEnterPanelEvent, CollectionPanelPointerEnterEvent.EVENT_TYPE);
            panel.Events.RemoveListener(OnPanelClickEvent, CollectionPanelClickEvent.EVENT_TYPE);
            panel.Events.RemoveListener(OnPointerExitPanelEvent, CollectionPanelPointerExitEvent.EVENT_TYPE);
            panel.Events.RemoveListener(OnPanelSelectionStateChangeEvent, CollectionPanelChangeSelectionStateEvent.EVENT_TYPE);
        }

        /// <summary>
        /// Plain arrow keys with no modifier keys; they are subscribed only when the in tween or a
        /// navigation tween completes.
        /// </summary>
        private void SubscribeToInputEvents()
        {
            inputManager.AddInputListener(OnPreviousCardRequested, KeyCode.LeftArrow, new ModifierKey[0]);
            inputManager.AddInputListener(OnNextCardRequested, KeyCode.RightArrow, new ModifierKey[0]);
        }

        private void UnsubscribeToInputEvents()
        {
            inputManager.RemoveInputListener(OnPreviousCardRequested);
            inputManager.RemoveInputListener(OnNextCardRequested);
        }
        #endregion

        #region Slot methods

        /// <summary>
        /// Applies the action to every panel in every layer of the list, layer by layer.
        /// </summary>
        private void ChangeLayerListSubscription(List<CollectionLayerController> layerList, System.Action<CollectionPanelController> action)
        {
            for (int i = 0; i < layerList.Count; ++i)
            {
                for (int j = 0; j < layerList[i].Panels.Count; ++j)
                {
                    action(layerList[i].Panels[j]);
                }
            }
        }

        private void SetSlot(CardCollectionSlotController slot)
        {
            // Holds the selected panel's model, not an id, and is captured before the controllers
            // are re-initialized for the new card.
            var previousSelectedSlotId = selectedPanel != null ? selectedPanel.Panel : null;

            UnsubscribeCardControllerEvents();
            currentSlot = slot;
            // The global settings controller always starts on the front side for a new card.
            globalSettingsController.Initialize(slot.Card, CardSide.Front);
            cardController.Initialize(slot.Card);
            inspectorController.Cleanup();
            SubscribeCardControllerEvents();

            if (previousSelectedSlotId != null)
            {
                // Reselects the panel with the same FormatPanelId on the new card. For example, if
                // the title panel of card A is selected and card B shares that format panel, B's
                // title panel becomes selected. If it does not share it, nothing is selected.
                var nextPanel = slot.Card.GetFormatPanel(previousSelectedSlotId.FormatPanelId);

                if (nextPanel != null)
                {
                    this.CardController.SelectPanel(nextPanel);
                }
            }
        }

        /// <summary>
        /// Walks the card sets in order and skips placeholders without a controller. When the
        /// current slot is not last in its set, the next slot in that set is returned. When it is
        /// last, exitNext makes the first slot of the next non-empty set the result. For sets
        /// [a,b], [], [c], b leads to c. The result is null when nothing follows or the slot is not
        /// found.
        /// </summary>
        CardCollectionSlotController GetNextSlot(CardCollectionSlotController currentSlot)
        {
            CardCollectionSlotController result = null;
            var exitNext = false;
            foreach (var slot in collectionListController.CardSetPlaceholders)
            {
                if (result != null) break;
                if (slot.Controller == null) continue;
                var cardSlots = slot.Controller.ThumbnailMode.CardSlots;
                if (exitNext && cardSlots.Count > 0)
                {
                    result = cardSlots[0];
                    break;
                }
                var currIndex = cardSlots.FindIndex(x => x == currentSlot);

                if (currIndex != -1)
                {
                    if (currIndex == cardSlots.Count - 1)
                    {
                        exitNext = true;
                        continue;
                    }

                    result = cardSlots[currIndex + 1];
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Same walk over the card sets in reverse: index 0 leads to the last slot of the previous
        /// non-empty set. For sets [a], [], [b,c], b leads to a.
        /// </summary>
        CardCollectionSlotController GetPreviousSlot(CardCollectionSlotController currentSlot)
        {
            CardCollectionSlotController result = null;
            var exitNext = false;
            foreach (var slot in collectionListController.CardSetPlaceholders.AsEnumerable().Reverse())
            {
                if (result != null) break;
                if (slot.Controller == null) continue;
                var cardSlots = slot.Controller.ThumbnailMode.CardSlots;
                if (exitNext && cardSlots.Count > 0)
                {
                    result = cardSlots[cardSlots.Count - 1];
                    break;
                }
                var currIndex = cardSlots.FindIndex(x => x == currentSlot);

                if (currIndex != -1)
                {
                    if (currIndex == 0)
                    {
                        exitNext = true;
                        continue;
                    }

                    result = cardSlots[currIndex - 1];
                    break;

                }
            }

            return result;
        }
        #endregion

        #region Dropdown methods

        /// <summary>
        /// The paste item (index 1) is made interactable only when the clipboard holds a CardPanel
        /// with the same PanelType as the clicked panel; otherwise it is greyed out and disabled.
        /// </summary>
        private void ShowDropdown(CollectionPanelController panelController, Vector2 position)
        {
            dropdown.transform.position = position;
            dropdown.Show();
            if (clipboard.Contains<CardPanel>() && clipboard.Paste<CardPanel>().PanelContent.PanelType == panelController.Panel.PanelContent.PanelType)
            {
                dropdown.listItems[1].text.color = MaterialUI.MaterialColor.textDark;
                dropdown.listItems[1].image.color = MaterialUI.MaterialColor.iconDark;
                dropdown.listItems[1].canvasGroup.interactable = true;
            }
            else
            {
                dropdown.listItems[1].text.color = MaterialUI.MaterialColor.textHintDark;
                dropdown.listItems[1].image.color = MaterialUI.MaterialColor.textHintDark;
                dropdown.listItems[1].canvasGroup.interactable = false;
            }

            panelToManipulate = panelController;
        }

        private void RequestCopyPanel(CollectionPanelController panelController)
        {
            // Stores the result of DuplicatePanel rather than the live panel model.
            clipboard.StoreCopy(CollectionManagerUtils.DuplicatePanel(panelController.Panel));
        }

        private void RequestPastePanel(CollectionPanelController panelController)
        {
            // The type check is repeated at paste time, because the clipboard may have changed
            // since the menu was styled.
            if (clipboard.Contains<CardPanel>() && clipboard.Paste<CardPanel>().PanelContent.PanelType == panelController.Panel.PanelContent.PanelType)
            {
                var copy = clipboard.Paste<CardPanel>();
                // Rotation, enabled state and content are always pasted, and padding only when the
                // copy has it set, so an unset padding leaves the target's own padding. All
                // changes target the panel by Id and go to the history manager as one grouped
                // command.
                var commands = new List<ICommand>();

                commands.Add(CommandCatalog.SetCollectionPanelRotation(panelController.Panel.Id, copy.Rotation));
                commands.Add(CommandCatalog.SetCollectionPanelEnabled(panelController.Panel.Id, copy.IsEnabled));
                commands.Add(CommandCatalog.UpdatePanelContent<IPanelContent>(panelController.Panel.Id, content =>
                {
                    content.Initialize(copy.PanelContent.Clone() as IPanelContent);
                }));

                if (copy.Padding.IsSet)
                {
                    commands.Add(CommandCatalog.SetCollectionPanelPadding(panelController.Panel.Id, copy.Padding.Value));
                }

                var command = CommandCatalog.GetGroupedCommand(commands.ToArray());

                historyManager.EnqueueAction(command);
            }
        }
        #endregion

        #region Animation methods

        private void TweenPanelsIn(CardCollectionSlotController slot)
        {
            // Forces a layout pass so the world rects measured below reflect the current frame.
            Canvas.ForceUpdateCanvases();

            var duration = 0.25f;
            var slotRect = slot.Preview.rectTransform.GetWorldRect();
            var cardRect = cardTransform.GetWorldRect();

            var cardInitialPosition = slotRect.center;
            // The card starts at the thumbnail's size: a 100x140 thumbnail and a 400x560 card give
            // a scale of (0.25, 0.25, 1).
            var cardInitialScale = new Vector3(slotRect.width / cardRect.width, slotRect.height / cardRect.height, 1f);
            // Each side panel starts pushed outward by its own width plus 20 units, so it begins
            // fully off its resting spot.
            var leftPanelPosition = leftPanelTransform.localPosition + Vector3.left * (leftPanelTransform.rect.width + 20f);
            var rightPanelPosition = rightPanelTranform.localPosition + Vector3.right * (rightPanelTranform.rect.width + 20f);

            backgroundShadow.alpha = 0;
            cardTransform.localScale = cardInitialScale;
            slot.Preview.gameObject.SetActive(false);
            layoutGroup.enabled = false;

            // Join runs every tween at the same time over 0.25 s. Each final position is read
            // before DisplacePanel moves the panel to its start, so the panels end where the
            // layout had placed them.
            DOTween.Sequence()
                .Append(backgroundShadow.DOFade(1, duration))
                .Join(DisplacePanel(cardTransform, cardInitialPosition, cardTransform.position, duration, false))
                .Join(cardTransform.DOScale(Vector3.one, duration).SetEase(Ease.OutQuad))
                .Join(DisplacePanel(leftPanelTransform, leftPanelPosition, leftPanelTransform.localPosition, duration))
                .Join(DisplacePanel(rightPanelTranform, rightPanelPosition, rightPanelTranform.localPosition, duration))
                .OnComplete(() =>
                {
                    layoutGroup.enabled = true;
                    SubscribeToInputEvents();
                });
        }

        /// <summary>
        /// Reverses TweenPanelsIn, sending the card back to the thumbnail's center and size while
        /// the shadow fades out and the side panels slide outward.
        /// </summary>
        private void TweenPanelsOut(CardCollectionSlotController slot)
        {
            var duration = 0.25f;
            var slotRect = slot.Preview.rectTransform.GetWorldRect();
            var cardRect = cardTransform.GetWorldRect();

            var cardInitialPosition = slotRect.center;
            var cardInitialScale = new Vector3(slotRect.width / cardRect.width, slotRect.height / cardRect.height, 1f);
            var leftPanelPosition = leftPanelTransform.localPosition + Vector3.left * (leftPanelTransform.rect.width + 20f);
            var rightPanelPosition = rightPanelTranform.localPosition + Vector3.right * (rightPanelTranform.rect.width + 20f);

            layoutGroup.enabled = false;

            DOTween.Sequence()
                .Append(backgroundShadow.DOFade(0, duration))
                .Join(DisplacePanel(cardTransform, cardTransform.position, cardInitialPosition, duration, false))
                .Join(cardTransform.DOScale(cardInitialScale, duration).SetEase(Ease.OutQuad))
                .Join(DisplacePanel(leftPanelTransform, leftPanelTransform.localPosition, leftPanelPosition, duration))
                .Join(DisplacePanel(rightPanelTranform, rightPanelTranform.localPosition, rightPanelPosition, duration))
                .OnComplete(() =>
                {
                    // Completion shows the thumbnail again, hides the editor and hands positioning
                    // back to the layout group.
                    slot.Preview.gameObject.SetActive(true);
                    container.gameObject.SetActive(false);
                    layoutGroup.enabled = true;
                    cardTransform.localPosition = cardTransform.localPosition;
                    // The scale is reset so the next TweenPanelsIn measures cardRect at full size
                    // when it computes its ratio.
                    cardTransform.localScale = Vector3.one;
                    leftPanelTransform.localPosition = leftPanelTransform.localPosition;
                    rightPanelTranform.localPosition = rightPanelTranform.localPosition;
                });
        }

        /// <summary>
        /// Moves the panel to initialPosition immediately, when the sequence is built rather than
        /// when it starts, then eases it to finalPosition. isLocal chooses local or world space;
        /// the card uses world space because its target comes from a world rect. While it moves, a
        /// LayoutElement is told to ignore layout, and its previous flag is restored on completion.
        /// </summary>
        Tween DisplacePanel(RectTransform panel, Vector3 initialPosition, Vector3 finalPosition, float time, bool isLocal = true)
        {
            Tween result = null;

            var panelLayout = panel.GetComponent<LayoutElement>();
            var lastIgnoreLayout = false;

            if (panelLayout != null)
            {
                lastIgnoreLayout = panelLayout.ignoreLayout;
                panelLayout.ignoreLayout = true;
            }

            if (isLocal)
            { 
                panel.localPosition = initialPosition;
                result = panel.DOLocalMove(finalPosition, time);
            }
            else
            {
                panel.position = initialPosition;
                result = panel.DOMove(finalPosition, time);
            }

            result.SetEase(Ease.OutQuad).OnComplete(() => 
            {
                if (panelLayout != null)
                {
                    panelLayout.ignoreLayout = lastIgnoreLayout;
                }
            });

            return result;
        }

        #endregion
    }
}
