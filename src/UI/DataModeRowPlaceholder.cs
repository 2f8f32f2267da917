/*
 * Holds one card's slot in the table and spawns a pooled DataModeRow into it only while the slot
 * is visible inside the topmost canvas. It recycles the row when the slot leaves view. LateUpdate
 * checks visibility each frame and switches between Load and Unload, but a row being dragged stays
 * loaded. Load and Unload also attach and detach the row's focus event and Draggable settings, so
 * ParentOnDrag, AllowedDropAreaIds and OnEndDragEvent must be set before a row loads.
 */
using Atto;
using CardCreator.Models;
using CardCreator.Utils;
using MaterialUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CardCreator.UI {
    public class DataModeRowPlaceholder : MonoBehaviour {
        public DataModeRow.CellFocusDelegate OnCellFocused = (a) => { };
        public Draggable.EndDragDelegate OnEndDragEvent = (a, b, c, d, e) => { };

        public DataModeRow Row { get; private set; }
        public CardInfo Card { get; private set; }

        public RectTransform ParentOnDrag;
        public List<string> AllowedDropAreaIds;

        [SerializeField]
        private DataModeRow rowPrefab;

        private RectTransform rectTransform;
        private bool isVisible = false;
        private Canvas topmostCanvas;
        private DataModeTable table;

        private void LateUpdate() {
            if (isVisible) {
                // While the row's Draggable is dragging, this returns with isVisible still true,
                // so the check repeats each frame until the drag ends.
                if (!RectTransformExtensions.IsVisible(rectTransform, topmostCanvas.transform as RectTransform)) {
                    if (Row.GetComponentInChildren<Draggable>().IsDragging()) {
                        return;
                    }

                    Unload();
                    isVisible = false;
                }
            } else {
                if (RectTransformExtensions.IsVisible(rectTransform, topmostCanvas.transform as RectTransform)) {
                    Load();
                    isVisible = true;
                }
            }
        }

        public void Setup(CardInfo card, DataModeTable table) {
            rectTransform = GetComponent<RectTransform>();
            ObjectPool.CreatePool(rowPrefab, 5);

            this.table = table;
            Card = card;
            topmostCanvas = Atto.TransformExtensions.GetFarthestComponentTowardsRoot<Canvas>(transform);

            if (RectTransformExtensions.IsVisible(rectTransform, topmostCanvas.transform as RectTransform)) {
                Load();
                isVisible = true;
            } else {
                isVisible = false;
            }
        }

        public void Dispose() {
            if (Row != null) {
                // A row being dragged blocks disposal: the method returns without unloading the
                // row or recycling the placeholder.
                if (Row.GetComponentInChildren<Draggable>().IsDragging()) {
                    return;
                }

                Unload();
            }

            this.Recycle();
        }

        public void SetupDraggable() {
            if (Row == null) {
                return;
            }

            var draggable = Row.GetComponentInChildren<Draggable>();
            if (draggable != null) {
                draggable.ParentOnDrag = ParentOnDrag;
                draggable.ItemTransform = rectTransform;
                // Drop area ids are appended, not replaced; DisposeDraggable clears them when the
                // row unloads.
                foreach (var z in AllowedDropAreaIds) {
                    draggable.AllowedDropAreaIds.Add(z);
                }
                draggable.OnEndDragEvent += OnEndDragEvent;
            }
        }

        public void DisposeDraggable() {
            if (Row == null) {
                return;
            }

            var draggable = Row.GetComponentInChildren<Draggable>();
            if (draggable != null) {
                draggable.ParentOnDrag = null;
                draggable.ItemTransform = null;
                draggable.AllowedDropAreaIds.Clear();
                draggable.ClearEvents();
            }
        }

        private void Load() {
            Row = rowPrefab.Spawn(transform);
            Row.transform.localScale = Vector3.one;
            Row.transform.localRotation = Quaternion.identity;

            Row.Setup(Card, table.Headers);
            // Combining copies the placeholder's current OnCellFocused, so a delegate assigned to
            // it later does not reach a row that is already loaded.
            Row.OnCellFocused += OnCellFocused;
            // Row must be assigned before this call, because SetupDraggable returns early when Row
            // is null.
            SetupDraggable();
        }

        private void Unload() {
            Row.OnCellFocused -= OnCellFocused;
            DisposeDraggable();
            Row.Dispose();
            // Clearing Row lets SetupDraggable, DisposeDraggable and Dispose tell that no row is
            // loaded.
            Row = null;
        }
    }
}
