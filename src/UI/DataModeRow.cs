/*
 * Lays out one card as a row: an amount field plus one pooled DataModeCell for each header whose
 * format panel exists on the card, in header order. Setup loads the cells. Refresh and
 * ReorderCells rebuild the order from a new header list by detaching every cell, reattaching the
 * matching ones and recycling the rest. Model changes arrive through RefreshAmount, UpdatePanel
 * and RefreshPanelIsEnabled, while user edits leave as commands on the HistoryManager, and cell
 * focus events are passed on through OnCellFocused.
 */
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Utils;
using MaterialUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI {
    public class DataModeRow : MonoBehaviour {
        public delegate void CellFocusDelegate(DataModeCell cell);

        public CellFocusDelegate OnCellFocused = (a) => { };

        public CardInfo Card { get; private set; }

        [SerializeField, Header("Prefabs")]
        private DataModeCell cellPrefab;

        [SerializeField, Header("References")]
        private MaterialInputField amountInputField;

        [SerializeField]
        private RectTransform cellsContainer;

        private HistoryManager historyManager;
        /// <summary>
        /// Cells in the order they sit in cellsContainer, which follows the header order.
        /// </summary>
        private List<DataModeCell> cellList = new List<DataModeCell>(); 
        /// <summary>
        /// Amount last shown from the model; an entered amount equal to it sends no command.
        /// </summary>
        private int lastAmount;

        private void Awake() {
            historyManager = Atto.Core.Get<HistoryManager>();
            amountInputField.inputField.onEndEdit.AddListener(RequestUpdateAmount);
        }

        public void Setup(CardInfo card, List<DataModeHeaderCell> headerList) {
            // The pool is created before any cell is spawned from cellPrefab in LoadInitialData.
            ObjectPool.CreatePool(cellPrefab, 20);

            Card = card;
            LoadInitialData(card, headerList);
        }

        public void Dispose() {
            // Removing from the end keeps indexes valid; DisposeCell unsubscribes the focus
            // handler before the cell goes back to the pool.
            while (cellList.Count > 0) {
                DisposeCell(cellList[cellList.Count - 1]);
                cellList.RemoveAt(cellList.Count - 1);
            }

            this.Recycle();
        }

        public void Refresh(List<DataModeHeaderCell> headerList) {
            RefreshAmount(Card.Amount);
            
            // The copy keeps every cell reachable while cellList is emptied and rebuilt.
            var cellListCopy = new List<DataModeCell>(cellList);
            while (cellList.Count > 0) {
                var castCell = cellList[cellList.Count - 1];
                cellList.RemoveAt(cellList.Count - 1);

                // Detaching first lets each reattached cell land at the end of cellsContainer, so
                // the final sibling order matches the header order.
                castCell.transform.SetParent(null);
            }

            foreach (var header in headerList) {
                // Cells match headers by format panel id. Example: cells for panels A, B and C
                // with headers C, A, D, where the card has D, give cells C, A and a new D; B stays
                // in the copy and is recycled below.
                var index = cellListCopy.FindIndex(x => x.Panel.FormatPanelId == header.Panel.Id);

                if (index > -1) {
                    cellList.Add(cellListCopy[index]);
                    cellListCopy[index].transform.SetParent(cellsContainer);
                    cellListCopy.RemoveAt(index);
                }
                else {
                    // A header with no matching cell gets a new one, unless the card has no such
                    // panel.
                    var panel = Card.FindPanel(x => x.FormatPanelId == header.Panel.Id);
                    if (panel != null) {
                        AddCell(panel);
                    }
                }
            }

            // Whatever is left matched no header and goes back to the pool.
            while (cellListCopy.Count > 0) {
                DisposeCell(cellListCopy[cellListCopy.Count - 1]);
                cellListCopy.RemoveAt(cellListCopy.Count - 1);
            }
        }

        public void RefreshAmount(int value) {
            lastAmount = value;
            amountInputField.inputField.text = value.ToString();
        }

        public void UpdatePanel(CardPanel panel, IPanelContent content) {
            // Matches the panel by reference, whereas RefreshPanelIsEnabled matches it by Id.
            var cast = cellList.Find(x => x.Panel == panel);
            if (cast != null) {
                cast.UpdateValue(content);
            }
        }

        public void RefreshPanelIsEnabled(CardPanel panel, bool value) {
            var cell = cellList.Find(x => x.Panel.Id == panel.Id);
            if (cell != null) {
                cell.RefreshPanelIsEnabled(value);
            }
        }

        public void ReorderCells(List<DataModeHeaderCell> headers) {
            var cellListCopy = new List<DataModeCell>(cellList);

            while (cellList.Count > 0) {
                var castCell = cellList[cellList.Count - 1];
                castCell.transform.SetParent(null);
                cellList.RemoveAt(cellList.Count - 1);
            }

            for (int i = 0; i < headers.Count; ++i) {
                // Same matching as Refresh, but a header with no cell gets none here, so existing
                // cells are only kept and reordered.
                var index = cellListCopy.FindIndex(x => x.Panel.FormatPanelId == headers[i].Panel.Id);
                if (index > -1) {
                    cellList.Add(cellListCopy[index]);
                    cellListCopy[index].transform.SetParent(cellsContainer);
                    cellListCopy.RemoveAt(index);
                }
            }

            while (cellListCopy.Count > 0) {
                DisposeCell(cellListCopy[cellListCopy.Count - 1]);
                cellListCopy.RemoveAt(cellListCopy.Count - 1);
            }
        }

        public void RequestRemove() {
            historyManager.EnqueueAction(CommandCatalog.RemoveCard(Card));
        }

        private void LoadInitialData(CardInfo card, List<DataModeHeaderCell> headerList) {
            RefreshAmount(card.Amount);

            // Any cells already in the list are recycled before loading, so calling Setup again
            // does not duplicate them.
            while (cellList.Count > 0) {
                DisposeCell(cellList[cellList.Count - 1]);
                cellList.RemoveAt(cellList.Count - 1);
            }

            foreach (var header in headerList) {
                // A header whose format panel the card lacks produces no cell.
                var panel = card.FindPanel(x => x.FormatPanelId == header.Panel.Id);
                
                if (panel != null) {
                    AddCell(panel);
                }
            }
        }

        private void AddCell(CardPanel panel) {
            var cell = cellPrefab.Spawn(cellsContainer);
            // Scale and rotation are reset after spawning so the cell sits at identity inside the
            // container.
            cell.transform.localScale = Vector3.one;
            cell.transform.localRotation = Quaternion.identity;
            cell.Setup(panel);

            cell.OnFocus += OnCellFocusedEvent;
            cellList.Add(cell);
        }

        private void DisposeCell(DataModeCell cell) {
            cell.OnFocus -= OnCellFocusedEvent;
            cell.Recycle();
        }

        private void OnCellFocusedEvent(DataModeCell cell) {
            OnCellFocused(cell);
        }

        private void RequestUpdateAmount(string amountString) {
            int amount;
            // Example: with lastAmount 3, "5" enqueues an update to 5, while "3", "-1" or "abc"
            // send nothing and reset the field to Card.Amount. lastAmount itself changes only
            // through RefreshAmount.
            if (int.TryParse(amountString, out amount) && amount >= 0 && amount != lastAmount) {
                historyManager.EnqueueAction(CommandCatalog.UpdateCardAmount(Card.Id, amount));
            } else {
                amountInputField.inputField.text = Card.Amount.ToString();
            }
        }
    }
}
