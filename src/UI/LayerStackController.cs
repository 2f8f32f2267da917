/*
 * Keeps one list of layer toggle widgets per card side in step with the card format held by
 * FormatManager, and turns user actions into undoable commands queued on HistoryManager. Format
 * events for load, new layer, reorder, side change and selected-layer change rebuild or adjust the
 * toggle lists. The add, flip and options buttons either enqueue commands or start a card flip
 * animation. Toggles are listed by layer index but placed in their container in reverse order, so
 * index 0 sits at the bottom. Awake sets up the groups and lists that Start then uses to subscribe
 * to events and build the first toggles.
 */
using System.Collections.Generic;

using I2.Loc;

using MaterialUI;

using Atto;

using DG.Tweening;

using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Services;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class LayerStackController : MonoBehaviour
    {
        #region Private Variables
        /// <summary>
        /// Key under which the side's localization term is passed to ApplyLocalizationParams when
        /// the flip button label is built.
        /// </summary>
        private const string SIDE_PARAMETER_TAG = "SIDE";

        [Header("Prefabs")]
        [SerializeField] private FormatLayerToggle layerTogglePrefab;

        [Header("References")]
        [SerializeField] private FormatCardController cardController;
        [SerializeField] private TargetFlipper cardFlipper;
        [SerializeField] private MaterialButton addFrontLayerButton;
        [SerializeField] private MaterialButton addBackLayerButton;
        [SerializeField] private MaterialButton flipButton;
        [SerializeField] private RectTransform frontLayersContainer;
        [SerializeField] private RectTransform backLayersContainer;
        [SerializeField] private MaterialButton optionsButton;
        [SerializeField] private MaterialDropdown optionsDropdown;

        private FormatManager formatManager;
        private HistoryManager historyManager;
        private Clipboard clipboard;

        private ToggleGroup frontLayersGroup;
        private ToggleGroup backLayersGroup;

        /// <summary>
        /// Entry i is the toggle for layer i of that side, and its Index must equal i because
        /// removal uses it as a list position.
        /// </summary>
        private List<FormatLayerToggle> frontLayers;
        private List<FormatLayerToggle> backLayers;

        /// <summary>
        /// False until the first selection after a load; that first selection goes straight to
        /// FormatManager instead of through the history queue.
        /// </summary>
        private bool firstLayerSelected;

        /// <summary>
        /// Any value other than Front maps to Front, so this is always one of the two sides.
        /// </summary>
        private CardSide notSelectedSide
        {
            get { return formatManager.SelectedSide == CardSide.Front ? CardSide.Back : CardSide.Front; }
        }
        #endregion

        #region Lifecycle
        private void Awake()
        {
            formatManager = Core.Get<FormatManager>();
            historyManager = Core.Get<HistoryManager>();
            clipboard = Core.Get<Clipboard>();

            // One toggle group per container, so at most one toggle per side can be on at a time.
            frontLayersGroup = frontLayersContainer.gameObject.GetAddComponent<ToggleGroup>();
            backLayersGroup = backLayersContainer.gameObject.GetAddComponent<ToggleGroup>();

            frontLayers = new List<FormatLayerToggle>();
            backLayers = new List<FormatLayerToggle>();

            // Lets every toggle in a group be off, which RefreshLayerGroups needs to clear the
            // side not being edited.
            frontLayersGroup.allowSwitchOff = true;
            backLayersGroup.allowSwitchOff = true;

            firstLayerSelected = false;
        }

        private void Start()
        {
            SubscribeEvents();
            RefreshToggleLayers();
            RefreshFlipButton();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The select index is the layer count read before the grouped command runs, so with 3
        /// layers it selects index 3, the slot just past the existing layers. Grouping puts the add
        /// and the select into one history entry.
        /// </summary>
        public void AddLayer(CardSide cardSide)
        {
            ICommand newLayerCommand = CommandCatalog.NewLayer(cardSide);
            ICommand selectLayerCommand = CommandCatalog.SelectLayer(cardSide, formatManager.CardFormat.GetLayers(cardSide).Count);
            ICommand allCommands = CommandCatalog.GetGroupedCommand(newLayerCommand, selectLayerCommand);

            historyManager.EnqueueAction(allCommands, false);
        }

        /// <summary>
        /// Only the switch-on matters; the switch-off that the toggle group sends to the previously
        /// active toggle is ignored.
        /// </summary>
        private void OnToggleValueChange(FormatLayerToggle layerToggle, bool value)
        {
            if (value)
            {
                SelectLayer(layerToggle.CardSide, layerToggle.Index);
            }
        }

        private void SelectLayer(CardSide cardSide, int layerIndex)
        {
            // Shows only the container of the side being selected.
            frontLayersContainer.gameObject.SetActive(cardSide == CardSide.Front);
            backLayersContainer.gameObject.SetActive(cardSide == CardSide.Back);

            if (firstLayerSelected)
            {
                historyManager.EnqueueAction(CommandCatalog.SelectLayer(cardSide, layerIndex), false);
            }
            else
            {
                formatManager.SelectLayer(cardSide, layerIndex);
                firstLayerSelected = true;
            }
        }

        private void OnLayerRemoved(FormatLayerToggle layerToggle)
        {
            List<FormatLayerToggle> layerList = GetLayerList(layerToggle.CardSide);
            // Removes by the toggle's stored Index, so the indexes must already match list
            // positions.
            layerList.RemoveAt(layerToggle.Index);

            // A removal leaves both sides below the maximum, so both add buttons are shown again.
            addFrontLayerButton.gameObject.SetActive(true);
            addBackLayerButton.gameObject.SetActive(true);

            layerToggle.Dispose();
            Destroy(layerToggle.gameObject);
        }

        private void OnFormatLoaded(IEventData eventData)
        {
            // Resets so the first selection in the new format bypasses the history queue again.
            firstLayerSelected = false;
            RefreshToggleLayers();
        }

        private void OnAddLayer(IEventData eventData)
        {
            NewFormatLayerEvent layerEvent = eventData as NewFormatLayerEvent;

            // The counts are read after the layer has been added, so reaching MaxLayerCount hides
            // that side's add button.
            if (formatManager.CardFormat.GetLayers(CardSide.Front).Count >= FormatManager.MaxLayerCount)
            {
                addFrontLayerButton.gameObject.SetActive(false);
            }

            if (formatManager.CardFormat.GetLayers(CardSide.Back).Count >= FormatManager.MaxLayerCount)
            {
                addBackLayerButton.gameObject.SetActive(false);
            }

            AddLayerToggle(layerEvent.CardSide, layerEvent.LayerIndex);
            // Every toggle after the inserted one has shifted by one, so the whole side is
            // renumbered.
            UpdateToggleListIndexes(GetLayerList(layerEvent.CardSide));
        }

        private void OnFormatLayerChangeIndex(IEventData eventData)
        {
            FormatLayerChangeIndexEvent layerEvent = eventData as FormatLayerChangeIndexEvent;

            List<FormatLayerToggle> layerList = GetLayerList(layerEvent.CardSide);
            // The object casts force a reference comparison, ignoring any overloaded equality on
            // the layer type.
            FormatLayerToggle toggle = layerList.Find(x => (object)x.Layer == (object)layerEvent.Layer);
            layerList.Remove(toggle);
            layerList.Insert(layerEvent.Index, toggle);
            // Sibling order is the reverse of list order; with 4 toggles, list index 0 goes to
            // sibling 3, the bottom.
            toggle.transform.SetSiblingIndex(layerList.Count - 1 - layerEvent.Index);
        }

        private void OnSelectedSideChange(IEventData eventData)
        {
            RefreshLayerGroups();
        }

        private void OnSelectedLayerChange(IEventData eventData)
        {
            FormatChangeSelectedLayerEvent layerEvent = eventData as FormatChangeSelectedLayerEvent;
            List<FormatLayerToggle> layerList = GetLayerList(layerEvent.CardSide);
            FormatLayerToggle toggle = layerList[layerEvent.LayerIndex];
            // Setting isOn fires the toggle's onValueChanged listener when the value changes,
            // which leads into OnToggleValueChange and SelectLayer.
            toggle.Toggle.isOn = true;
        }

        private void OnOptionsClick()
        {
            optionsDropdown.Show();

            // Dropdown item 1 is the paste entry; it is made interactive only when the clipboard
            // holds a card side container.
            if (clipboard.Contains<FormatCardSideContainer>())
            {
                optionsDropdown.listItems[1].text.color = MaterialColor.textDark;
                optionsDropdown.listItems[1].image.color = MaterialColor.iconDark;
                optionsDropdown.listItems[1].canvasGroup.interactable = true;
            }
            else
            {
                optionsDropdown.listItems[1].text.color = MaterialColor.textHintDark;
                optionsDropdown.listItems[1].image.color = MaterialColor.textHintDark;
                optionsDropdown.listItems[1].canvasGroup.interactable = false;
            }
        }

        private void OnDropdownOptionSelected(int option)
        {
            switch(option)
            {
                case 0:
                    // Copies every layer of the side currently selected.
                    FormatCardSideContainer copyContainer = new FormatCardSideContainer(formatManager.CardFormat.GetLayers(formatManager.SelectedSide));
                    clipboard.CopyCloneable(copyContainer);
                    break;
                case 1:
                    CardSide pasteSide = formatManager.SelectedSide;
                    int layerCount = formatManager.CardFormat.GetLayers(pasteSide).Count;
                    List<ICommand> commands = new List<ICommand>();

                    // Removes from the highest index down to 1, so each remaining index is still
                    // valid when its command runs; layer 0 is kept for now.
                    for (int i = layerCount - 1; i > 0; i--)
                    {
                        commands.Add(CommandCatalog.RemoveLayer(pasteSide, i));
                    }

                    FormatCardSideContainer pasteContainer = clipboard.Paste<FormatCardSideContainer>();
                    // Pasted layers go in above the kept layer 0, starting at index 1.
                    int index = 1;
                    foreach (FormatLayer layer in pasteContainer.FormatLayers)
                    {
                        commands.Add(CommandCatalog.InsertLayer(layer, pasteSide, index));
                        index++;
                    }

                    // Removing the old layer 0 last shifts the pasted layers down to start at 0.
                    // With 3 old and 2 pasted layers: remove 2 and 1, giving [old0]; insert at 1
                    // and 2, giving [old0, p0, p1]; remove 0, giving [p0, p1]. The side never has
                    // zero layers along the way.
                    commands.Add(CommandCatalog.RemoveLayer(pasteSide, 0));

                    // The whole paste becomes a single history entry.
                    ICommand groupedCommand = CommandCatalog.GetGroupedCommand(commands.ToArray());
                    historyManager.EnqueueAction(groupedCommand, false);
                    break;
            }
        }
        #endregion

        #region Subscriptions
        private void SubscribeEvents()
        {
            formatManager.Events.AddListener(OnFormatLoaded, InitializeFormatEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnAddLayer, NewFormatLayerEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnFormatLayerChangeIndex, FormatLayerChangeIndexEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnSelectedSideChange, FormatChangeSelectedCardSideEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnSelectedLayerChange, FormatChangeSelectedLayerEvent.EVENT_TYPE);

            addFrontLayerButton.buttonObject.onClick.AddListener(()=> { AddLayer(CardSide.Front); });
            addBackLayerButton.buttonObject.onClick.AddListener(()=> { AddLayer(CardSide.Back); });
            flipButton.buttonObject.onClick.AddListener(()=> { Flip(); });

            optionsButton.buttonObject.onClick.AddListener(OnOptionsClick);
            optionsDropdown.onItemSelected.AddListener(OnDropdownOptionSelected);
        }
        #endregion

        #region Flip
        /// <summary>
        /// Ignored while a flip is already running.
        /// </summary>
        private void Flip()
        {
            if (!cardFlipper.IsFlipping)
            {
                CardSide cachedCardSide = notSelectedSide;
                // Targets the topmost layer, the last index, of the side being flipped to.
                int cachedLayerIndex = formatManager.CardFormat.GetLayers(cachedCardSide).Count - 1;

                // Collapses both panels and the flip button vertically over 0.25 seconds while the
                // card turns.
                frontLayersContainer.transform.DOScaleY(0f, 0.25f).SetEase(Ease.InOutQuad);
                backLayersContainer.transform.DOScaleY(0f, 0.25f).SetEase(Ease.InOutQuad);
                flipButton.transform.DOScaleY(0f, 0.25f).SetEase(Ease.InOutQuad);

                // Declared as null first so the lambda can refer to itself and unsubscribe, which
                // makes it run once per flip.
                UnityAction onHalfFlipReached = null;
                onHalfFlipReached = () =>
                {
                    // At the halfway point the layer panel switches to the new side, then
                    // everything is scaled back open.
                    SelectLayer(cachedCardSide, cachedLayerIndex);
                    cardFlipper.OnHalfFlipReached.RemoveListener(onHalfFlipReached);

                    frontLayersContainer.transform.DOScaleY(1f, 0.25f).SetEase(Ease.InOutQuad);
                    backLayersContainer.transform.DOScaleY(1f, 0.25f).SetEase(Ease.InOutQuad);
                    flipButton.transform.DOScaleY(1f, 0.25f).SetEase(Ease.InOutQuad);

                    RefreshFlipButton();

                    // Only the add-button row of the side now being edited stays visible.
                    addFrontLayerButton.transform.parent.gameObject.SetActive(cachedCardSide == CardSide.Front);
                    addBackLayerButton.transform.parent.gameObject.SetActive(cachedCardSide == CardSide.Back);
                };

                UnityAction onFlipCompleted = null;
                onFlipCompleted = () =>
                {
                    // Fires the side change first, which switches off the other side's toggles,
                    // then the layer change, which switches on the target toggle.
                    cardFlipper.OnFlipCompleted.RemoveListener(onFlipCompleted);
                    formatManager.Events.TriggerEvent(new FormatChangeSelectedCardSideEvent(cachedCardSide));
                    FormatLayer layer = formatManager.CardFormat[cachedCardSide, cachedLayerIndex];
                    formatManager.Events.TriggerEvent(new FormatChangeSelectedLayerEvent(cachedCardSide, layer, cachedLayerIndex));
                };

                cardFlipper.OnHalfFlipReached.AddListener(onHalfFlipReached);
                cardFlipper.OnFlipCompleted.AddListener(onFlipCompleted);

                cardController.Flip();
            }
        }

        private void RefreshFlipButton()
        {
            // Label template; the side's localization term is filled in through
            // SIDE_PARAMETER_TAG.
            string label = ScriptLocalization.Blueprint.EditSide;
            string side = string.Empty;

            // The button names the side that a flip would move to, which is the side not selected.
            switch (notSelectedSide)
            {
                case CardSide.Front: side = "Common/Front"; break;
                case CardSide.Back: side = "Common/Back"; break;
            }

            Dictionary<string, object> contextParameters = new Dictionary<string, object>()
            {
                { SIDE_PARAMETER_TAG, side }
            };

            LocalizationManager.ApplyLocalizationParams(ref label, contextParameters, true);
            flipButton.text.text = label;
        }
        #endregion

        #region Layer Toggles
        private void RefreshToggleLayers()
        {
            // Rebuilds both sides from scratch, then switches off every toggle on the unselected
            // side.
            ClearLayerToggleLists();
            InitializeToggleLayers(CardSide.Front);
            InitializeToggleLayers(CardSide.Back);
            RefreshLayerGroups();

            // Turns on the front toggle at FormatManager's selected layer index, which also fires
            // its value-change listener.
            frontLayers[formatManager.GetSelectedLayerIndex()].Toggle.isOn = true;
        }

        private void InitializeToggleLayers(CardSide cardSide)
        {
            List<FormatLayer> layerList = formatManager.CardFormat.GetLayers(cardSide);

            for (int i = 0; i < layerList.Count; i++)
            {
                AddLayerToggle(cardSide, i);
            }
        }

        private FormatLayerToggle AddLayerToggle(CardSide cardSide, int index)
        {
            RectTransform container = GetContainer(cardSide);
            // The new instance becomes the last child, so childCount already includes it below.
            FormatLayerToggle instance = Instantiate(layerTogglePrefab, container);
            instance.transform.localScale = Vector3.one;
            // While InitializeToggleLayers builds a side, layer 0 gets sibling 0 with childCount
            // 1, and layer 1 gets sibling 0 with childCount 2, so each higher layer lands on top.
            // Appending layer 3 to 3 existing toggles gives 4 - 1 - 3 = 0, the top.
            instance.transform.SetSiblingIndex(container.childCount - 1 - index);
            instance.Initialize(GetToggleGroup(cardSide), cardSide, index);

            List<FormatLayerToggle> toggleList = GetLayerList(cardSide);
            toggleList.Insert(index, instance);

            // The lambdas capture this instance, so each handler knows which toggle raised it; the
            // removed-layer int argument is not used.
            instance.Toggle.onValueChanged.AddListener((bool value) => { OnToggleValueChange(instance, value); });
            instance.OnLayerRemoved.AddListener((int layer) => { OnLayerRemoved(instance); });

            return instance;
        }

        /// <summary>
        /// Returns null for a side other than Front or Back; GetContainer and GetToggleGroup do the
        /// same.
        /// </summary>
        private List<FormatLayerToggle> GetLayerList(CardSide cardSide)
        {
            List<FormatLayerToggle> toggleList = null;

            switch (cardSide)
            {
                case CardSide.Front: toggleList = frontLayers; break;
                case CardSide.Back: toggleList = backLayers; break;
            }

            return toggleList;
        }

        private RectTransform GetContainer(CardSide cardSide)
        {
            RectTransform container = null;

            switch (cardSide)
            {
                case CardSide.Front: container = frontLayersContainer; break;
                case CardSide.Back: container = backLayersContainer; break;
            }

            return container;
        }

        private ToggleGroup GetToggleGroup(CardSide cardSide)
        {
            ToggleGroup group = null;

            switch (cardSide)
            {
                case CardSide.Front: group = frontLayersGroup; break;
                case CardSide.Back: group = backLayersGroup; break;
            }

            return group;
        }

        /// <summary>
        /// Relies on allowSwitchOff, so all toggles on the side not being edited can be off.
        /// </summary>
        private void RefreshLayerGroups()
        {
            List<FormatLayerToggle> toggleList = GetLayerList(notSelectedSide);

            for (int i = 0; i < toggleList.Count; i++)
            {
                toggleList[i].Toggle.isOn = false;
            }
        }

        /// <summary>
        /// Keeps each Index equal to its list position, which OnLayerRemoved depends on.
        /// </summary>
        private void UpdateToggleListIndexes(List<FormatLayerToggle> toggleList)
        {
            for (int i = 0; i < toggleList.Count; i++)
            {
                toggleList[i].Index = i;
            }
        }

        private void ClearLayerToggleLists()
        {
            // For each side it disposes the toggles first, then clears the container's children,
            // then empties the list.
            DisposeCurrentToggles(frontLayers);
            frontLayersContainer.ClearChildren();
            frontLayers.Clear();

            DisposeCurrentToggles(backLayers);
            backLayersContainer.ClearChildren();
            backLayers.Clear();
        }

        private void DisposeCurrentToggles(List<FormatLayerToggle> toggleList)
        {
            for (int i = 0; i < toggleList.Count; i++)
            {
                toggleList[i].Dispose();
            }
        }
        #endregion
    }
}
