/*
 * Shows one card set as an editable table: a header row with a cell for each usable panel of the
 * set's blueprint format, and one pooled row per card. Initialize must run first, because it sets
 * CardSet, looks up the format by the set's BlueprintId, assigns drop-area ids and builds headers
 * and rows. User actions such as adding cards, editing the blueprint or dragging a row or header
 * become commands queued on the history manager instead of direct edits. The public update methods
 * then act on rows found by card id. Header order comes from each panel's SortOrder and is passed
 * to every row, so each row's cells line up with its column.
 */
using Atto;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using DG.Tweening;
using MaterialUI;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    public class DataModeTable : MonoBehaviour
    {
        /// <summary>
        /// The placeholder is filled with the card set's BlueprintId, so tables that share a
        /// blueprint get the same area ids; a blueprint id of 7 gives "data.header.7".
        /// </summary>
        private static readonly string HEADER_DROP_AREA_ID_FORMAT = "data.header.{0}";
        private static readonly string BODY_DROP_AREA_ID_FORMAT = "data.body.{0}";

        [Header("Prefabs")]
        [SerializeField] private DataModeHeaderCell headerCellPrefab = null;
        [SerializeField] private DataModeRowPlaceholder rowPrefab = null;
        [Header("References")]
        [SerializeField] private RectTransform headerContainer = null;
        [SerializeField] private VerticalLayoutGroup bodyContainer = null;
        [SerializeField] private ScrollRect contentRect = null;
        [SerializeField] private DropArea headerDropArea = null;
        [SerializeField] private DropArea bodyDropArea = null;
        [SerializeField] private RectTransform parentOnDrag = null;
        [SerializeField] private Button blueprintButton = null;
        [SerializeField] private Button newCardButton = null;
        [SerializeField] private MaterialInputField cardAmountInputField = null;

        private HistoryManager history = null;

        /// <summary>
        /// Starts as a no-op delegate, so OnCellFocusedHandler can call it when no listener has
        /// been attached.
        /// </summary>
        public DataModeRow.CellFocusDelegate OnCellFocused = a => { };
        public CardSet CardSet { get; private set; } = null;
        private CardFormat format = null;
        public List<DataModeHeaderCell> Headers { get; private set; } = null;
        /// <summary>
        /// Placeholders in display order; AddRow and MoveCard keep each list index equal to the
        /// sibling index under bodyContainer, and Row can be null, so most lookups check it first.
        /// </summary>
        private List<DataModeRowPlaceholder> rowList = null;

        private void Awake()
        {
            // Fetched in Awake so it exists before the button handlers and drag handlers enqueue
            // commands.
            history = Core.Get<HistoryManager>();

            // Preparing data structures to handle the table data
            Headers = new List<DataModeHeaderCell>();
            rowList = new List<DataModeRowPlaceholder>();
        }

        private void Start()
        {
            blueprintButton.onClick.AddListener(RequestEditFormat);
            newCardButton.onClick.AddListener(RequestAddCard);
            
            // Corrects the amount when editing ends, so RequestAddCard normally sees a value of at
            // least 1.
            cardAmountInputField.inputField.onEndEdit.AddListener(SanitizeNewCardAmountInput);
        }

        /// <summary>
        /// Returns the root height needed to fit cardCount rows: the current root height minus the
        /// current body height, plus padding, the gaps between rows and one row height per card.
        /// Root 500, body 300, padding 20, spacing 4, row 40 and 3 cards give 500 - 300 + 20 + 8 +
        /// 120 = 348.
        /// </summary>
        public float GetPreferredHeight(int cardCount)
        {
            // Calculate preferred height
            var bodyRect = bodyContainer.transform as RectTransform;
            var rowRect = rowPrefab.transform as RectTransform;
            // There are n - 1 gaps between n rows, and the Max keeps the spacing at 0 rather than
            // negative when there are no cards.
            var spacing = bodyContainer.spacing * Mathf.Max(0, cardCount - 1);
            var padding = bodyContainer.padding.vertical;
            var rowHeight = rowRect.rect.height * cardCount;

            var bodyHeight = padding + spacing + rowHeight;
            var relativeHeight = bodyRect.rect.height;

            var rootRect = transform as RectTransform;
            var newHeight = rootRect.rect.height - relativeHeight;
            newHeight += bodyHeight;
            
            return newHeight;
        }

        /// <summary>
        /// Must run before the other table methods, because format, CardSet and the drop-area ids
        /// used by AddRow and AddHeaderCell are set here.
        /// </summary>
        public void Initialize(CardSet cardSet)
        {
            // Create object pools
            ObjectPool.CreatePool<DataModeRowPlaceholder>(rowPrefab, 10);
            ObjectPool.CreatePool<DataModeHeaderCell>(headerCellPrefab, 20);

            // Set values
            CardSet = cardSet;
            // The format must exist, because the header code reads it without a null check.
            format = Core.Get<ProjectManager>().Formats.Find(x => { return x.Id == cardSet.BlueprintId; });

            headerDropArea.AreaId = string.Format(HEADER_DROP_AREA_ID_FORMAT, CardSet.BlueprintId);
            bodyDropArea.AreaId = string.Format(BODY_DROP_AREA_ID_FORMAT, CardSet.BlueprintId);

            LoadInitialData();
        }

        /// <summary>
        /// Scans each placeholder that has a row and asks the row's child Draggable whether it is
        /// being dragged; each row is expected to contain one.
        /// </summary>
        public bool IsDraggingAnyRow()
        {
            for (int i = 0; i < rowList.Count; i++)
            {
                if (rowList[i].Row != null && rowList[i].Row.GetComponentInChildren<Draggable>().IsDragging())
                {
                    return true;
                }
            }

            return false;
        }

        public void Dispose()
        {
            // While any row is mid-drag, the call returns at once and leaves every header and row
            // in place.
            if (IsDraggingAnyRow())
            {
                return;
            }

            // Each header cell has its drag handler removed and goes back to the pool before it
            // leaves the list.
            while (Headers.Count > 0)
            {
                var item = Headers[Headers.Count - 1];
                DisposeHeaderCell(item);

                Headers.RemoveAt(Headers.Count - 1);
            }

            // Remove all remaining rows from the table
            while (rowList.Count > 0)
            {
                // DisposeRow removes the row through UnsuscribeRow, so the list shrinks on each
                // pass and the loop ends.
                DisposeRow(rowList.Count - 1);
            }
        }

        /// <summary>
        /// Rebuilds the header from the current format while reusing cells: matching cells are
        /// re-added, new panels get new cells, leftover cells are recycled, and the result is then
        /// sorted.
        /// </summary>
        public void RefreshHeader()
        {
            var copy = new List<DataModeHeaderCell>(Headers);

            // Remove headers
            while (Headers.Count > 0)
            {
                var item = Headers[Headers.Count - 1];
                Headers.RemoveAt(Headers.Count - 1);
                // Detaching every cell lets the matched ones be re-parented in the format's
                // iteration order; cells with no match stay detached until they are recycled
                // below.
                item.transform.SetParent(null);
            }

            // Add headers
            var panelEntries = format.GetLayerPanelsList();
            foreach (LayerPanelsEntry panelEntry in panelEntries)
            {
                foreach (var panel in panelEntry.Panels)
                {
                    if (IsValidPanel(panel))
                    {
                        // Matches by panel Id, so a replaced panel object with the same Id keeps
                        // its cell. Removing each match from copy leaves only stale cells at the
                        // end.
                        int index = copy.FindIndex(x => { return x.Panel.Id == panel.Id; });
                        if (index > -1)
                        {
                            copy[index].UpdatePanelName(panel.PanelName);
                            Headers.Add(copy[index]);
                            copy[index].transform.SetParent(headerContainer);
                            copy.RemoveAt(index);
                        }
                        else
                        {
                            AddHeaderCell(panel);
                        }
                    }
                }
            }

            // Remove remaining old headers
            while (copy.Count > 0)
            {
                var item = copy[copy.Count - 1];
                DisposeHeaderCell(item);

                copy.RemoveAt(copy.Count - 1);
            }

            // The final order comes from SortOrder, not from the order of the loop above.
            RefreshHeadersSort();
        }

        public void RefreshAllRows()
        {
            foreach (var rowPlaceholder in rowList)
            {
                if (rowPlaceholder.Row != null)
                {
                    rowPlaceholder.Row.Refresh(Headers);
                }
            }
        }

        public void InitializeCard(CardInfo card, CardInfo newCard)
        {
            // A card that has no row in this table is ignored.
            var rowPlaceholder = rowList.Find(x => { return x.Row != null && x.Row.Card.Id == card.Id; });
            if (rowPlaceholder != null)
            {
                // Finds the row by the old card's Id and binds it to newCard.
                rowPlaceholder.Row.Setup(newCard, Headers);
            }
        }

        public void RefreshCardAmount(CardInfo card, int amount)
        {
            var rowPlaceholder = rowList.Find(x => { return x.Row != null && x.Row.Card.Id == card.Id; });
            if (rowPlaceholder != null)
            {
                rowPlaceholder.Row.RefreshAmount(amount);
            }
        }

        /// <summary>
        /// Re-sorts every header by SortOrder and reorders every row's cells to match.
        /// </summary>
        public void ChangeHeaderOrder(FormatPanel resortOrigin)
        {
            RefreshHeadersSort();
        }

        public void UpdatePanelName(FormatPanel panel, string newName)
        {
            // Matches by reference, unlike RefreshHeader, which matches by Id.
            var header = Headers.Find(x => { return x.Panel == panel; });
            if (header != null)
            {
                header.UpdatePanelName(newName);
            }
        }

        public void UpdatePanelContent(CardInfo card, CardPanel panel, IPanelContent content)
        {
            var rowPlaceholder = rowList.Find(x => { return x.Row != null && x.Row.Card.Id == card.Id; });
            if (rowPlaceholder != null)
            {
                rowPlaceholder.Row.UpdatePanel(panel, content);
            }
        }

        public void AddRow(CardInfo card)
        {
            // Appends at the end, because the index equals the current count.
            AddRow(card, rowList.Count);
        }

        public void AddRow(CardInfo card, int index)
        {
            // Only add cards from this card set
            if (card.CardSetId == CardSet.Id)
            {
                // Create new row
                var item = ObjectPoolExtensions.Spawn<DataModeRowPlaceholder>(rowPrefab, bodyContainer.transform);
                item.transform.localScale = Vector3.one;
                item.transform.localRotation = Quaternion.identity;
                // Matches the position that SubscribeRow inserts at, which keeps list order and
                // layout order the same.
                item.transform.SetSiblingIndex(index);

                // Assign allowed drop areas
                item.AllowedDropAreaIds.Add(string.Format(BODY_DROP_AREA_ID_FORMAT, CardSet.BlueprintId));
                
                // rowList.Insert throws if index is greater than the current row count.
                SubscribeRow(item, index);
                item.Setup(card, this);
            }
        }

        /// <summary>
        /// Attaches the row's focus and end-drag events to this table, sets up dragging and inserts
        /// the row at newIndex; UnsuscribeRow undoes each of these steps.
        /// </summary>
        public void SubscribeRow(DataModeRowPlaceholder row, int newIndex)
        {
            row.OnCellFocused += OnCellFocusedHandler;
            row.OnEndDragEvent += RequestCardMove;

            row.SetupDraggable();

            rowList.Insert(newIndex, row);
        }

        public void UnsuscribeRow(DataModeRowPlaceholder row)
        {
            row.OnCellFocused -= OnCellFocusedHandler;
            row.OnEndDragEvent -= RequestCardMove;

            row.DisposeDraggable();

            rowList.Remove(row);
        }

        public void RemoveCard(CardInfo card)
        {
            // Reads x.Card instead of x.Row.Card, so a placeholder with no row can still match.
            var index = rowList.FindIndex(x => { return x.Card.Id == card.Id; });
            if (index > -1)
            {
                DisposeRow(index);
            }
        }

        public void MoveCard(CardInfo cardA, int newIndex)
        {
            var index = rowList.FindIndex(x => { return x.Card.Id == cardA.Id; });
            if (index >= 0)
            {
                // Also moves the row when the list index is already right but the sibling index
                // differs. For example, index 2, newIndex 2 and sibling 3 cause a reinsert and
                // SetSiblingIndex(2).
                if (index != newIndex || rowList[index].transform.GetSiblingIndex() != newIndex)
                {
                    var item = rowList[index];
                    rowList.RemoveAt(index);
                    // newIndex applies to the list after removal, so moving from 1 to 4 places the
                    // row fifth.
                    rowList.Insert(newIndex, item);
                    item.transform.SetSiblingIndex(newIndex);
                }
            }
        }

        public void RefreshPanelIsEnabled(CardInfo card, CardPanel panel, bool isEnabled)
        {
            var rowPlaceholder = rowList.Find(x => { return x.Row != null && x.Row.Card.Id == card.Id; });
            if (rowPlaceholder != null)
            {
                rowPlaceholder.Row.RefreshPanelIsEnabled(panel, isEnabled);
            }
        }

        private void LoadInitialData()
        {
            // Clean old headers
            while (Headers.Count > 0)
            {
                // Destroyed outright rather than returned to the pool.
                Destroy(Headers[Headers.Count - 1].gameObject);
                Headers.RemoveAt(Headers.Count - 1);
            }

            // Create headers
            var panelEntries = format.GetLayerPanelsList();
            foreach (LayerPanelsEntry panelEntry in panelEntries)
            {
                foreach (var panel in panelEntry.Panels)
                {
                    if (IsValidPanel(panel))
                    {
                        AddHeaderCell(panel);
                    }
                }
            }

            RefreshHeadersSort();

            // Clean old rows
            while (rowList.Count > 0)
            {
                // Same as for headers: destroyed rather than recycled.
                Destroy(rowList[rowList.Count - 1].gameObject);
                rowList.RemoveAt(rowList.Count - 1);
            }

            // Create rows
            foreach (var card in CardSet.CardList)
            {
                AddRow(card);
            }
        }

        /// <summary>
        /// Queues one grouped command holding one AddCard per requested card, so the batch goes
        /// into history as a single action. Text that is not a number does nothing, and 0 gives an
        /// empty group.
        /// </summary>
        public void RequestAddCard()
        {
            // If the input can be parsed to int
            var success = int.TryParse(cardAmountInputField.inputText.text, out int amount);
            if (success)
            {
                // Prepare action
                var actions = new List<ICommand>();
                for (int i = 0; i < amount; i++)
                {
                    actions.Add(CommandCatalog.AddCard(CardSet.Id));
                }
                var action = CommandCatalog.GetGroupedCommand(actions.ToArray());

                // Enqueue action
                history.EnqueueAction(action, false);
            }
        }

        /// <summary>
        /// Reverses what AddRow set up: clears ParentOnDrag, removes the body drop-area id,
        /// detaches events and takes the row out of rowList, then lets the placeholder dispose
        /// itself.
        /// </summary>
        private void DisposeRow(int rowIndex)
        {
            var cachedRow = rowList[rowIndex];

            cachedRow.ParentOnDrag = null;
            cachedRow.AllowedDropAreaIds.Remove(string.Format(BODY_DROP_AREA_ID_FORMAT, CardSet.BlueprintId));

            UnsuscribeRow(cachedRow);
            cachedRow.Dispose();
        }

        /// <summary>
        /// Raises numbers below 1 to 1, so "-3" becomes "1". Text that is not a number is left as
        /// it is.
        /// </summary>
        private void SanitizeNewCardAmountInput(string value)
        {
            // If the input can be parsed to int and it is lower than 1
            var success = int.TryParse(value, out int amount);
            if (success && amount < 1)
            {
                // Since amount is below 1 here, this always gives 1.
                amount = Mathf.Max(amount, 1);
                cardAmountInputField.inputField.text = amount.ToString();
            }
        }

        private void AddHeaderCell(FormatPanel panel)
        {
            var item = ObjectPoolExtensions.Spawn<DataModeHeaderCell>(headerCellPrefab, headerContainer);
            item.transform.localScale = Vector3.one;
            // Sets world rotation, whereas AddRow sets local rotation.
            item.transform.rotation = Quaternion.identity;
            item.Setup(panel, format);
            Headers.Add(item);

            // Set up draggable component if it exists
            var draggable = item.GetComponentInChildren<Draggable>();
            // The Draggable is optional; a header without one cannot be dragged, and
            // DisposeHeaderCell handles that case too.
            if (draggable != null)
            {
                draggable.AllowedDropAreaIds.Add(string.Format(HEADER_DROP_AREA_ID_FORMAT, CardSet.BlueprintId));
                draggable.OnEndDragEvent += RequestHeaderMove;
            }
        }

        private void DisposeHeaderCell(DataModeHeaderCell cell)
        {
            var draggable = cell.GetComponentInChildren<Draggable>();
            if (draggable != null)
            {
                draggable.AllowedDropAreaIds.Remove(string.Format(HEADER_DROP_AREA_ID_FORMAT, CardSet.BlueprintId));
                draggable.OnEndDragEvent -= RequestHeaderMove;
            }

            // Sends the cell back to the pool created in Initialize.
            cell.Recycle();
        }

        /// <summary>
        /// Sorts by SortOrder, sets the sibling indices to match, then asks each row to reorder its
        /// cells by the new header order so columns stay aligned.
        /// </summary>
        private void RefreshHeadersSort()
        {
            Headers.Sort((a, b) =>
            {
                return a.Panel.SortOrder.CompareTo(b.Panel.SortOrder);
            });

            for (int i = 0; i < Headers.Count; i++)
            {
                Headers[i].transform.SetSiblingIndex(i);
            }

            foreach (var rowPlaceholder in rowList)
            {
                if (rowPlaceholder.Row != null)
                {
                    rowPlaceholder.Row.ReorderCells(Headers);
                }
            }
        }

        private bool IsValidPanel(FormatPanel panel)
        {
            // A column exists only for leaf, unlocked panels whose content is text, an image or a
            // scan code.
            return panel.IsLeaf && !panel.IsLocked && (panel.PanelContentFormat.PanelType == PanelType.Text || panel.PanelContentFormat.PanelType == PanelType.Image || panel.PanelContentFormat.PanelType == PanelType.ScanCode);
        }

        private void RequestEditFormat()
        {
            var init = CommandCatalog.InitializeFormat(format);
            var show = CommandCatalog.ShowScreen(ScreenType.SplitFormat);
            // Grouped so that setting up the format and showing the split-format screen go into
            // history as one action.
            var initShow = CommandCatalog.GetGroupedCommand(init, show);
            history.EnqueueAction(initShow, false);
        }

        /// <summary>
        /// Handles the end of a row drag. The target set comes from the table that owns the drop
        /// area, so a drop into another set's table counts as a move even at the same index.
        /// </summary>
        private void RequestCardMove(Draggable draggable, DropArea originalArea, DropArea dropArea, int originalIndex, int index)
        {
            var draggedRow = draggable.GetComponentInParent<DataModeRow>();
            var originalSet = draggedRow.Card.CardSetId;
            var targetSet = dropArea.GetComponentInParent<DataModeTable>().CardSet.Id;
            if (originalIndex != index || originalSet != targetSet)
            {
                var action = CommandCatalog.MoveCard(draggable.gameObject, originalArea.gameObject, dropArea.gameObject, originalSet, targetSet, draggedRow.Card, index);
                history.EnqueueAction(action, false);
                // The rows are refreshed after every queued move.
                RefreshAllRows();
            }
        }

        /// <summary>
        /// Turns a header drop into a SortOrder change: the dragged header takes the SortOrder of
        /// the header now at the drop index, or 0 at index 0. A drop at index 2 where that header
        /// has SortOrder 5 sends 5.
        /// </summary>
        private void RequestHeaderMove(Draggable draggable, DropArea originalArea, DropArea dropArea, int originalIndex, int index)
        {
            if (originalIndex != index)
            {
                var header = draggable.GetComponentInParent<DataModeHeaderCell>();
                var targetValue = 0;
                if (index > 0)
                {
                    targetValue = Headers[index].Panel.SortOrder;
                }
                // No command is sent if the dragged header already has the target SortOrder.
                if (header.Panel.SortOrder != targetValue)
                {
                    var action = CommandCatalog.ChangePanelSortOrder(format.Id, header.Panel.Id, targetValue);
                    history.EnqueueAction(action, false);
                }
            }
        }

        /// <summary>
        /// Scrolls so the focused cell is centred only when it lies completely outside the
        /// viewport; a cell that is partly visible causes no scroll. In both cases OnCellFocused is
        /// then called.
        /// </summary>
        private void OnCellFocusedHandler(DataModeCell cell)
        {
            var view = contentRect.viewport.transform as RectTransform;
            var viewBounds = new Bounds(view.rect.center, view.rect.size);

            var target = cell.transform as RectTransform;
            // Converted into the viewport's local space so both bounds are compared in the same
            // coordinates.
            var targetBounds = target.TransformBoundsTo(view);

            // If the element is not contained in the bounds of the view
            if (targetBounds.max.x < viewBounds.min.x ||
                targetBounds.max.y < viewBounds.min.y ||
                targetBounds.min.x > viewBounds.max.x ||
                targetBounds.min.y > viewBounds.max.y)
            {
                // Tween the scroll to the center of the cell
                contentRect.DONormalizedPos(contentRect.GetNormalizedCenterPosition(target), 0.4f);
            }

            OnCellFocused(cell);
        }
    }
}
