/*
 * Positions, sizes and shows or hides a card's cut guide crosses every frame, driven by the export
 * manager's print settings. Each Update applies cross length and offset to all guides, then picks
 * the visible crosses: none, all, or in the external mode only those on the sheet's outer edges,
 * found from the card's grid index. The preview controller's static rotation events set a flag
 * that hides every guide while the sheet turns. When the turn ends, the guides are force-hidden
 * and then recomputed.
 */
namespace CardCreator.UI {

    // Shows the cut guide crosses of a card and hides them while the sheet rotates.

    using CardCreator.Logic;
    using CardCreator.Models;
    using UnityEngine;

    public class CutGuidesController: MonoBehaviour {

        [SerializeField]
        CardExportView cardView;

        [SerializeField]
        CutGuideController[] guides;

        /// <summary>
        /// Holds the mode last applied by DoUpdateGuides (None, All or Custom). It is also set to
        /// None when the card index is out of range.
        /// </summary>
        public CutGuideType guidesType = CutGuideType.All;

        private ExportManager exportManager;
        private ExportPreviewController previewController;

        private bool rotatingSheet;

        #region Unity

        private void Awake() {
            exportManager = Atto.Core.Get<ExportManager>();
        }

        private void Update() {
            // Runs every frame, so changes to print settings or cross sizes show up without any
            // event.
            Refresh();
        }

        private void OnEnable() {
            // Subscribing here and unsubscribing in OnDisable means a disabled guide set ignores
            // the static rotation events.
            SubscribeEvents();
        }

        private void OnDisable() {
            UnsubscribeEvents();
        }

        #endregion

        public void ForceShow() {
            foreach(var g in guides) {
                g.ForceShow();
            }
        }

        public void ForceHide() {
            foreach (var g in guides) {
                g.ForceHide();
            }
        }

        #region private

        private void SubscribeEvents() {
            ExportPreviewController.OnSheetRotationStart += OnSheetRotationStart;
            ExportPreviewController.OnSheetRotationEnd += OnSheetRotationEnd;
        }

        private void UnsubscribeEvents() {
            ExportPreviewController.OnSheetRotationStart -= OnSheetRotationStart;
            ExportPreviewController.OnSheetRotationEnd -= OnSheetRotationEnd;
        }

        private void Refresh() {
            // Size and offset are still applied during rotation; only visibility is held back.
            UpdateSize();
            UpdateOffset();
            UpdateGuides();
        }

        private void UpdateGuides() {
            if (rotatingSheet) {
                foreach (var g in guides) {
                    g.Hide();
                }
            } else {
                DoUpdateGuides();
            }
        }



        /// <summary>
        /// force chooses ForceShow/ForceHide over Show/Hide on each guide. The mode is read from
        /// the print settings on every call.
        /// </summary>
        private void DoUpdateGuides(bool force = false) {
            GuidesType guideType = exportManager.PrintSettings.GuideType;
            switch(guideType) {
                case GuidesType.None:
                    guidesType = CutGuideType.None;
                    foreach (var g in guides) {
                        if(force) {
                            g.ForceHide();
                        } else {
                            g.Hide();
                        }
                    }
                    break;
                case GuidesType.Complete:
                    guidesType = CutGuideType.All;
                    foreach (var g in guides) {
                        if (force) {
                            g.ForceShow();
                        } else {
                            g.Show();
                        }
                    }
                    break;
                case GuidesType.External:
                    guidesType = CutGuideType.Custom;
                    UpdateGuidesTypeExternal(force);
                    break;
            }
        }

        /// <summary>
        /// The grid is row-major: x = index % columns and y = index / columns. The first row shows
        /// crosses 0–1, the last column 2–3, the last row 4–5 and the first column 6–7. Example on
        /// a 3×3 sheet: index 0 gives x 0, y 0 and shows 0, 1, 6, 7. Index 4 is the centre and
        /// shows none. Index 5 gives x 2, y 1 and shows 2 and 3.
        /// </summary>
        private void UpdateGuidesTypeExternal(bool force) {
            int index = cardView.cardViewIndex;
            // An out-of-range index sets the mode to None and returns without touching any guide.
            if(index < 0 || index > exportManager.GetMaxCardsPerSheet(cardView.Page)) {
                guidesType = CutGuideType.None;
                return;
            }

            // There is one slot per cross, and the loop below reads guides[0] to guides[7].
            bool[] showCross = new bool[8];
            int maxHorizontalCards = exportManager.GetMaxHorizontalCards(cardView.Page);
            int maxVerticalCards = exportManager.GetMaxVerticalCards(cardView.Page);

            int x = index % maxHorizontalCards;
            int y = index / maxHorizontalCards;

            if(y == 0) {
                showCross[0] = showCross[1] = true;
            }

            if(y == maxVerticalCards - 1) {
                showCross[4] = showCross[5] = true;
            }

            if (x == 0) {
                showCross[6] = showCross[7] = true;
            }

            if (x == maxHorizontalCards - 1) {
                showCross[2] = showCross[3] = true;
            }

            // Every cross is explicitly shown or hidden, so crosses left over from an earlier
            // position are cleared.
            for(int i = 0; i < 8; i++) {
                if(showCross[i]) {
                    if(force) {
                        guides[i].ForceShow();
                    } else {
                        guides[i].Show();
                    }
                } else {
                    if(force) {
                        guides[i].ForceHide();
                    } else {
                        guides[i].Hide();
                    }
                }
            }
        }

        private void UpdateSize() {
            foreach(var g in guides) {
                g.UpdateSize(exportManager.CrossLength());
            }
        }

        private void UpdateOffset() {
            foreach (var g in guides) {
                g.UpdateOffset(exportManager.CrossOffset());
            }
        }

        private void OnSheetRotationStart() {
            rotatingSheet = true;
        }

        private void OnSheetRotationEnd() {
            rotatingSheet = false;
            // Force-hiding first wipes the state the guides held during the turn; the mode is then
            // reapplied without force.
            ForceHide();
            DoUpdateGuides();
        }

        public enum CutGuideType {
            None,
            All,
            Custom
        }

        #endregion

    }
}
