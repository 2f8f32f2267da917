/*
 * Turns a panel in the plane to one of the PanelRotationType positions, either at once or
 * animated. The enum's integer value is used directly as the z angle in degrees, with None mapped
 * to 0. Clockwise and counter-clockwise steps take the next or previous type from
 * PanelRotationTypeUtils and animate to it.
 */
using CardCreator.Models;
using CardCreator.Utils;
using DG.Tweening;
using UnityEngine;

namespace CardCreator.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformRotator : MonoBehaviour
    {
        public PanelRotationType CurrentRotationType { get; private set; }
        public bool IsRotating { get; private set; }

        private float currentRotationAngle
        {
            get { return transform.localEulerAngles.z; }
            set { transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, value); }
        }

        public void SetRotation(PanelRotationType rotationType)
        {
            CurrentRotationType = rotationType;
            float angle = rotationType == PanelRotationType.None ? 0.0f : (int)rotationType;
            // Sets the angle at once and resets the x and y angles to zero.
            transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
        }

        public void RotateCW()
        {
            RotateSmoothlyTo(PanelRotationTypeUtils.GetNextRotationType(CurrentRotationType));
        }

        public void RotateCCW()
        {
            RotateSmoothlyTo(PanelRotationTypeUtils.GetPreviousRotationType(CurrentRotationType));
        }

        /// <summary>
        /// Calls are ignored while a rotation is animating, so rapid clicks cannot stack tweens.
        /// CurrentRotationType changes when the animation starts, not when it ends.
        /// </summary>
        public void RotateSmoothlyTo(PanelRotationType rotationType)
        {
            if (!IsRotating)
            {
                IsRotating = true;
                CurrentRotationType = rotationType;

                float angle = rotationType == PanelRotationType.None ? 0.0f : (int)rotationType;
                Vector3 angles = new Vector3(0.0f, 0.0f, angle);

                float tweenTime = 0.3f;

                // Rotates to the target over 0.3 seconds with easing. RotateMode.Fast takes the
                // shorter way round. IsRotating is cleared when the rotation finishes.
                transform.DOLocalRotate(angles, tweenTime, RotateMode.Fast).SetEase(Ease.InOutQuad).OnComplete(() =>
                {
                    IsRotating = false;
                });

                // Alongside the rotation, the scale dips to 0.65 over the first half of the time
                // and returns to 1 over the second half.
                transform.DOScale(0.65f, tweenTime * 0.5f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    transform.DOScale(1.0f, tweenTime * 0.5f).SetEase(Ease.InQuad);
                });
            }
        }
    }
}
