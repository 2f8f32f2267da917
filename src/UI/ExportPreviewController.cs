/*
 * Renders a paged preview of the export sheet: a grid of pooled card views, page buttons, a
 * localized page header and a sheet scaled to fit its panel. Refresh is the single rebuild path,
 * and it runs on enable, on page clicks, on export events and partway through a rotation. It
 * clamps the page, sizes the grid and the sheet, updates the buttons and header, then reuses or
 * respawns the card views. RotateSheetTween animates a quarter turn and wraps it in the static
 * rotation events that cut guide controllers listen to.
 */
namespace CardCreator.UI {
    using CardCreator.Logic;
    using CardCreator.Models;
    using CardCreator.Utils;
    using DG.Tweening;
    using I2.Loc;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class ExportPreviewController : MonoBehaviour {

        /// <summary>
        /// Placeholder names in the localized pagination text, filled in by RefreshHeader.
        /// </summary>
        public static readonly string CURRENT_PAGE_TAG = "CURRENT";
        public static readonly string TOTAL_PAGE_TAG = "TOTAL";

        /// <summary>
        /// These are static so listeners can subscribe without a reference to this instance. Start
        /// fires before the rotation sequence begins, and end fires when it completes.
        /// </summary>
        public static EventX
            OnSheetRotationStart = new EventX("event"),
            OnSheetRotationEnd = new EventX("event");

        #region Inspector

        [Header("Prefabs")]
        [SerializeField] CardExportView cardPrefab;

        [Header("References")]
        [SerializeField] OutputScreenView controller;

        [Header("UI References")]
        [SerializeField] MaterialUI.MaterialButton nextButton;
        [SerializeField] MaterialUI.MaterialButton previousButton;
        [SerializeField] LayoutElement sheetLayout;
        [SerializeField] RectTransform backgroundRect;
        [SerializeField] RectTransform sheetRect;
        [SerializeField] RectTransform sheetPanelRect;
        [SerializeField] GridLayoutGroup grid;
        [SerializeField] Text pageNumberText;

        #endregion

        private List<CardExportView> cardList = new List<CardExportView>();
        private SafeTween RotateTween = new SafeTween(SafeTween.SafeTweenPriority.New, SafeTween.SafeTweenMode.Complete, null);

        /// <summary>
        /// Page shown at the previous header refresh, used so the number is punched only when the
        /// page actually changes.
        /// </summary>
        private int _lastCurrentPage;

        private ExportManager exportManager;

        public bool IsRotatingSheet {
            get {
                return RotateTween.IsPlaying;
            }
        }
        public int CurrentPage { get; private set; }

        private ExportManager ExportManager {
            get {
                if(exportManager == null) {
                    exportManager = Atto.Core.Get<ExportManager>();
                }
                return exportManager;
            }
        }

        public OutputScreenView OutputScreenView { get { return controller; } }

        #region Unity

        void Start() {
            ObjectPool.CreatePool<CardExportView>(cardPrefab, 12);
            SubscribeEvents();
            Refresh();
        }

        void OnEnable() {
            Refresh();
            EntrySheetTween();
        }

        #endregion

        #region Private 

        // Subscribes to the page button clicks and the export events
        private void SubscribeEvents() {
            nextButton.buttonObject.onClick.AddListener(OnNextPage);
            previousButton.buttonObject.onClick.AddListener(OnPreviousPage);
            ExportManager.OnNewExportRequest += OnNewExportRequest;
            ExportManager.OnExportComplete += OnExportComplete;
        }

        // Spawns a grid with the user cards
        private void SpawnCards(int pageIndex, bool showBack) {
            // Existing views are disposed from the end, so each RemoveAt takes the last item.
            while (cardList.Count > 0) {
                cardList[cardList.Count - 1].Dispose();
                cardList.RemoveAt(cardList.Count - 1);
            }

            ExportManagerPageData data = controller.ExportManager.ExportCardData.ExportOutput.OutputPages[CurrentPage];

            // One view is created per slot up to MaxCards, and slots past the page's cards get
            // null data. Example: MaxCards 9 with 7 cards leaves slots 7 and 8 empty.
            for (int i = 0, maxCards = data.MaxCards; i < maxCards; i++) {
                ExportManagerCardData cardData = null;
                if(i < data.Cards.Count) {
                    cardData = data.Cards[i];
                }
                CardExportView c = ObjectPool.Spawn<CardExportView>(cardPrefab, grid.transform);
                c.name = string.Format("Card: {0}", i);
                c.transform.localScale = Vector3.one;
                // Cut guide controllers turn this slot index into a column and row.
                c.cardViewIndex = i;
                c.SetCardView(cardData, pageIndex, showBack);
                cardList.Add(c);
            }
        }

        // Just updates the next button and previous buttons, checks if its possible to go to the next or previous page.
        private void RefreshPageButtons() {
            // Example: with 3 pages, page 0 disables previous and page 2 disables next.
            previousButton.interactable = CurrentPage > 0;
            nextButton.interactable = CurrentPage < controller.TotalPageNumber() - 1;
        }

        // update the text of the page
        private void RefreshHeader() {

            if (_lastCurrentPage != CurrentPage) {
                PunchPageNumberText();
                _lastCurrentPage = CurrentPage;
            }

            string rawPagination = ScriptLocalization.Output.Pagination;

            // The page is shown one-based, so internal page 0 of 3 reads as 1 and 3.
            Dictionary<string, object> value = new Dictionary<string, object>
            {
                { CURRENT_PAGE_TAG, (CurrentPage + 1).ToString() },
                { TOTAL_PAGE_TAG, controller.TotalPageNumber().ToString() }
            };

            LocalizationManager.ApplyLocalizationParams(ref rawPagination, value);

            pageNumberText.text = rawPagination;
        }

        // update the cards of the grid layout
        private void RefreshCards() {
            // Views are respawned only when the slot layout or the cards differ. Otherwise the
            // same views are redrawn for the current page and for the front or back side.
            if(DidCardsChange()) {
                SpawnCards(CurrentPage, controller.PrintType == PrintType.Back);
            } else {
                foreach (var card in cardList) {
                    card.SetCardView(card.CardModel, CurrentPage, controller.PrintType == PrintType.Back);
                }
            }
        }

        // check for changes in the cards, along with their position.
        private bool DidCardsChange() {
            bool didCardsChange = false;
            // An invalid page reports no change, so the existing views are redrawn instead of
            // respawned.
            if (CurrentPage < 0 || controller.ExportManager.ExportCardData.ExportOutput.OutputPages.Count < (CurrentPage + 1)) {
                return false;
            }
            ExportManagerPageData pageData = controller.ExportManager.ExportCardData.ExportOutput.OutputPages[CurrentPage];
            didCardsChange = pageData.MaxCards != cardList.Count;

            // A filled slot must hold the same card model (compared with !=), and an empty slot
            // must hold null. The loop stops at the first mismatch.
            for (int i = 0; !didCardsChange && i < cardList.Count; i++) {
                didCardsChange |= (i < pageData.Cards.Count && pageData.Cards[i] != cardList[i].CardModel || 
                                  (i >= pageData.Cards.Count && cardList[i].CardModel != null));
            }

            return didCardsChange;
        }

        // Hides the cards
        private void HideCards() {
            foreach (var card in cardList) {
                if(card.gameObject.activeInHierarchy) {
                    card.Hide();
                }
            }
        }

        // shows the cards
        private void ShowCards() {
            foreach (var card in cardList) {
                if (card.gameObject.activeInHierarchy) {
                    card.Show();
                }
            }
        }

        // sees if the current page exists, if not then it redirects to the latest page.
        private void CheckValidPage() {
            // Clamps the page into range. Example: page 5 with 3 pages becomes 2. With no pages it
            // becomes -1, and the second check does not apply.
            if(CurrentPage >= controller.TotalPageNumber()) {
                CurrentPage = controller.TotalPageNumber() - 1;
            }
            if(CurrentPage < 0 && controller.TotalPageNumber() > 0) {
                CurrentPage = 0;
            }
        }

        // triggers the function to change the sheet size
        private void AdaptSheet() {
            float width = controller.SheetWidth;
            float height = controller.SheetHeight;
            ChangeSheetSize(width, height);
        }

        // resets the rotation of the sheet and sets its scale and size
        private void ChangeSheetSize(float width, float height) {
            float ratio = GetSheetRatio(width, height);

            // Setting rotation to zero undoes any turn left by RotateSheetTween, because Refresh
            // runs inside that sequence.
            sheetRect.localRotation = Quaternion.Euler(Vector3.zero);
            sheetRect.localScale = new Vector3(ratio, ratio, 1f);

            // The rect keeps the sheet's full size; only the scale above shrinks it into the
            // panel.
            sheetRect.sizeDelta = new Vector2(width, height);
        }

        // sets the padding, spacing and cell size of the card grid
        private void RefreshCardGrid() {
            // Fixed at zero, so it adds nothing to padding or spacing.
            int cutGuideOffset = 0;
            int spacing = controller.BorderGapSize + controller.CardSpacing + cutGuideOffset;
            // Cells are separated by twice the card spacing, so each card keeps one spacing on
            // every side. Example: border 10 and card spacing 5 give padding 15 and a gap of 10.
            float adjustedOffset = 2 * controller.CardSpacing + 2 * cutGuideOffset;

            grid.padding = new RectOffset(spacing, spacing, spacing, spacing);
            grid.spacing = new Vector2(adjustedOffset, adjustedOffset);
            grid.cellSize = new Vector2(controller.GetScaledCardWidth(CurrentPage), controller.GetScaledCardHeight(CurrentPage));
        }

        // the ratio of the sheet
        private float GetSheetRatio(float width, float height) {
            // Forces a layout pass so the panel rect is current before it is measured.
            Canvas.ForceUpdateCanvases();
            Rect maskRect = sheetPanelRect.rect;
            // The shorter panel side acts as a square bound, so the scaled sheet fits in either
            // orientation. Example: a 800×600 panel and a 2100×2970 sheet give 600/2100 = 0.286
            // and 600/2970 = 0.202, so the result is 0.202.
            float size = Mathf.Min(maskRect.width, maskRect.height);
            float widthRatio = size / width;
            float heightRatio = size / height;
            return Mathf.Min(widthRatio, heightRatio);
        }

        // the event function for going into the next page
        private void OnNextPage() {
            // Refresh clamps the page through CheckValidPage, and RefreshPageButtons disables the
            // button on the last page.
            CurrentPage++;
            Refresh();
        }

        // the event function for going into the previous page
        private void OnPreviousPage() {
            CurrentPage--;
            Refresh();
        }

        // an event which is triggered when a new export request starts
        private void OnNewExportRequest(ExportManagerRequest request) {
            // The request is not read; any new request triggers a full rebuild.
            Refresh();
        }

        // an event which is triggered when the export is complete
        private void OnExportComplete(bool success) {
            Refresh();
        }

        #endregion

        #region Public

        public void Refresh() {
            // The page is clamped first because every later step reads CurrentPage.
            CheckValidPage();
            RefreshCardGrid();
            AdaptSheet();
            RefreshPageButtons();
            RefreshHeader();
            RefreshCards();
        }

        public void DoChangeSheetSize() {
            Refresh();
        }

        public void PunchPageNumberText() {
            // Resetting the scale first keeps repeated punches from starting at a mid-animation
            // scale.
            pageNumberText.transform.localScale = Vector3.one;
            pageNumberText.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.2f, 10, 1f);
        }

