/*
 * Stands in for one card set's group in the scrolling collection list. It spawns a pooled
 * CardSetGroupController only while its rect is visible inside the topmost canvas, and releases it
 * again when the rect scrolls out. While no controller exists, a LayoutElement holds a preferred
 * size computed through the prototype controller, so the list keeps roughly the height it would
 * have if the group were loaded. Setup must run first: it records the set, its format and the
 * folded height, then does the first visibility check; after that LateUpdate switches between Load
 * and Unload. Collection and format events only recompute the preferred size, and isFolded carries
 * the fold state across unloads.
 */
using UnityEngine;
using UnityEngine.UI;
using Atto;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;

namespace CardCreator.UI
{
    public class CardSetGroupPlaceholder : MonoBehaviour
    {
        [SerializeField]
        private CardSetGroupController controllerPrefab;
        [SerializeField]
        private LayoutElement layout;
        /// <summary>
        /// Never spawned; only read for the folded height and for GetPreferredSize while the real
        /// controller is absent.
        /// </summary>
        private CardSetGroupController controllerPrototype;

        private CardFormat format;
        public CardSet CardSet { get; private set; }
        private RectTransform rectTransform; //cached
        private bool isVisible;

        /// <summary>
        /// Canvas farthest toward the root, set in Setup; its rect is the bounds for every
        /// visibility test, so LateUpdate relies on Setup having run.
        /// </summary>
        private Canvas topmostCanvas;

        //Actual controller, only created when visible on screen
        private CardSetGroupController controller;
        public RectTransform ParentOnDrag;
        public RectTransform ThumbnailParentOnDrag;

        //Status data
        private float currentCardSize = 0.0f;
        /// <summary>
        /// Fold state kept between loads: copied from the Foldout in Unload and written back in
        /// Load.
        /// </summary>
        private bool isFolded = false;
        /// <summary>
        /// Preferred height used instead of the computed size while the group is folded.
        /// </summary>
        private float foldoutHeight;

        /// <summary>
        /// Reads the static mode shared by all placeholders, so SetDisplayMode does not need to
        /// store it here.
        /// </summary>
        private CollectionDisplayMode displayMode { get { return CollectionScreenController.DisplayMode; } }

        // EVENTS --------------------------------------------------
        private EventSystem events = new EventSystem(false);
        public EventSystem Events { get { return events; } }

        public CardSetGroupController Controller { get { return controller; } }

        /// <summary>
        /// Attached to each spawned controller in Load and detached in Unload.
        /// </summary>
        public DataModeRow.CellFocusDelegate OnCellFocusedCallback;

        // MAIN METHODS --------------------------------------------
        private void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            layout = transform.GetOrAddComponent<LayoutElement>();

            // Called from every placeholder's Awake, asking for five preallocated controllers of
            // the prefab.
            ObjectPool.CreatePool<CardSetGroupController>(controllerPrefab, 5);
        }

        private void OnEnable()
        {
            CollectionManager collectionManager = Core.Get<CollectionManager>();
            // Each handler below only recomputes the preferred size for matching events; listeners
            // exist only while the object is enabled.
            collectionManager.Events.AddListener(OnCardAddedEvent, CardCollectionAddCardEvent.EVENT_TYPE);
            collectionManager.Events.AddListener(OnRemoveCard, CardCollectionRemoveCardEvent.EVENT_TYPE);

            FormatManager formatManager = Core.Get<FormatManager>();
            formatManager.Events.AddListener(OnFormatChangeSize, CardFormatChangeDimensionsEvent.EVENT_TYPE);
            formatManager.Events.AddListener(OnLayerChangePaddingEvent, FormatLayerChangePaddingEvent.EVENT_TYPE);
        }

        private void OnDisable()
        {
            CollectionManager collectionManager = Core.Get<CollectionManager>();
            collectionManager.Events.RemoveListener(OnCardAddedEvent, CardCollectionAddCardEvent.EVENT_TYPE);
            collectionManager.Events.RemoveListener(OnRemoveCard, CardCollectionRemoveCardEvent.EVENT_TYPE);

            FormatManager formatManager = Core.Get<FormatManager>();
            formatManager.Events.RemoveListener(OnFormatChangeSize, CardFormatChangeDimensionsEvent.EVENT_TYPE);
            formatManager.Events.RemoveListener(OnLayerChangePaddingEvent, FormatLayerChangePaddingEvent.EVENT_TYPE);
        }

        /// <summary>
        /// Runs once per frame after Update, so scroll movement from this frame is already applied
        /// when visibility is tested.
        /// </summary>
        private void LateUpdate()
        {
            //Visible
            if (isVisible)
            {
                // Uses a special case to keep the controller loaded while any drag is in progress,
                // so the dragged item is not recycled under the pointer.
                if (!rectTransform.IsVisible(topmostCanvas.transform as RectTransform))
                {
                    //Special case: prevent recycling if the user is currently dragging an object
                    if (controller.DragHandler.IsDragging() ||
                        controller.ThumbnailMode.IsDraggingAnyCard() ||
                        controller.DataMode.IsDraggingAnyRow())
                        return;

                    // Unload runs before the flag is cleared; it needs the live controller to save
                    // the fold state.
                    Unload();
                    isVisible = false;
                }
            }
            //Not visible
            else
            {
                if (rectTransform.IsVisible(topmostCanvas.transform as RectTransform))
                {
                    Load();
                    isVisible = true;
                }
            }
        }

        /// <summary>
        /// A loaded controller lays itself out; only the placeholder size depends on the width,
        /// because GetPreferredSize takes rect width.
        /// </summary>
        private void OnRectTransformDimensionsChange()
        {
            if (controller == null)
            {
                RefreshPreferredSize();
            }
        }

