using CardCreator.Utils;
using DG.Tweening;
using UnityEngine;

namespace CardCreator.UI
{
    /// <summary>
    /// Allows to move a UI element under another one, which effectively results in parenting the UI element without adding it to the scroll mask (so it's not clipped)
    /// </summary>
    public class SmoothedMovement : MonoBehaviour
    {
        #region Tween configuration
        [Header("Tween configuration")]
        [SerializeField] private Ease tweenEase = Ease.OutSine;
        [SerializeField] private float tweenDuration = .15f;
        #endregion

        #region Components
        [SerializeField] private CardExportView cardView;
        [SerializeField] private RectTransform rect;
        [SerializeField] private RectTransform parentRect;
        #endregion

        #region Private field
        /// <summary>
        /// Setting a new tween kills the one already running, so only the latest move is ever
        /// animated.
        /// </summary>
        private SafeTween movementTween = new SafeTween(SafeTween.SafeTweenPriority.New, SafeTween.SafeTweenMode.Kill, null);
        private Vector3 lastPosition;
        private Vector3 targetPosition;
        private bool initialized;
        #endregion

        // Events methods
        private void OnEnable()
        {
            initialized = false;
        }

        private void OnDisable()
        {
            // Snaps back to the parent on disable, so a re-enabled card does not glide in from an
            // old position.
            DoInitialize();
        }

        /// <summary>
        /// Called every frame
        /// </summary>
        private void LateUpdate()
        {
            if(!initialized)
            {
                DoInitialize();
            }

            // Triggers only when the parent has moved to a new spot; a parent that stays still
            // starts no new tween.
            if(parentRect.position != targetPosition)
            {
                SetPosition(parentRect.position);
            }
        }


        // Public methods

        /// <summary>
        /// Initializes the smoothedMovement
        /// </summary>
        private void DoInitialize()
        {
            ResetPosition();
            initialized = true;
        }

        /// <summary>
        /// Resets the rect transform's position
        /// </summary>
        private void ResetPosition()
        {
            movementTween.Kill();
            rect.localPosition = Vector3.zero;
            lastPosition = rect.position;
        }


        /// <summary>
        /// Moves the Rect transform to a given position
        /// </summary>
        /// <param name="position">Position to move the card to</param>
        private void Move(Vector3 position)
        {
            targetPosition = position;
            // Restarting from the last known position keeps the motion continuous when a move
            // interrupts an earlier one.
            rect.position = lastPosition;
            movementTween.Set(DOTween.Sequence()
                .AppendInterval(cardView.TweenDelay)
                .Append(rect.DOMove(targetPosition, tweenDuration).SetEase(tweenEase).SetUpdate(UpdateType.Late))
                .OnUpdate(() => lastPosition = rect.position)
            );
        }

        /// <summary>
        /// Sets the smoothed movement's position
        /// </summary>
        /// <param name="newPosition"></param>
        private void SetPosition(Vector3 newPosition)
        {
            // Hidden or not yet set up cards snap to the parent instead of animating.
            if(cardView.IsHidden || !initialized)
            {
                DoInitialize();
                // Recorded on a snap here; while tweening it is recorded as the element moves, so
                // the next move starts from the position reached now.
                lastPosition = newPosition;
            }
            else
            {
                Move(newPosition);
            }
        }

        /// <summary>
        /// Initializes the view
        /// </summary>
        public void InitializeCard()
        {
            // Makes the next LateUpdate snap the card to its parent instead of tweening from an
            // old position.
            initialized = false;
        }
    }
}
