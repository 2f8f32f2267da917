/*
 * Builds the collection screen's list of card sets, with one CardSetGroupPlaceholder per CardSet,
 * kept in CardSetPlaceholders in the same order as the collection's list. Start fills it from the
 * collection manager, and collection events then add, remove or rebuild placeholders. App bar
 * events change the card size and display mode on every placeholder, and preview clicks from
 * placeholders are re-raised through this controller's Events. Adding a card set opens the
 * blueprint picker and queues commands on the history manager. When a cell takes focus outside the
 * viewport, the scroll view tweens to center it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using UnityEngine;
using UnityEngine.UI;
using MaterialUI;
using DG.Tweening;


namespace CardCreator.UI
{
    public class CollectionListController : MonoBehaviour
    {
        // ------------------------------ Prefabs ------------------------------

        [Header("Prefabs")]
        [SerializeField] private CardSetGroupPlaceholder CarSetGroupPlaceholderPrefab;

        // ----------------------------- References ----------------------------
        
        [Header("References")]
        [SerializeField] private CardSetGroupController cardSetGroupControllerPrototype;
        [SerializeField] private CollectionScreenController collectionScreenController;
        [SerializeField] private RectTransform groupsContainer;
        [SerializeField] private MaterialButton addCardSetButton;

        /// <summary>
        /// Given to each placeholder as the parent for both dragged groups and dragged thumbnails.
        /// </summary>
        [SerializeField] private RectTransform parentOnDrag;
        [SerializeField] private ScrollRect collectionScrollRect;

        // --------------------------- Public members --------------------------

        public EventSystem Events { get; private set; }

        /// <summary>
        /// Index i matches index i of the collection's CardSetList, because creation inserts at the
        /// card set's own index.
        /// </summary>
        public List<CardSetGroupPlaceholder> CardSetPlaceholders { get; private set; }

        // -------------------------- Private members --------------------------

        private CollectionManager collectionManager;
        private ProjectManager projectManager;
        private InterfaceManager interfaceManager;
        private HistoryManager historyManager;

        /// <summary>
        /// Applied to every placeholder; it starts at 170 and SetCurrentCardSize keeps it within 68
        /// to 350.
        /// </summary>
        private float currentCardSize;

        // -------------------------- Unity callbacks --------------------------

        private void Awake()
        {
            Events = new EventSystem(false);
            CardSetPlaceholders = new List<CardSetGroupPlaceholder>();

            collectionManager = Atto.Core.Get<CollectionManager>();
            projectManager = Atto.Core.Get<ProjectManager>();
            interfaceManager = Atto.Core.Get<InterfaceManager>();
            historyManager = Atto.Core.Get<HistoryManager>();

            // Set listener
            addCardSetButton.buttonObject.onClick.AddListener(RequestAddCardSet);
        }

        private void Start()
        {
            cardSetGroupControllerPrototype.gameObject.SetActive(false);

            SetInitialValues();
            LoadInitialData();
            SubscribeEvents();
        }

        // -------------------------- Public methods ---------------------------

        public void RefreshUI()
        {
            // Disposes every placeholder before reloading, since LoadInitialData only appends.
            ClearGroupControllers();
            LoadInitialData();
        }

        public float GetCurrentCardSize()
        {
            return currentCardSize;
        }

        public void SetCurrentCardSize(float size)
        {
            // Out-of-range sizes are clamped, so 400 becomes 350 and 20 becomes 68; a repeated
            // value neither resizes nor notifies.
            size = Mathf.Clamp(size, 68f, 350f);

            if(size != currentCardSize)
            {
                currentCardSize = size;
                SetCardsSize();

                // Sends the new size to the app bar.
                AppBarController.Events.TriggerEvent(new AppBarSliderValueChangedEvent(currentCardSize));
            }
        }

        public void RequestAddCardSet()
        {
            // When createNewBlueprint is true, the picked format is ignored: a new format is
            // created and the card set is attached to it.
            Action<CardFormat, bool> blueprintPickedCallback = (format, createNewBlueprint) =>
            {
                ICommand addAction = null;

                if(createNewBlueprint)
                {
                    // Generating the id up front lets the card set command refer to a format that
                    // exists only once the first command runs.
                    Guid cardFormatId = Guid.NewGuid();

                    ICommand addCardFormat = CommandCatalog.NewFormat(ScriptLocalization.Collection.NewBlueprint, ScriptLocalization.Collection.Description, cardFormatId);
                    ICommand addCardSet = CommandCatalog.AddCardSet(ScriptLocalization.Common.Unnamed, cardFormatId);
                    ICommand showSplitPanelEditor = CommandCatalog.ShowScreen(ScreenType.SplitFormat);
                    // The three steps are grouped into a single command that is queued once.
                    addAction = CommandCatalog.GetGroupedCommand(addCardFormat, addCardSet, showSplitPanelEditor);
                }
                else
                {
                    addAction = CommandCatalog.AddCardSet(ScriptLocalization.Common.Unnamed, format.Id);
                }

                historyManager.EnqueueAction(addAction);
            };

            // The callback runs only when a format is chosen in the dialog; until then nothing is
            // queued.
            interfaceManager.OpenBlueprintPickerDialog(projectManager.Formats, null, onFormatSelect: blueprintPickedCallback);
        }

        // ------------------------- Private methods ---------------------------

        private void OnNewCollectionEvent(IEventData eventData)
        {
            NewCardCollectionEvent castedData = eventData as NewCardCollectionEvent;

            // A new collection replaces all existing placeholders.
            ClearGroupControllers();

            List<CardSet> data = castedData.Collection.CardSetList;
            for(int i = 0; i < data.Count; ++i)
            {
                CreateCardSetGroupController(data[i], i);
            }
        }

        private void OnNewCardSetEvent(IEventData eventData)
        {
            CardCollectionNewCardSetEvent newEvent = eventData as CardCollectionNewCardSetEvent;

            // Inserts at the event's index, so the sibling order and the list stay aligned with
            // the collection.
            CreateCardSetGroupController(newEvent.CardSet, newEvent.Index);
        }

        private void OnSlotPreviewClicked(IEventData eventData)
        {
            this.Events.TriggerEvent(eventData);
        }

        private void CardSetRemoved(IEventData eventData)
        {
            CardCollectionRemoveCardSetEvent castedData = eventData as CardCollectionRemoveCardSetEvent;

            // Matched by card set Id; a removal with no matching placeholder is ignored.
            CardSetGroupPlaceholder placeholder = CardSetPlaceholders.Find(x => x.CardSet.Id == castedData.CardSet.Id);
            if(placeholder != null)
            {
                CardSetPlaceholders.Remove(placeholder);
                placeholder.Dispose();
            }
        }

        private void ScaleSliderChanged(IEventData eventData)
        {
            float sizeValue = (eventData as AppBarSliderValueChangedEvent).sliderValue;
            // Zero or negative values are ignored; unlike SetCurrentCardSize, no clamp is applied
            // here.
            if(sizeValue > 0f)
            {
                currentCardSize = sizeValue;
                SetCardsSize();
            }
        }
        
        private void OnDisplayModeChanged(IEventData eventData)
        {
            AppBarDisplayModeChangedEvent castedEvent = eventData as AppBarDisplayModeChangedEvent;
            foreach(var placeholder in CardSetPlaceholders)
            {
                placeholder.SetDisplayMode(castedEvent.NewMode);
            }
        }

        private void SetCardsSize()
        {
            for(int i = 0; i < CardSetPlaceholders.Count; ++i)
            {
                CardSetPlaceholders[i].SetCardSize(currentCardSize);
            }
        }

        /// <summary>
        /// Appends without clearing, so callers other than Start must clear first, as RefreshUI
        /// does.
        /// </summary>
        private void LoadInitialData()
        {
            List<CardSet> initialData = collectionManager.CardCollection.CardSetList;

            for(int i = 0; i < initialData.Count; ++i)
            {
                CreateCardSetGroupController(initialData[i], i);
            }
        }

        private void SetInitialValues()
        {
            // Default size for cards before the slider changes it.
            currentCardSize = 170f;
        }

        private void SubscribeEvents()
        {
            collectionManager.Events.AddListener(OnNewCardSetEvent, CardCollectionNewCardSetEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(CardSetRemoved, CardCollectionRemoveCardSetEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(OnNewCollectionEvent, NewCardCollectionEvent.EVENT_TYPE);
            collectionScreenController.AppBarEvents.AddListener(ScaleSliderChanged, AppBarSliderValueChangedEvent.EVENT_TYPE);
            collectionScreenController.AppBarEvents.AddListener(OnDisplayModeChanged, AppBarDisplayModeChangedEvent.EVENT_TYPE);
        }

        /// <summary>
        /// Each placeholder is disposed before the list is emptied, so no disposed placeholders
        /// stay in the list.
        /// </summary>
        private void ClearGroupControllers()
        {
            for(int i = 0; i < CardSetPlaceholders.Count; ++i)
            {
                CardSetPlaceholders[i].Dispose();
            }
            
            CardSetPlaceholders.Clear();
        }

        private void CreateCardSetGroupController(CardSet cardSet, int index)
        {
            // Create the placeholder to display the stack
            CardSetGroupPlaceholder placeholder = UnityEngine.Object.Instantiate(CarSetGroupPlaceholderPrefab, groupsContainer);
            placeholder.transform.SetSiblingIndex(CardSetPlaceholders.Count);
            placeholder.transform.localScale = Vector3.one;
            // The final sibling index equals the card set's index, so a set inserted at 0 is shown
            // first.
            placeholder.transform.SetSiblingIndex(index);

            placeholder.ParentOnDrag = parentOnDrag;
            placeholder.ThumbnailParentOnDrag = parentOnDrag;

            // New placeholders take the current size straight away, instead of waiting for the
            // next slider change.
            placeholder.SetCardSize(currentCardSize);
            placeholder.OnCellFocusedCallback = OnCellFocusedHandler;

            placeholder.Events.AddListener(OnSlotPreviewClicked, CardSlotControllerPreviewClickEvent.EVENT_TYPE);

            // Setup and store the placeholder
            placeholder.Setup(cardSet, cardSetGroupControllerPrototype);
            // Inserting at the same index keeps the list in step with the sibling order set above.
            CardSetPlaceholders.Insert(index, placeholder);
        }

        private void OnCellFocusedHandler(DataModeCell cell)
        {
            var viewportTransform = collectionScrollRect.viewport.transform as RectTransform;
            var targetTransform = cell.transform as RectTransform;

            // Viewport rectangle in its own local space; the target's bounds are converted into
            // that same space below.
            Bounds viewportBounds = new Bounds(viewportTransform.rect.center, viewportTransform.rect.size);
            Bounds targetBounds = targetTransform.TransformBoundsTo(viewportTransform);

            // True when the cell's bounds overlap the viewport at all, so only a cell lying wholly
            // outside it starts a scroll.
            var targetIsFullyVisible = targetBounds.max.x >= viewportBounds.min.x &&
                                        targetBounds.max.y >= viewportBounds.min.y &&
                                        targetBounds.min.x <= viewportBounds.max.x &&
                                        targetBounds.min.y <= viewportBounds.max.y;

            if(!targetIsFullyVisible)
            {
                // Tweens the normalized scroll position over 0.4 seconds to a position that
                // centers the target.
                collectionScrollRect.DONormalizedPos(collectionScrollRect.GetNormalizedCenterPosition(targetTransform), 0.4f);
            }
        }
    }
}