        // METHODS -------------------------------------------------------
        public void Setup(CardSet cardSet, CardSetGroupController prototype)
        {
            topmostCanvas = transform.GetFarthestComponentTowardsRoot<Canvas>();
            CardSet = cardSet;
            controllerPrototype = prototype;

            // Format matched by the set's BlueprintId; its layout width and height give the card
            // aspect ratio used in RefreshPreferredSize.
            format = Core.Get<ProjectManager>().Formats.Find(x => x.Id == cardSet.BlueprintId);
            foldoutHeight = prototype.GetComponentInChildren<Foldout>().GetFoldedHeight();

            // Sized before the visibility test so the rect already has its expected height when it
            // is checked.
            RefreshPreferredSize();

            if (rectTransform.IsVisible(topmostCanvas.transform as RectTransform))
            {
                Load();
                isVisible = true;
            }
            else
            {
                // Hidden at setup: the layout element supplies the size until the group scrolls
                // into view.
                layout.enabled = true;
                isVisible = false;
            }
        }

        /// <summary>
        /// Releases a loaded controller through Unload, which also detaches the callbacks, before
        /// destroying the placeholder object.
        /// </summary>
        public void Dispose()
        {
            if (controller != null)
            {
                Unload();
            }

            Destroy(gameObject);
        }

        public void SetCardSize(float value)
        {
            // Stored so a later Load passes the same size to the new controller.
            currentCardSize = value;
            if (controller != null)
            {
                controller.SetCardSize(currentCardSize);
            }
            else
            {
                RefreshPreferredSize();
            }
        }

        public void SetDisplayMode(CollectionDisplayMode mode)
        {
            // The mode is not stored; Load reads it from CollectionScreenController.DisplayMode.
            if (controller != null)
            {
                controller.SetDisplayMode(mode);
            }
            else
            {
                RefreshPreferredSize();
            }
        }

        private void Load()
        {
            // Spawned from the pool as a child of the placeholder.
            controller = controllerPrefab.Spawn(transform);
            // Restores the fold state saved by the previous Unload; false on the first load.
            controller.GetComponentInChildren<Foldout>().IsFolded = isFolded;
            // Scale and rotation are reset so the spawned instance matches its new parent whatever
            // transform it was spawned with.
            controller.transform.localScale = Vector3.one;
            controller.transform.localRotation = Quaternion.identity;
            controller.ThumbnailParentOnDrag = ThumbnailParentOnDrag;
            controller.Setup(CardSet, displayMode, currentCardSize);
            // The drag handler moves the placeholder's rect, so the whole slot in the list moves,
            // not only the controller.
            controller.DragHandler.ItemTransform = rectTransform;
            controller.DragHandler.ParentOnDrag = ParentOnDrag;
            controller.OnCellFocused += OnCellFocusedCallback;
            controller.Events.AddListener(OnLoadPreviewClicked, CardSlotControllerPreviewClickEvent.EVENT_TYPE);

            // The loaded controller now drives the layout size, so the placeholder's own sizing is
            // switched off.
            layout.enabled = false;
        }

        private void Unload()
        {
            isFolded = controller.GetComponentInChildren<Foldout>().IsFolded;

            controller.OnCellFocused -= OnCellFocusedCallback;
            controller.Events.RemoveListener(OnLoadPreviewClicked, CardSlotControllerPreviewClickEvent.EVENT_TYPE);

            controller.Dispose();
            // Null marks the unloaded state tested by SetCardSize, SetDisplayMode, Dispose and
            // OnRectTransformDimensionsChange.
            controller = null;

            // The size is recomputed before the layout element is re-enabled, so the list does not
            // briefly use a stale size.
            RefreshPreferredSize();
            layout.enabled = true;
        }

        private void OnLoadPreviewClicked(IEventData eventData)
        {
            events.TriggerEvent(eventData);
        }

        /// <summary>
        /// Folded: current width by foldoutHeight. Otherwise the size comes from the prototype,
        /// using card count, width, card size and aspect ratio. For example, a 63 by 88 format
        /// gives relation 63/88 ≈ 0.716.
        /// </summary>
        private void RefreshPreferredSize()
        {
            Vector2 vSize = Vector2.zero;

            if (isFolded)
            {
                vSize.x = rectTransform.rect.width;
                vSize.y = foldoutHeight;
            }
            else
            {
                float relation = format.LayoutSettings.Width / format.LayoutSettings.Height;
                vSize = controllerPrototype.GetPreferredSize(displayMode, CardSet.CardList.Count, rectTransform.rect.width, currentCardSize, relation);
            }

            layout.preferredWidth = vSize.x;
            layout.preferredHeight = vSize.y;
        }

        private void OnCardAddedEvent(IEventData eventData)
        {
            // Events are raised for every set, so only cards belonging to this set change its
            // size.
            if ((eventData as CardCollectionAddCardEvent).Card.CardSetId == CardSet.Id)
            {
                RefreshPreferredSize();
            }
        }

        private void OnRemoveCard(IEventData eventData)
        {
            if ((eventData as CardCollectionRemoveCardEvent).Card.CardSetId == CardSet.Id)
            {
                RefreshPreferredSize();
            }
        }

        private void OnFormatChangeSize(IEventData eventData)
        {
            // Format events are filtered by the set's BlueprintId, the same key used to find
            // format in Setup.
            if ((eventData as CardFormatChangeDimensionsEvent).Format.Id == CardSet.BlueprintId)
            {
                RefreshPreferredSize();
            }
        }

        private void OnLayerChangePaddingEvent(IEventData eventData)
        {
            if ((eventData as FormatLayerChangePaddingEvent).Format.Id == CardSet.BlueprintId)
            {
                RefreshPreferredSize();
            }
        }
    }
}
