/*
 * Builds and manages the thumbnail grid for one CardSet: Initialize looks up the set's CardFormat,
 * fills the grid with one pooled CardCollectionSlotController per card and sizes the cells from a
 * card size and the format's aspect ratio. Slots are tracked in CardSlots and are added, moved,
 * refreshed and removed by callers as the set changes. User actions such as adding a card, editing
 * the format or dropping a dragged slot are not applied here but enqueued as commands in the
 * HistoryManager. Horizontal spacing is recomputed so cells spread across the grid width with at
 * least minCardSpacing between them, and GetPreferredHeight predicts the panel height for a given
 * card count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CardCreator.Utils;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using System;
using DG.Tweening;
using Atto;

namespace CardCreator.UI
{
    /// <summary>
    /// Class to link card views in thumbnail mode and general UI references
    /// </summary>
    public class ThumbnailModeController : MonoBehaviour
    {
        [Header("Prefabs")]
        [SerializeField] private CardCollectionSlotController cardCollectionSlotPrefab;

        [Header("References")]
        [SerializeField] private CardSetBlueprintPreview blueprintPreview;
        [SerializeField] private Text cardHeaderText;
        [SerializeField] private DropArea dropArea;
        [SerializeField] private I2.Loc.LocalizationParamsManager paramsManager;

        [Space]
        [SerializeField] private HorizontalLayoutGroup setContentGroup;
        [SerializeField] private RectTransform blueprintPanel;
        [SerializeField] private GridLayoutGroup gridLayout;
        [SerializeField] private MaterialUI.MaterialButton addCardButton;
        [SerializeField] private Button blueprintPreviewButton;
        [SerializeField] private Text blueprintHeaderText;

        [Header("Settings")]
        [SerializeField] private float minCardSpacing = 6;
        [SerializeField] private float minCardSize = 64;

        private static readonly string NUM_PARAMETER_TAG = "AMOUNT";
        private static readonly string BLUEPRINT_NAME_TAG = "NAME";
        /// <summary>
        /// Drop area ids are built from the blueprint id, so this panel's area and each slot's
        /// allowed list share one string, which also matches panels of other sets on the same
        /// blueprint.
        /// </summary>
        private static readonly string DROP_AREA_ID_FORMAT = "thumbs.{0}";

        private HistoryManager history;
        private CardFormat format;

        /// <summary>
        /// Card size currently applied; starts at minCardSize and otherwise changes only through
        /// SetCardSize.
        /// </summary>
        private float currentCardSize;

        private CardSet cardSet;
        /// <summary>
        /// Preview clicks from every subscribed slot are re-raised on this EventSystem.
        /// </summary>
        public EventSystem Events { get; private set; }
        public List<CardCollectionSlotController> CardSlots { get; private set; }
        public RectTransform ParentOnDrag { get; set; }

        void Reset()
        {
            currentCardSize = minCardSize;
        }

        void Awake()
        {
            Events = new EventSystem();
            currentCardSize = minCardSize;
            history = Core.Get<HistoryManager>();
            addCardButton.buttonObject.onClick.AddListener(RequestAddCard);
            blueprintPreviewButton.onClick.AddListener(RequestEditFormat);

            CardSlots = new List<CardCollectionSlotController>();
        }

        public bool IsDraggingAnyCard()
        {
            for (int i = 0; i < CardSlots.Count; i++)
            {
                Draggable d = CardSlots[i].GetComponent<Draggable>();
                // The scan stops at the first dragging slot; slots without a Draggable are
                // skipped.
                if (d != null && d.IsDragging()) { return true; }
            }

            return false;
        }

        /// <summary>
        /// Returns the expected height withou considering the parent's vertical layout padding
        /// </summary>        
        public float GetPreferredHeight(int cardCount, float panelWidth, float cardSize, float cardAspect)
        {
            HorizontalOrVerticalLayoutGroup parentGroup = GetComponent<HorizontalOrVerticalLayoutGroup>();

            // Width left for the grid after both groups' horizontal padding, the gaps between the
            // content group's children and the blueprint panel beside the grid.
            float availableGridWidth =
                panelWidth
                - parentGroup.padding.horizontal
                - setContentGroup.padding.horizontal
                - (setContentGroup.spacing * Mathf.Max(0, setContentGroup.transform.childCount - 1))
                - blueprintPanel.rect.width;

            Vector2 size = GetCellSize(cardSize, cardAspect);
            int maxHorizontalCount = GetMaxHorizontalSlots(availableGridWidth, size.x);
            // Rows round up, so 7 cards at 3 per row need 3 rows. maxHorizontalCount comes from
            // GetMaxHorizontalSlots and can reach 0; the grid still places one card per row then.
            int verticalCount = Mathf.CeilToInt((float)cardCount / Mathf.Max(1, maxHorizontalCount));

            float gridHeight =
                size.y * verticalCount
                + gridLayout.padding.vertical
                + (gridLayout.spacing.y * Mathf.Max(0, verticalCount - 1));

            float realContentHeight = (setContentGroup.transform as RectTransform).rect.height;
            // Content never shrinks below its current height, so the result is never below the
            // controller's current height.
            float desiredContentHeight = Mathf.Max(gridHeight + setContentGroup.padding.vertical, realContentHeight);

            // Example: a 300-high controller with 250-high content and a grid needing 400 plus 20
            // of content padding returns 300 - 250 + 420 = 470.
            return (transform as RectTransform).rect.height - realContentHeight + desiredContentHeight;
        }

        public void Initialize(CardSet cardSet, int cardNumber, float cardSize)
        {
            // Pool of ten slot instances, drawn from by Spawn in AddCard.
            ObjectPool.CreatePool(cardCollectionSlotPrefab, 10);

            this.cardSet = cardSet;            
            // A format with the set's BlueprintId must exist, since Find returns null otherwise
            // and format.Name then fails; it must also be set before SetCardSize, because
            // RefreshGrid reads its layout settings.
            format = Core.Get<ProjectManager>().Formats.Find(x => x.Id == cardSet.BlueprintId);
            blueprintPreview.Initialize(format);
            UpdateBlueprintNameText(format.Name);
            dropArea.AreaId = string.Format(DROP_AREA_ID_FORMAT, cardSet.BlueprintId);

            // Sizing runs before the slots are created so each slot is initialized with the final
            // card size.
            SetCardSize(cardSize);
            LoadInitialData(cardSet);            
            UpdateCardNumber(cardNumber);
        }

        public void Dispose()
        {
            // DisposeSlot removes the slot from CardSlots through UnsuscribeCard, so the list
            // shrinks on each pass; taking the last slot avoids shifting the others.
            while (CardSlots.Count > 0)
            {
                DisposeSlot(CardSlots[CardSlots.Count - 1]);
            }
        }

        public void RequestEditFormat()
        {
            ICommand initCommand = CommandCatalog.InitializeFormat(format);
            ICommand showCommand = CommandCatalog.ShowScreen(ScreenType.SplitFormat);            
            // Both steps enter history as one grouped command.
            ICommand finalCommand = CommandCatalog.GetGroupedCommand(initCommand, showCommand);

            history.EnqueueAction(finalCommand, false);
        }

        public void MoveCard(CardInfo card, int newIndex)
        {
            // Matched by Id; a card not in this grid is ignored.
            int oldIndex = CardSlots.FindIndex(x => x.Card.Id == card.Id);

            if (oldIndex >= 0)
            {
                // The sibling check also catches a slot whose list position is right but whose
                // place in the hierarchy is not. newIndex applies after removal, so it may not
                // exceed the remaining count or Insert throws.
                if (oldIndex != newIndex || CardSlots[oldIndex].transform.GetSiblingIndex() != newIndex)
                {
                    CardCollectionSlotController slot = CardSlots[oldIndex];
                    CardSlots.RemoveAt(oldIndex);
                    CardSlots.Insert(newIndex, slot);
                    slot.transform.SetSiblingIndex(newIndex);
                }
            }
        }

        public void SetCardSize(float value)
        {
            // Zero and negative sizes are ignored.
            if (value > 0)
            {
                float oldSize = currentCardSize;
                currentCardSize = value;
                RefreshGrid();

                //Only refresh all slots if the new size is larger than the old one
                if (currentCardSize > oldSize) { RefreshAllSlots(); }
            }
        }

        public void InitializeSlot(CardInfo lastContent, CardInfo newContent)
        {
            // Found by the old content's Id and re-initialized with the new content at the current
            // size; nothing happens if no slot holds the old card.
            CardCollectionSlotController collectionController = CardSlots.Find(x => x.Card.Id == lastContent.Id);

            if (collectionController != null)
            {
                collectionController.Initialize(newContent, currentCardSize);
            }
        }

        public void RefreshAllSlots()
        {
            for (int i = 0; i < CardSlots.Count; i++)
            {
                CardSlots[i].RefreshAmount();
                CardSlots[i].RefreshCardPreview(currentCardSize);
            }
        }

        public void RefreshSlotPreview(CardInfo card)
        {
            // Matched with == on the CardInfo, not by Id as in MoveCard and InitializeSlot.
            CardCollectionSlotController collectionController = CardSlots.Find(x => x.Card == card);

            if (collectionController != null)
            {
                collectionController.RefreshCardPreview(currentCardSize);
            }
        }

        public void RefreshSlotAmount(CardInfo card)
        {
            CardCollectionSlotController collectionController = CardSlots.Find(x => x.Card == card);

            if (collectionController != null)
            {
                collectionController.RefreshAmount();
            }
        }

        public void RefreshBlueprintPreview()
        {
            blueprintPreview.RefreshPreview(true);
        }

        public void RefreshGrid()
        {
            float cardAspect = format.LayoutSettings.Width / format.LayoutSettings.Height;
            Vector2 size = GetCellSize(currentCardSize, cardAspect);
            gridLayout.cellSize = size;

            Rect gridRect = (gridLayout.transform as RectTransform).rect;

            // A zero-sized rect means layout has not run yet, so canvases are forced to update
            // before the width is read.
            if (gridRect.width <= 0 || gridRect.height <= 0)
            {
                Canvas.ForceUpdateCanvases();
                gridRect = (gridLayout.transform as RectTransform).rect;
            }

            float horizontalSpacing = GetHorizontalSpacing(gridRect.width, size.x);
            // Only horizontal spacing adapts; vertical spacing keeps its configured value.
            gridLayout.spacing = new Vector2(horizontalSpacing, gridLayout.spacing.y);
        }

        public void AddCard(CardInfo card, int index, bool animate = true)
        {
            // The sibling index places the slot in the grid, while SubscribeCard appends it to the
            // end of CardSlots; the two agree when cards are added in order, as LoadInitialData
            // does.
            CardCollectionSlotController slot = ObjectPoolExtensions.Spawn(cardCollectionSlotPrefab, gridLayout.transform);
            slot.Initialize(card, currentCardSize);

            slot.transform.SetSiblingIndex(index);
            // Scale and rotation are reset before the optional animation changes them again.
            slot.transform.localScale = Vector3.one;
            slot.transform.localRotation = Quaternion.identity;

            Draggable d = slot.GetComponent<Draggable>();
            d.ParentOnDrag = ParentOnDrag;
            d.AllowedDropAreaIds.Add(string.Format(DROP_AREA_ID_FORMAT, cardSet.BlueprintId));

            SubscribeCard(slot, CardSlots.Count);

            if (animate)
            {
                // Grows from zero to full size over 0.3 seconds while a 10-degree punch on Z plays
                // over 0.4 seconds.
                slot.transform.localScale = Vector3.zero;
                DOTween.Sequence().Append(
                    slot.transform.DOScale(1, 0.3f).SetEase(Ease.OutQuad)).Join(
                    slot.transform.DOPunchRotation(new Vector3(0, 0, -10), 0.4f, 1, 1).SetEase(Ease.Linear));
            }
        }

        public void SubscribeCard(CardCollectionSlotController slot, int index)
        {
            // Every hook made here is undone in UnsuscribeCard, which DisposeSlot calls before the
            // slot is disposed.
            slot.GetComponent<Draggable>().OnEndDragEvent += OnDraggableEndDrag;
            slot.Events.AddListener(OnSlotPreviewClicked, CardSlotControllerPreviewClickEvent.EVENT_TYPE);
            CardSlots.Insert(index, slot);
        }

        public void UnsuscribeCard(CardCollectionSlotController slot)
        {
            slot.GetComponent<Draggable>().OnEndDragEvent -= OnDraggableEndDrag;
            slot.Events.RemoveListener(OnSlotPreviewClicked, CardSlotControllerPreviewClickEvent.EVENT_TYPE);
            CardSlots.Remove(slot);
        }

        public void RemoveCard(CardInfo card)
        {
            int index = CardSlots.FindIndex(x => x.Card == card);

            if (index >= 0)
            {
                DisposeSlot(CardSlots[index]);
            }
        }

        public void UpdateBlueprintNameText(string blueprintName)
        {
            // The localized template gets its NAME parameter substituted, and rich text is enabled
            // on the header so markup in the result is rendered.
            string text = I2.Loc.ScriptLocalization.Collection.BlueprintName;

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { BLUEPRINT_NAME_TAG, blueprintName }
            };

            blueprintHeaderText.supportRichText = true;
            I2.Loc.LocalizationManager.ApplyLocalizationParams(ref text, parameters, true);
            blueprintHeaderText.text = text;
        }

        public void UpdateCardNumber(int amount)
        {
            // Same substitution, with the AMOUNT parameter carrying the card count as text.
            string text = I2.Loc.ScriptLocalization.Collection.CardNumber;

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { NUM_PARAMETER_TAG, amount.ToString() }
            };

            I2.Loc.LocalizationManager.ApplyLocalizationParams(ref text, parameters, true);
            cardHeaderText.text = text;
        }

        #region CALLBACKS

        private void OnSlotPreviewClicked(IEventData eventData)
        {
            Events.TriggerEvent(eventData);
        }

        private void OnDraggableEndDrag(Draggable draggable, DropArea originalArea, DropArea destinyArea, int originalIndex, int dropIndex)
        {            
            CardCollectionSlotController slot = draggable.GetComponent<CardCollectionSlotController>();
            // The destination set comes from the ThumbnailModeController above the drop area,
            // which may belong to a different set.
            Guid destinyId = destinyArea.GetComponentInParent<ThumbnailModeController>().cardSet.Id;

            // Nothing is recorded when a slot returns to its own index in its own set; otherwise a
            // move command goes to history and spacing is recomputed.
            if (originalIndex != dropIndex || slot.Card.CardSetId != destinyId)
            {
                GameObject go = draggable.gameObject;

                ICommand unorderedCmd = CommandCatalog.MoveCard(go, originalArea.gameObject, destinyArea.gameObject, slot.Card.CardSetId, destinyId, slot.Card, dropIndex);                

                history.EnqueueAction(unorderedCmd, false);

                RefreshGrid();
            }
        }
        
        #endregion       

        private void LoadInitialData(CardSet cardSet)
        {
            blueprintPreview.RefreshPreview(false);

            // Cards are added in list order without animation, so each index equals the CardSlots
            // count at that moment.
            for (int i = 0; i < cardSet.CardList.Count; i++)
            {
                AddCard(cardSet.CardList[i], i, false);
            }
        }

        private void DisposeSlot(CardCollectionSlotController slot)
        {
            Draggable draggable = slot.GetComponent<Draggable>();
            draggable.ParentOnDrag = null;
            // Removes the same id that AddCard added for this controller's set.
            draggable.AllowedDropAreaIds.Remove(string.Format(DROP_AREA_ID_FORMAT, cardSet.BlueprintId));

            UnsuscribeCard(slot);            
            slot.ClearPreview();
            slot.Dispose();
        }

        private void RequestAddCard()
        {
            // The add goes through history as a command for this set rather than creating a slot
            // here.
            ICommand cmd = CommandCatalog.AddCard(cardSet.Id);
            history.EnqueueAction(cmd, false);
        }

        private Vector2 GetCellSize(float cardSize, float cardAspect)
        {
            Vector2 newSize;

            // Wider-than-tall cards use cardSize as width, others as height. Example: size 64 and
            // aspect 0.7 give 44.8 by 64, before the slot prefab's extra space is added.
            if (cardAspect > 1)
            {
                newSize.x = cardSize;
                newSize.y = cardSize / cardAspect;
            }
            else
            {
                newSize.x = cardSize * cardAspect;
                newSize.y = cardSize;
            }

            newSize += cardCollectionSlotPrefab.GetExtraSpace();
            return newSize;
        }

        private int GetMaxHorizontalSlots(float gridWidth, float horizontalCellSize)
        {
            int slots = 0;
            float availableHorizontalSpace = gridWidth - gridLayout.padding.horizontal;
            // Starts from as many whole cells as fit, then drops one at a time until the leftover
            // width split over the gaps reaches minCardSpacing. Example: 410 free width and
            // 100-wide cells give 4 slots at 10/3 ≈ 3.3 per gap, below the default 6, so 3 slots
            // at 110/2 = 55 per gap.
            slots = Mathf.FloorToInt(availableHorizontalSpace / horizontalCellSize);

            float space = (availableHorizontalSpace - (slots * horizontalCellSize)) / (slots - 1);

            while (space < minCardSpacing && slots > 0)
            {
                slots--;
                space = GetFreeSpace(availableHorizontalSpace, slots, horizontalCellSize) / (slots - 1);
            }

            return slots;
        }

        private float GetFreeSpace(float availableHorizontalSpace, int horizontalSlots, float horizontalCellSize)
        {
            // Negative when more slots are asked for than fit.
            float occupiedSpace = horizontalSlots * horizontalCellSize;
            return availableHorizontalSpace - occupiedSpace;
        }

        private float GetHorizontalSpacing(float gridWidth, float horizontalCellSize)
        {
            int horizontalSlots = GetMaxHorizontalSlots(gridWidth, horizontalCellSize);
            float availableHorizontalSpace = gridWidth - gridLayout.padding.horizontal;
            // Spreads all leftover width evenly over the gaps so the row fills the grid; with 480
            // free width and four 100-wide cells each of the three gaps is 80/3 ≈ 26.7.
            return GetFreeSpace(availableHorizontalSpace, horizontalSlots, horizontalCellSize) / (horizontalSlots - 1);
        }
    }
}
