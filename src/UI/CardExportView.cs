/*
 * Displays one card of an export page as a RawImage with a border, bound to an
 * ExportManagerCardData whose front or back bleed texture it shows. SetCardView rebinds the card
 * and its thumbnail-changed handler, then either fades the new card in at once or leaves the side
 * change to Update, which plays a flip when the viewCardBack field differs from the side on
 * screen. Each frame Update also grows the image beyond the view's own size by the page's maximum
 * bleeding. Fades, flips and a small scale punch each run in their own SafeTween slot, and the cut
 * guides are shown or hidden together with the card.
 */
using UnityEngine;
using UnityEngine.UI;
using CardCreator.Models;
using CardCreator.Utils;
using DG.Tweening;
using CardCreator.Logic;
using Atto;

namespace CardCreator.UI
{
    public class CardExportView : MonoBehaviour
    {
        [Header("Configuration")]
        public bool viewCardBack;
        public EventX OnCardFlipped = new EventX("OnCardFlipped");
        public int cardViewIndex;

        [Header("References")]
        [SerializeField] private SmoothedMovement smoothedMovement;
        [SerializeField] private CutGuidesController guidesController;
        [SerializeField] private RawImage image;
        [SerializeField] private Image border;
        [SerializeField] private LayoutElement layout;

        [Header("Tween configuration")]
        public float hideDuration = 0.15f;

        public float flipDuration = 0.3f;        
        private SafeTween PunchTween = new SafeTween(SafeTween.SafeTweenPriority.New, SafeTween.SafeTweenMode.Complete);
        private SafeTween FlipTween = new SafeTween(SafeTween.SafeTweenPriority.New, SafeTween.SafeTweenMode.Kill);
        private SafeTween ShowHideTween = new SafeTween(SafeTween.SafeTweenPriority.New, SafeTween.SafeTweenMode.Kill);

        private RectTransform rectTransform;
        private ExportManagerCardData lastCardModel;
        /// <summary>
        /// Side currently on screen; Update compares it with viewCardBack to decide when to flip.
        /// </summary>
        private bool isBack;
        private ExportManager exportManager;

        public ExportManagerCardData CardModel { get; private set; }
        public int Page { get; private set; }
        /// <summary>
        /// Always 0, so the intervals it feeds into the flip and show sequences add no time.
        /// </summary>
        public float TweenDelay { get { return 0; } }
        /// <summary>
        /// Counts the view as hidden once the image alpha drops below one half, so a fade in
        /// progress switches state at its midpoint.
        /// </summary>
        public bool IsHidden { get { return image.color.a < 0.5f; } }
        public bool IsRotating { get { return FlipTween.IsPlaying; } }

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            exportManager = Core.Get<ExportManager>();
            CardModel = null;
            lastCardModel = null;
        }

        void OnEnable()
        {
            Show();
        }

        void OnDisable()
        {
            PunchTween.Complete();
            FlipTween.Complete();
            ShowHideTween.Complete();
        }

        void Update()
        {
            // A side change set from outside, including through SetCardView, becomes a flip here
            // on the next frame; with no card bound the field can change without any animation.
            if (CardModel != null && viewCardBack != isBack)
            {
                isBack = viewCardBack;
                DoFlipTween();
            }

            // Example: a 200x280 view on a page whose maximum bleeding is 10 gets a 210x290 image,
            // so the bleed area reaches past the border.
            int bleeding = exportManager.ExportCardData.GetMaxBleeding(Page);
            image.rectTransform.sizeDelta = rectTransform.sizeDelta + new Vector2(bleeding, bleeding);
        }

        private void UpdateCardTexture()
        {
            // Serves both direct calls and the onCardThumbnailChanged event: an opaque white tint
            // with the texture of the side chosen by viewCardBack, or fully transparent and
            // textureless when no card is bound.
            if (CardModel != null)
            {
                Color c = new Color(1, 1, 1, 1);
                image.color = c;
                border.color = c;
                image.texture = viewCardBack ? CardModel.BackBleedTexture : CardModel.FrontBleedTexture;
            }
            else
            {
                Color c = new Color(0, 0, 0, 0);
                image.color = c;
                border.color = c;
                image.texture = null;
            }
        }

