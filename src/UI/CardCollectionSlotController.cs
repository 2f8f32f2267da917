/*
 * Drives one card slot in a collection view: it shows the card's rendered preview, an editable
 * amount, and a stack of offset layers whose depth grows with the amount. Initialize stores the
 * card, then requests the preview asynchronously from CardPreviewManager and animates the stack.
 * Dispose cancels any pending request and clears the image before the slot is recycled. Edits from
 * the amount field and the duplicate, copy, paste and remove requests become commands queued on
 * HistoryManager, while clicks on the preview are published on the slot's own EventSystem for
 * listeners.
 */
using System;
using Atto;
using DG.Tweening;
using CardCreator.Events;
using CardCreator.Logic;
using CardCreator.Models;
using CardCreator.Services;
using CardCreator.Utils;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace CardCreator.UI
{
    public class CardCollectionSlotController : MonoBehaviour
    {
        public EventSystem Events => events;
        
        [Header("References")]
        [SerializeField] public RectTransform previewContainerRoot;
        [SerializeField] private RectTransform stackMask;
        [SerializeField] private RectTransform shadowStack;
        [SerializeField] private RectTransform previewContainer;
        [SerializeField] private RawImage cardPreview;
        [SerializeField] private MaterialInputField amountInputField;
        [SerializeField] private VerticalLayoutGroup layoutGroup;
        
        [SerializeField] private RectTransform infoContainer;
        [SerializeField] private CircularProgressIndicator loadingIndicator;

        public CardInfo Card { get; private set; }
        public RawImage Preview => cardPreview;

        /// <summary>
        /// Per-slot event channel exposed through Events; ClickOnCardPreview publishes on it.
        /// </summary>
        private EventSystem events = new EventSystem(false);
        private CardPreviewManager previewManager;
        private HistoryManager historyManager;
        private Clipboard clipboard;
        
        private SafeTween textureTween = new SafeTween(
            SafeTween.SafeTweenPriority.New,
            SafeTween.SafeTweenMode.Kill);

        private SafeTween highlightTween = new SafeTween(
            SafeTween.SafeTweenPriority.New,
            SafeTween.SafeTweenMode.Kill);

        /// <summary>
        /// Stack depth reached by the last RefreshAmount call, used as the start value of the next
        /// stack tween.
        /// </summary>
        private float lastAmount;
        /// <summary>
        /// Unique id created in Awake, so DOTween.Kill in RefreshAmount stops only this slot's
        /// stack tween and not those of other slots.
        /// </summary>
        private Guid amountTweenId;

        private Draggable draggable;
        /// <summary>
        /// True between a preview request and its success or failure; Dispose uses it to decide
        /// whether a request still needs cancelling.
        /// </summary>
        private bool isWaitingForPreview;

        private Vector2 lastMousePosition;
        
        private void Awake()
        {
            historyManager = Core.Get<HistoryManager>();
            clipboard = Core.Get<Clipboard>();
            
            amountInputField.inputField.onEndEdit.AddListener(RequestUpdateAmount);
            lastAmount = 0f;

            amountTweenId = Guid.NewGuid();
            
            // Stack layers start hidden; RefreshAmount shows them while animating and hides them
            // again when the depth returns to zero.
            stackMask.gameObject.SetActive(false);

            draggable = GetComponentInChildren<Draggable>();
            draggable.OnBeginDragEvent += OnBeginDrag;
            draggable.OnEndDragEvent += OnEndDrag;
        }
        

        /// <summary>
        /// Returns only the layout group's vertical spacing, so spacing 8 gives (0, 8); the x
        /// component stays zero.
        /// </summary>
        public Vector2 GetExtraSpace()
        {
            var extraSpace = new Vector2();
            extraSpace.y += layoutGroup.spacing;
            return extraSpace;
        }

        public void Initialize(CardInfo card, float maxCardSize)
        {
            // The preview manager is fetched here rather than in Awake, so Initialize must run
            // before RefreshCardPreview, which calls it directly.
            previewManager = Core.Get<CardPreviewManager>();
            
            Card = card;
            // Clearing the old texture keeps a recycled slot from showing the previous card while
            // the new preview loads.
            cardPreview.texture = null;
            
            RefreshAmount();
            RefreshCardPreview(maxCardSize);
        }

        public void Dispose()
        {
            // Only a request still in flight is cancelled; a finished or failed request has
            // already reset the flag.
            if (isWaitingForPreview)
            {
                previewManager.CancelRequest(this);
                loadingIndicator.Hide();
                textureTween.Kill();
                isWaitingForPreview = false;
            }
            
            // The image is emptied and made fully transparent so the next Initialize starts from a
            // blank slot.
            cardPreview.texture = null;
            var color = cardPreview.color;
            color.a = 0f;
            cardPreview.color = color;
            
            this.Recycle();
        }

        public void ClickOnCardPreview()
        {
            events.TriggerEvent(new CardSlotControllerPreviewClickEvent(this));
        }
        
        public void RefreshAmount()
        {
            amountInputField.inputField.text = Card.Amount.ToString();

            var tweenAmount = lastAmount;
            // Stack depth is the amount minus one, clamped to 0..10: amount 5 gives 4, amount 1 or
            // 0 gives 0, and amount 20 gives 10.
            float effectiveAmount = Mathf.Max(Mathf.Min(Card.Amount - 1, 10), 0);
            lastAmount = effectiveAmount;

            // Tweens run only on active objects; an inactive slot gets its stack set at once to
            // the final depth.
            if (gameObject.activeInHierarchy)
            {
                // Kills any stack tween still running for this slot so two tweens never write the
                // stack offsets at the same time.
                DOTween.Kill(amountTweenId);
                
                stackMask.gameObject.SetActive(true);
                
                DOTween.To(() => tweenAmount, RefreshStack, effectiveAmount, 0.5f).SetEase(Ease.InOutSine).SetId(amountTweenId)
                    .OnComplete((() =>
                    {
                        // effectiveAmount is captured per call, so the mask is hidden only when
                        // this particular tween ends at depth zero.
                        if (effectiveAmount <= 0f)
                        {
                            stackMask.gameObject.SetActive(false);
                        }
                    }));
                
                var sequence = DOTween.Sequence();
                // A card with amount zero is drawn at half opacity and one with any copies at full
                // opacity; ChangePreviewTween applies the same rule.
                sequence.Append(cardPreview.DOFade(Card.Amount == 0 ? 0.5f : 1f, 0.3f));

                textureTween.Set(sequence);
            }
            else
            {
                RefreshStack(effectiveAmount);
            }
        }

        
        
        public void ShowHighlight()
        {
            // Scales the whole preview to 105% over 0.1 s; HideHighlight returns it to 100%.
            highlightTween.Set(previewContainerRoot.DOScale(new Vector3(1.05f, 1.05f, 1.05f), 0.1f));
        }

        public void HideHighlight()
        {
            highlightTween.Set(previewContainerRoot.DOScale(Vector3.one, 0.1f));
        }
       
        public void RequestDuplicateCard()
        {
            historyManager.EnqueueAction(CommandCatalog.DuplicateCard(Card.Id));
        }
        
        public void RequestCopyCard()
        {
            clipboard.CopyCloneable(Card);
        }

        public void RequestPasteCard()
        {
            // Pasting is allowed only when the clipboard holds a CardInfo of the same format as
            // this card; otherwise the request is dropped without feedback.
            if (clipboard.Contains<CardInfo>() && Card.FormatId == clipboard.Paste<CardInfo>().FormatId)
            {
                historyManager.EnqueueAction(CommandCatalog.PasteCollectionCard(Card.Id, clipboard.Paste<CardInfo>()));
            }
        }

        public void RequestRemoveCard()
        {
            // Unlike the other commands, removal is given the whole card rather than its id.
            historyManager.EnqueueAction(CommandCatalog.RemoveCard(Card));
        }

        public void OnBeginDrag(Draggable draggable, DropArea originArea, int dragIndex)
        {
            // Tilts the preview by -2 degrees around z while dragging; OnEndDrag rotates it back
            // to zero.
            previewContainerRoot.DOLocalRotate(new Vector3(0, 0, -2), 0.1f);
        }

        public void OnEndDrag(Draggable draggable, DropArea originalArea, DropArea destinyArea, int originalIndex, int dropIndex)
        {
            previewContainerRoot.DOLocalRotate(new Vector3(0, 0, 0), 0.1f);
        }

        public void RefreshCardPreview(float maxCardSize, bool rebuildCache = false)
        {
            // Cancelling first means only the latest request for this slot can deliver a texture.
            previewManager.CancelRequest(this);
                    
            loadingIndicator.Show();
            isWaitingForPreview = true;
            previewManager.RequestPreview(
                    this, 
                    Card, 
                    CardSide.Front, 
                    maxCardSize,false, rebuildCache)
                .Then((preview =>
                {
                    isWaitingForPreview = false;
                    // On success the indicator object is deactivated directly and on failure Hide
                    // is called; both paths clear the waiting flag so Dispose does not cancel a
                    // request that has already finished.
                    loadingIndicator.gameObject.SetActive(false);
                    ChangePreviewTween(preview);
                }))
                .Catch((exception =>
                {
                    isWaitingForPreview = false;
                    loadingIndicator.Hide();
                }));
        }

        public void ClearPreview()
        {
            cardPreview.texture = null;
            var color = cardPreview.color;
            color.a = 0f;
            cardPreview.color = color;
        }

        private void RefreshStack(float offset)
        {
            // offset moves the stack mask left and up, pulls the shadow in by the same amount from
            // its left and top edges, and shifts the preview left and up. With offset 4, the mask
            // gets min (-4, 0) and max (0, 4), the shadow min (-23, -27) and max (27, 23), and the
            // preview min (-4, 4) and max (-4, 4).
            stackMask.offsetMin = new Vector2(-offset, 0);
            stackMask.offsetMax = new Vector2(0, offset);
            
            shadowStack.offsetMin = new Vector2(-27f + offset, -27f);
            shadowStack.offsetMax = new Vector2(27f,27f - offset);
            
            previewContainer.offsetMin = new Vector2(-offset, offset);
            previewContainer.offsetMax = new Vector2(-offset, offset);
        }

        private void RequestUpdateAmount(string amountString)
        {
            int amount;
            // Negative or non-numeric input such as "-2" or "abc" is rejected and the field is
            // reset to the current amount; valid input is queued as a command rather than applied
            // directly.
            if (int.TryParse(amountString, out amount) && amount >= 0)
            {
                historyManager.EnqueueAction(CommandCatalog.UpdateCardAmount(Card.Id, amount));
            }
            else
            {
                amountInputField.inputField.text = Card.Amount.ToString();
            }
        }

        private void ChangePreviewTween(Texture2D preview)
        {
            var sequence = DOTween.Sequence();
            // Fades the old image out, swaps the texture while it is invisible, then fades in to
            // 0.5 or 1 depending on whether the amount is zero.
            sequence.SetId(this);
            sequence.AppendInterval(0.01f);
            sequence.Append(cardPreview.DOFade(0f, 0.1f));
            sequence.AppendCallback((() => cardPreview.texture = preview));
            sequence.Append(cardPreview.DOFade(Card.Amount == 0 ? 0.5f : 1f, 0.1f));
            textureTween.Set(sequence);
        }
    }
}