        public void RotateSheetTween() {
            // The scale is taken before the turn from the current sheet width and height. Because
            // the ratio fits the panel's shorter side, it also suits the rotated sheet.
            float scale = GetSheetRatio(controller.SheetWidth, controller.SheetHeight);
            // RotatedPaper picks the turn direction, -90 or +90 degrees about z.
            float dir = controller.RotatedPaper ? -90 : 90;

            // Fired before the sequence starts so cut guides hide at once.
            OnSheetRotationStart.Invoke();

            Sequence sequence = DOTween.Sequence();
            // The sequence hides the cards, then rotates and scales together over 0.35 s with an
            // overshoot, and pauses 0.05 s. It then rebuilds via Refresh, which resets rotation to
            // zero and redraws at the new size, shows the cards and fires the end event.
            sequence.AppendCallback(HideCards)
                    .Append(sheetRect.DORotate(new Vector3(0f, 0f, dir), 0.35f).SetEase(Ease.OutBack))
                    .Join(sheetRect.DOScale(new Vector3(scale, scale, 1f), 0.35f))
                    .AppendInterval(0.05f)
                    .AppendCallback(Refresh)
                    .AppendCallback(ShowCards)
                    .OnComplete(OnSheetRotationEnd.Invoke);

            // Stored so IsRotatingSheet reflects whether this sequence is still playing.
            RotateTween.Set(sequence);
        }

        public void EntrySheetTween() {
            // The layout is rebuilt first so the scale read next reflects the final layout.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

            Vector3 s = sheetLayout.transform.localScale;
            // The sheet starts tilted by 7.5 degrees and 20% larger, then eases back to zero
            // rotation and its original scale over 0.5 s with an overshoot.
            sheetLayout.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -7.5f));
            sheetLayout.transform.localScale = s * 1.2f;

            sheetLayout.transform.DOLocalRotate(Vector3.zero, 0.5f).SetEase(Ease.OutBack);

            sheetLayout.transform.DOScale(s, 0.5f).SetEase(Ease.OutBack);

        }

        #endregion
    }
}
