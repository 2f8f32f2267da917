/*
 * Places and scales one cut guide from an offset and a length along the axis chosen by
 * movementType, with the Inverted types mirroring the offset. The length goes into localScale, the
 * other axis fixed at 1.5, multiplied by sizeMultiplier. Show and Hide tween that multiplier
 * between 0 and 1, while ForceShow and ForceHide set it at once. The tweens only change the field,
 * so a new size reaches the transform only when UpdateSize runs again.
 */
using CardCreator.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CardCreator.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class CutGuideController : MonoBehaviour
    {

        public enum GuideMovementType
        {
            X, Y, XInverted, YInverted
        }

        public GuideMovementType movementType;

        #region COMPONENTS

        private RectTransform rect;
        public RectTransform Rect
        {
            get
            {
                if (rect == null)
                {
                    rect = GetComponent<RectTransform>();
                }

                return rect;
            }
        }

        public Graphic graphic;        

        #endregion

        #region TWEEN VALUES

        /// <summary>
        /// Visibility factor applied in UpdateSize: 0 collapses the guide and 1 is full size.
        /// </summary>
        private float sizeMultiplier = 1.0f;

        #endregion

        #region STATE VARIABLES

        /// <summary>
        /// Show and Hide return early when this already matches, so it must track the last
        /// requested state.
        /// </summary>
        public bool isVisible;
        private SafeTween visibleTween = new SafeTween(SafeTween.SafeTweenPriority.New);

        #endregion
        void OnEnable()
        {
            // Each time the guide is enabled it starts collapsed, with no tween left running.
            ForceHide();
        }

        public void UpdateOffset(float guideOffset)
        {
            // Example: an offset of 12 gives (12, 0) for X and (-12, 0) for XInverted; the other
            // axis is always zeroed.
            Vector2 newPosition = new Vector2();

            switch (movementType)
            {
                case GuideMovementType.X:
                    newPosition.x = guideOffset;
                    newPosition.y = 0;
                    break;
                case GuideMovementType.Y:
                    newPosition.x = 0;
                    newPosition.y = guideOffset;
                    break;
                case GuideMovementType.XInverted:
                    newPosition.x = -guideOffset;
                    newPosition.y = 0;
                    break;
                case GuideMovementType.YInverted:
                    newPosition.x = 0;
                    newPosition.y = -guideOffset;
                    break;
                default:
                    break;
            }

            Rect.anchoredPosition = newPosition;
        }

        public void UpdateSize(float guideSize)
        {
            // Example: type Y with size 40 and a multiplier of 0.5 ends with a scale of (0.75,
            // 20).
            Vector2 newSize = new Vector2();
            float constantSize = 1.5f;

            switch (movementType)
            {
                case GuideMovementType.X:
                    newSize.x = guideSize;
                    newSize.y = constantSize;
                    break;
                case GuideMovementType.Y:
                    newSize.x = constantSize;
                    newSize.y = guideSize;
                    break;
                case GuideMovementType.XInverted:
                    newSize.x = guideSize;
                    newSize.y = constantSize;
                    break;
                case GuideMovementType.YInverted:
                    newSize.x = constantSize;
                    newSize.y = guideSize;
                    break;
                default:
                    break;
            }

            Rect.localScale = newSize * sizeMultiplier;
        }

        public void Show()
        {
            // Repeated calls do not restart a tween that is already heading to the same state.
            if (isVisible)
            {
                return;
            }

            isVisible = true;
            TweenShow();
        }

        public void Hide()
        {
            if (!isVisible)
            {
                return;
            }

            isVisible = false;
            TweenHide();
        }

        public void ForceShow()
        {
            isVisible = true;
            sizeMultiplier = 1;
            // Killing the running tween stops it from overwriting the multiplier set here.
            visibleTween.Kill();
        }

        public void ForceHide()
        {
            isVisible = false;
            sizeMultiplier = 0;
            visibleTween.Kill();
        }

        #region AUX METHODS

        private void TweenHide()
        {
            // Collapses the multiplier to 0 over 0.15 seconds.
            visibleTween.Set(DOTween.To(() => this.sizeMultiplier, x => this.sizeMultiplier = x, 0, 0.15f));
        }

        private void TweenShow()
        {
            // Over 0.15 seconds with an OutBack ease, so the multiplier overshoots 1 briefly
            // before settling.
            visibleTween.Set(DOTween.To(() => this.sizeMultiplier, x => this.sizeMultiplier = x, 1, 0.15f).SetEase(Ease.OutBack));
        }

        #endregion
    }

}
