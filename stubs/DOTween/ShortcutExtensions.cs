// Stand-in for DOTween (DG.Tweening): the shortcut extensions that tween a component's
// property (DOFade, DOColor, DOScale, DOMove, DORotate, DOPunch..., DOAnchorPos, ...) and
// DOKill/DOComplete. Each tween's target is the component, so DOTween.Kill(component) finds it.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>Shortcuts; each starts a tween from the property's value when the tween starts.</summary>
    public static class ShortcutExtensions
    {
        // ---- CanvasGroup and graphics ----

        /// <summary>Tweens the group's alpha.</summary>
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Play<float>(target, () => target.alpha, x => target.alpha = x,
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the alpha of the graphic's color (Image, RawImage, Text, ...).</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Play<float>(target, () => target.color.a,
                x =>
                {
                    Color color = target.color;
                    color.a = x;
                    target.color = color;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the graphic's color (Image, Text, ...).</summary>
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.Play<Color>(target, () => target.color, x => target.color = x,
                endValue, duration, Values.Lerp, Values.Add);
        }

        // ---- Transform ----

        /// <summary>Tweens the local scale to the same value on all three axes.</summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Tweens the local scale.</summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Play<Vector3>(target, () => target.localScale, x => target.localScale = x,
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the Y of the local scale.</summary>
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return DOTween.Play<float>(target, () => target.localScale.y,
                x =>
                {
                    Vector3 scale = target.localScale;
                    scale.y = x;
                    target.localScale = scale;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the local rotation, given as euler angles.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Play<Vector3>(target, () => target.localEulerAngles, x => target.localEulerAngles = x,
                endValue, duration, Values.LerpAngles, Values.Add);
        }

        /// <summary>Tweens the world rotation, given as euler angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration,
            RotateMode mode = RotateMode.Fast)
        {
            return DOTween.Play<Vector3>(target, () => target.rotation.eulerAngles,
                x => target.rotation = Quaternion.Euler(x),
                endValue, duration, Values.LerpAngles, Values.Add);
        }

        /// <summary>Tweens the local position.</summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Play<Vector3>(target, () => target.localPosition, x => target.localPosition = x,
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the X of the local position.</summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Play<float>(target, () => target.localPosition.x,
                x =>
                {
                    Vector3 p = target.localPosition;
                    p.x = x;
                    target.localPosition = p;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the Y of the local position.</summary>
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Play<float>(target, () => target.localPosition.y,
                y =>
                {
                    Vector3 p = target.localPosition;
                    p.y = y;
                    target.localPosition = p;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the world position.</summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Play<Vector3>(target, () => target.position, x => target.position = x,
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the X of the world position.</summary>
        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return DOTween.Play<float>(target, () => target.position.x,
                x =>
                {
                    Vector3 p = target.position;
                    p.x = x;
                    target.position = p;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the Y of the world position.</summary>
        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.Play<float>(target, () => target.position.y,
                y =>
                {
                    Vector3 p = target.position;
                    p.y = y;
                    target.position = p;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Punches the local scale toward scale + punch and back; it ends at the original scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration,
            int vibrato = 10, float elasticity = 1f)
        {
            ValueTweener<Vector3> tweener = DOTween.Play<Vector3>(target, () => target.localScale,
                x => target.localScale = x, punch, duration, Values.Punch(vibrato, elasticity), null);
            tweener.endsAtStart = true;
            return tweener;
        }

        /// <summary>Punches the local rotation (euler angles) and back; it ends at the original rotation.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration,
            int vibrato = 10, float elasticity = 1f)
        {
            ValueTweener<Vector3> tweener = DOTween.Play<Vector3>(target, () => target.localEulerAngles,
                x => target.localEulerAngles = x, punch, duration, Values.Punch(vibrato, elasticity), null);
            tweener.endsAtStart = true;
            return tweener;
        }

        // ---- RectTransform ----

        /// <summary>Tweens the size delta.</summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Play<Vector2>(target, () => target.sizeDelta, x => target.sizeDelta = x,
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the anchored position.</summary>
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return DOTween.Play<Vector2>(target, () => target.anchoredPosition, x => target.anchoredPosition = x,
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the X of the anchored position.</summary>
        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return DOTween.Play<float>(target, () => target.anchoredPosition.x,
                x =>
                {
                    Vector2 p = target.anchoredPosition;
                    p.x = x;
                    target.anchoredPosition = p;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        // ---- Layout and scrolling ----

        /// <summary>Tweens preferredWidth and preferredHeight together.</summary>
        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return DOTween.Play<Vector2>(target, () => new Vector2(target.preferredWidth, target.preferredHeight),
                x =>
                {
                    target.preferredWidth = x.x;
                    target.preferredHeight = x.y;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens minWidth and minHeight together.</summary>
        public static Tweener DOMinSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return DOTween.Play<Vector2>(target, () => new Vector2(target.minWidth, target.minHeight),
                x =>
                {
                    target.minWidth = x.x;
                    target.minHeight = x.y;
                },
                endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens the scroll position (0..1 on each axis).</summary>
        public static Tweener DONormalizedPos(this ScrollRect target, Vector2 endValue, float duration)
        {
            return DOTween.Play<Vector2>(target, () => target.normalizedPosition, x => target.normalizedPosition = x,
                endValue, duration, Values.Lerp, Values.Add);
        }

        // ---- Control by target ----

        /// <summary>Kills the tweens whose target (or id) is this component.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        /// <summary>Completes the tweens whose target (or id) is this component.</summary>
        public static int DOComplete(this Component target)
        {
            return DOTween.Complete(target);
        }
    }
}