        public void SetCardView(ExportManagerCardData card, int page, bool viewBack)
        {
            lastCardModel = CardModel;
            CardModel = card;
            Page = page;

            // Unhooking the old card before hooking the new one leaves exactly one handler when
            // the same card is passed again.
            if (lastCardModel != null)
            {
                lastCardModel.onCardThumbnailChanged -= UpdateCardTexture;
            }

            if (CardModel != null)
            {
                CardModel.onCardThumbnailChanged += UpdateCardTexture;
            }

            if (CardModel == null)
            {
                Hide();
            }
            else
            {
                // A different card on the side already shown is swapped in and faded in
                // immediately; in any other case only the requested side is recorded, and Update
                // flips if it differs from isBack.
                if (lastCardModel != CardModel && viewBack == viewCardBack)
                {
                    isBack = viewBack;
                    viewCardBack = viewBack;
                    UpdateCardTexture();
                    Show();                    
                }
                else
                {
                    viewCardBack = viewBack;
                }

                // Exactly one of the last two arguments is true, and it matches the side that will
                // be shown.
                card.RequestUpdate(false, false, !viewBack, viewBack);
            }

            // The punch plays on every call, including when the card is cleared.
            DoPunchTween();
        }

        public void Dispose()
        {
            if (CardModel != null)
            {
                CardModel.onCardThumbnailChanged -= UpdateCardTexture;
                CardModel = null;
            }            
            lastCardModel = null;

            image.texture = null;
            this.Recycle();
            
        }

        public void Show()
        {
            // Guides appear at once; with no card the texture update leaves image and border
            // transparent and no fade runs.
            guidesController.ForceShow();
            UpdateCardTexture();

            if (CardModel != null)
            {
                DoShowTween();
            }
        }

        public void Hide()
        {
            guidesController.ForceHide();            
            DoHideTween();
        }

        private Tween DoPunchTween()
        {
            Sequence s = DOTween.Sequence();
            // Shrinks to 95% and back, 0.075 seconds each, on the smoothed movement's transform
            // rather than the one the flip rotates.
            s.Append(smoothedMovement.transform.DOScale(Vector3.one * 0.95f, 0.075f));
            s.Append(smoothedMovement.transform.DOScale(Vector3.one, 0.075f));

            PunchTween.Set(s);

            return s;
        }

        private Tween DoFlipTween()
        {            
            Sequence s = DOTween.Sequence();
            // At 90 degrees on Y the card is edge-on, and the texture is swapped at that moment so
            // the change is not seen; with the default flipDuration each half takes 0.15 seconds.
            s.Append(transform.DOLocalRotate(new Vector3(0, 90, 0), flipDuration / 2, RotateMode.Fast));            
            s.AppendCallback(UpdateCardTexture);            
            s.AppendInterval(TweenDelay);            
            s.Append(transform.DOLocalRotate(new Vector3(0, 0, 0), flipDuration / 2, RotateMode.Fast));

            FlipTween.Set(s);

            return s;
        }

        private Tween DoShowTween()
        {
            // Resetting rotation keeps a flip that was cut short from leaving the card turned;
            // image and border then start at alpha 0 and fade to 1 together over hideDuration.
            transform.localRotation = Quaternion.Euler(Vector3.zero);
            Color c = image.color;
            c.a = 0;
            image.color = c;
            border.color = c;

            Sequence s = DOTween.Sequence();            
            s.AppendInterval(TweenDelay);
            s.Append(image.DOFade(1, hideDuration));
            s.Join(border.DOFade(1, hideDuration));

            ShowHideTween.Set(s);

            return s;
        }

        private Tween DoHideTween()
        {
            Sequence s = DOTween.Sequence();
            s.Append(image.DOFade(0, hideDuration));
            s.Join(border.DOFade(0, hideDuration));

            ShowHideTween.Set(s);

            return s;
        }
    }
}
