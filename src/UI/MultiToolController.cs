/*
 * Sends pointer events from format panels and split handles to a swappable MultiToolState, and
 * opens the panel tools that states request: a radial picker for the content type and a
 * copy/cut/paste dropdown. Awake gets the history manager and clipboard, pools one picker, and
 * listens to the card's creation events so each new panel controller and split handle gets its
 * listeners. Each event responder first updates the pointer properties (IsOverPanel, CurrentPanel,
 * PointerPosition and the split handle pair) and then passes the typed event to the current state,
 * which can read those properties. Edits go to HistoryManager as CommandCatalog commands, while
 * copy writes straight to the clipboard.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using CardCreator.Events;
using CardCreator.Models;
using CardCreator.Services;
using CardCreator.Utils;
using CardCreator.Logic;

namespace CardCreator.UI
{
    public class MultiToolController : MonoBehaviour
    {
        #region Properties

        /// <summary>
        /// Set to true by the enter responder and false by the exit responder, with CurrentPanel
        /// holding the panel in between.
        /// </summary>
        public bool IsOverPanel { get; private set; }
        public FormatPanelController CurrentPanel { get; private set; }
        /// <summary>
        /// Same pattern as the panel pair, driven by split handle enter and exit events.
        /// </summary>
        public bool IsOverSplitHandle { get; private set; }
        public SplitHandle CurrentSplitHandle { get; private set; }

        public FormatCardController FormatCard
        {
            get
            {
                return this.formatCard;
            }
        }

        /// <summary>
        /// Updated from over-panel events and from click events, where the press position is used.
        /// </summary>
        public Vector2 PointerPosition { get; private set; }
        public Vector2 NearestPointInRectLine { get; private set; }

        #endregion

        #region Members

        [Header("Prefabs")]
        [SerializeField]
        private RadialContentPicker pickerPrefab;
        [SerializeField]
        private FormatCardController formatCard;

        [Header("References")]
        [SerializeField]
        private MaterialDropdown dropdown;

        private HistoryManager historyManager;
        private Clipboard clipboard;
        private RadialContentPicker currentPicker;
        /// <summary>
        /// Panel the dropdown was opened for. It is read when an option is picked and cleared
        /// afterwards, so a later selection with no open dropdown does nothing.
        /// </summary>
        private FormatPanelController panelToManipulate;

        /// <summary>
        /// Receives every forwarded event. Only SetState replaces it after Awake.
        /// </summary>
        private MultiToolState currentState;

        #endregion

        #region Public methods

        /// <summary>
        /// Awake assigns IdleState directly rather than through SetState, so that first state gets
        /// no OnEnter call.
        /// </summary>
        private void Awake()
        {
            this.historyManager = Atto.Core.Get<HistoryManager>();
            this.clipboard = Atto.Core.Get<Clipboard>();

            // One pooled instance is created because only one picker is spawned at a time, in
            // ShowRadialPicker.
            this.pickerPrefab.CreatePool(1);

            // These listeners are what attach the per-panel and per-handle subscriptions. Panels
            // or handles created before this runs are not covered by them.
            this.formatCard.OnCreateFormatPanelController.AddListener(this.SubscribePanelEvents);
            this.formatCard.OnCreateSplitHandle.AddListener(this.SubscribeSplitHandleEvents);

            this.dropdown.onItemSelected.AddListener(this.OnDropdownOptionSelected);

            this.currentState = new IdleState(this);
        }
        
        /// <summary>
        /// Hides the picker only while its object is active, so calling Tidy when no picker has
        /// been shown or after it is gone does nothing.
        /// </summary>
        public void Tidy()
        {
            if (this.currentPicker != null && this.currentPicker.gameObject.activeSelf)
            {
                 this.currentPicker.Hide();
            }
        }

        /// <summary>
        /// Exit runs on the old state before Enter on the new one, so the old state can undo its
        /// setup before the new one applies its own.
        /// </summary>
        public void SetState(MultiToolState newState)
        {
            if (this.currentState != null)
            {
                this.currentState.OnExit();
            }

            this.currentState = newState;
            this.currentState.OnEnter();
        }

        public void ShowRadialPicker(FormatPanelController panelController, Vector2 position)
        {
            // Takes the picker from the pool created in Awake. RadialContentPicker recycles itself
            // once its hide tween finishes.
            this.currentPicker = this.pickerPrefab.Spawn();

            this.currentPicker.Show(position, panelController.CurrentPanelType)
                .Done(
                panelType =>
                {
                    // The change is queued as a command through the history manager instead of
                    // being applied directly. The promise resolves only when a type button is
                    // picked, so dismissing the picker queues nothing.
                    this.historyManager.EnqueueAction(CommandCatalog.SetPanelContentType(panelController.Panel.Id, panelType));

                    // SelectPanel is called again only when the edited panel is the selected one,
                    // so selection does not move to a panel that was not selected.
                    if (this.formatCard.SelectedPanel == panelController)
                    {
                        this.formatCard.SelectPanel(panelController.Panel);
                    }
                });
        }

        public void ShowDropdown(FormatPanelController panelController, Vector2 position)
        {
            // Item 2 is the paste entry, matching case 2 in OnDropdownOptionSelected. Its colours
            // and interactivity follow whether the clipboard holds an IPanelContentFormat.
            this.dropdown.transform.position = position;
            this.dropdown.Show();

            // Disable paste when the clipboard holds no panel content
            if (this.clipboard.Contains<IPanelContentFormat>())
            {
                this.dropdown.listItems[2].text.color = MaterialUI.MaterialColor.textDark;
                this.dropdown.listItems[2].image.color = MaterialUI.MaterialColor.iconDark;
                this.dropdown.listItems[2].canvasGroup.interactable = true;
            }
            else
            {
                this.dropdown.listItems[2].text.color = MaterialUI.MaterialColor.textHintDark;
                this.dropdown.listItems[2].image.color = MaterialUI.MaterialColor.textHintDark;
                this.dropdown.listItems[2].canvasGroup.interactable = false;
            }

            // Stored last so the option callback knows which panel to act on.
            this.panelToManipulate = panelController;
        }

        #endregion

        #region Event responders

        private void OnPointerEnterPanel(IEventData eventData)
        {
            PointerEnterFormatPanelEvent enterEvent = eventData as PointerEnterFormatPanelEvent;

            this.IsOverPanel = true;
            // The cast result is used without a check, so this responder must only be registered
            // for PointerEnterFormatPanelEvent, as SubscribePanelEvents does.
            this.CurrentPanel = enterEvent.PanelController;

            this.currentState.OnPointerEnterPanel(enterEvent);
        }

        private void OnPointerOverPanel(IEventData eventData)
        {
            PointerOverFormatPanelEvent pointerOverEvent = eventData as PointerOverFormatPanelEvent;

            this.PointerPosition = pointerOverEvent.PointerPosition;

            this.currentState.OnPointerOverPanel(pointerOverEvent);
        }

        private void OnPointerClickOnPanel(IEventData eventData)
        {
            ClickOnFormatPanelEvent clickOnEvent = eventData as ClickOnFormatPanelEvent;

            // The press position is used rather than a current position, so states get the point
            // where the press started.
            this.PointerPosition = clickOnEvent.PointerEventData.pressPosition;

            this.currentState.OnPointerClickPanel(eventData as ClickOnFormatPanelEvent);
        }

        private void OnPointerExitPanel(IEventData eventData)
        {
            // The state is notified before CurrentPanel is cleared, so its exit handler can still
            // read the panel being left.
            this.IsOverPanel = false;

            this.currentState.OnPointerExitPanel(eventData as PointerOutOfFormatPanelEvent);

            this.CurrentPanel = null;
        }

        private void OnPanelSelectionStateChanged(IEventData eventData)
        {
        }

        private void OnPanelBecomeLeaf(IEventData eventData)
        {
            FormatPanelControllerBecomeLeafEvent becomeBranchEvent = eventData as FormatPanelControllerBecomeLeafEvent;

            // The leaf listener was never removed, so this resubscribes everything except it; the
            // leaf listener itself is replaced rather than added once more.
            this.SubscribePanelEvents(becomeBranchEvent.PanelController);
        }

        private void OnPointerEnterSplitHandle(IEventData eventData)
        {
            PointerEnterSplitHandleEvent enterEvent = eventData as PointerEnterSplitHandleEvent;

            this.IsOverSplitHandle = true;
            this.CurrentSplitHandle = enterEvent.SplitHandle;

            this.currentState.OnPointerEnterSplitHandle(enterEvent);
        }

        private void OnPointerClickSplitHandle(IEventData eventData)
        {
            this.currentState.OnPointerClickSplitHandle(eventData as PointerClickOnSplitHandleEvent);
        }

        private void OnSplitHandleInitializePotentialDrag(IEventData eventData)
        {
            this.currentState.OnSplitHandleInitializePotentialDrag(eventData as SplitHandleInitializePotentialDragEvent);
        }

        private void OnSplitHandleBeginDrag(IEventData eventData)
        {
            this.currentState.OnSplitHandleBeginDrag(eventData as SplitHandleBeginDragEvent);
        }

        private void OnSplitHandleDrag(IEventData eventData)
        {
            this.currentState.OnSplitHandleDrag(eventData as SplitHandleDragEvent);
        }

        private void OnSplitHandleEndDrag(IEventData eventData)
        {
            this.currentState.OnSplitHandleEndDrag(eventData as SplitHandleEndDragEvent);
        }

        /// <summary>
        /// Same ordering as OnPointerExitPanel: the state sees CurrentSplitHandle before it is set
        /// to null.
        /// </summary>
        private void OnPointerExitSplitHandle(IEventData eventData)
        {
            this.IsOverSplitHandle = false;

            this.currentState.OnPointerExitSplitHandle(eventData as PointerExitSplitHandleEvent);

            this.CurrentSplitHandle = null;
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Option indices follow the dropdown's item order: 0 copy, 1 cut, 2 paste. Any other index
        /// does nothing but still clears the stored panel.
        /// </summary>
        private void OnDropdownOptionSelected(int option)
        {
            if (this.panelToManipulate != null)
            {
                switch (option)
                {
                    case 0:
                        this.RequestCopyPanel(this.panelToManipulate);
                        break;
                    case 1:
                        this.RequestCutPanel(this.panelToManipulate);
                        break;
                    case 2:
                        this.RequestPastePanel(this.panelToManipulate);
                        break;
                }

                this.panelToManipulate = null;
            }
        }

        #endregion

        #region Request methods

        /// <summary>
        /// Copies both the content format and the material. RequestPastePanel needs both types on
        /// the clipboard, so copying only one would leave paste refused.
        /// </summary>
        private void RequestCopyPanel(FormatPanelController panelController)
        {
            this.clipboard.CopyCloneable<IPanelContentFormat>(panelController.Panel.PanelContentFormat);
            this.clipboard.CopyCloneable<PanelMaterialDefinition>(panelController.Panel.PanelMaterial);
        }

        /// <summary>
        /// Cut is a history command, unlike copy, which only touches the clipboard.
        /// </summary>
        private void RequestCutPanel(FormatPanelController panelController)
        {
            this.historyManager.EnqueueAction(CommandCatalog.CutPanelContentFormat(panelController.Panel.Id));
        }

        private void RequestPastePanel(FormatPanelController panelController)
        {
            // Both checks are needed. ShowDropdown only looks at the content format when enabling
            // the item, so a clipboard holding the format but no material still shows paste
            // enabled, and this check makes that case a no-op.
            if (this.clipboard.Contains<IPanelContentFormat>() && this.clipboard.Contains<PanelMaterialDefinition>())
            {
                this.historyManager.EnqueueAction(CommandCatalog.PastePanelContentFormat(panelController.Panel.Id));
            }
        }

        #endregion

        #region Panel UI methods
        
        /// <summary>
        /// Wires the panel's pointer and selection events to the responders. It also adds a one-off
        /// branch callback that removes them all when the panel becomes a branch. The leaf listener
        /// is kept, so the panel is wired again if it later becomes a leaf.
        /// </summary>
        private void SubscribePanelEvents(FormatPanelController panel)
        {
            EventListener onPanelControllerBecomeBranchCallback = null;
            onPanelControllerBecomeBranchCallback = (eventData) =>
            {
                panel.Events.RemoveListener(this.OnPointerEnterPanel, PointerEnterFormatPanelEvent.EVENT_TYPE);
                panel.Events.RemoveListener(this.OnPointerOverPanel, PointerOverFormatPanelEvent.EVENT_TYPE);
                panel.Events.RemoveListener(this.OnPointerClickOnPanel, ClickOnFormatPanelEvent.EVENT_TYPE);
                panel.Events.RemoveListener(this.OnPointerExitPanel, PointerOutOfFormatPanelEvent.EVENT_TYPE);
                panel.Events.RemoveListener(this.OnPanelSelectionStateChanged, FormatPanelChangeSelectionStateEvent.EVENT_TYPE);
                panel.Events.RemoveListener(onPanelControllerBecomeBranchCallback, FormatPanelControllerBecomeBranchEvent.EVENT_TYPE);
            };

            panel.Events.AddListener(this.OnPointerEnterPanel, PointerEnterFormatPanelEvent.EVENT_TYPE);
            panel.Events.AddListener(this.OnPointerOverPanel, PointerOverFormatPanelEvent.EVENT_TYPE);
            panel.Events.AddListener(this.OnPointerClickOnPanel, ClickOnFormatPanelEvent.EVENT_TYPE);
            panel.Events.AddListener(this.OnPointerExitPanel, PointerOutOfFormatPanelEvent.EVENT_TYPE);
            panel.Events.AddListener(this.OnPanelSelectionStateChanged, FormatPanelChangeSelectionStateEvent.EVENT_TYPE);
            panel.Events.AddListener(onPanelControllerBecomeBranchCallback, FormatPanelControllerBecomeBranchEvent.EVENT_TYPE);
            // Removing before adding keeps a single leaf listener when this runs again from
            // OnPanelBecomeLeaf, assuming RemoveListener ignores a listener that is not
            // registered.
            panel.Events.RemoveListener(this.OnPanelBecomeLeaf, FormatPanelControllerBecomeLeafEvent.EVENT_TYPE);
            panel.Events.AddListener(this.OnPanelBecomeLeaf, FormatPanelControllerBecomeLeafEvent.EVENT_TYPE);
        }
        #endregion

        #region Split handle methods

        /// <summary>
        /// Handles get no unsubscribe path here, unlike panels. These listeners stay for the
        /// handle's lifetime.
        /// </summary>
        private void SubscribeSplitHandleEvents(SplitHandle handle)
        {
            handle.Events.AddListener(this.OnPointerEnterSplitHandle, PointerEnterSplitHandleEvent.EVENT_TYPE);
            handle.Events.AddListener(this.OnPointerClickSplitHandle, PointerClickOnSplitHandleEvent.EVENT_TYPE);

            handle.Events.AddListener(this.OnSplitHandleInitializePotentialDrag, SplitHandleInitializePotentialDragEvent.EVENT_TYPE);
            handle.Events.AddListener(this.OnSplitHandleBeginDrag, SplitHandleBeginDragEvent.EVENT_TYPE);
            handle.Events.AddListener(this.OnSplitHandleDrag, SplitHandleDragEvent.EVENT_TYPE);
            handle.Events.AddListener(this.OnSplitHandleEndDrag, SplitHandleEndDragEvent.EVENT_TYPE);
            handle.Events.AddListener(this.OnPointerExitSplitHandle, PointerExitSplitHandleEvent.EVENT_TYPE);
        }

        #endregion
    }
}
