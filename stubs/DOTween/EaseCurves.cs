// Stand-in for DOTween (DG.Tweening): the easing curves behind SetEase (internal helper).
using System;

namespace DG.Tweening
{
    internal static class EaseCurves
    {
        internal const float DefaultOvershoot = 1.70158f;

        /// <summary>Maps the elapsed fraction t (0..1) to the eased fraction.</summary>
        internal static float Evaluate(Ease ease, float t, float overshoot)
        {
            if (t <= 0f)
            {
                return 0f;
            }
            if (t >= 1f)
            {
                return 1f;
            }

            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2.0);
                case Ease.InOutSine:
                    return (float)(-(Math.Cos(Math.PI * t) - 1.0) / 2.0);
                case Ease.InQuad:
                    return t * t;
                case Ease.OutQuad:
                    return t * (2f - t);
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2) / 2f;
                case Ease.OutCubic:
                    return 1f - Pow(1f - t, 3);
                case Ease.InOutCubic:
                    return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InOutQuart:
                    return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(-2f * t + 2f, 4) / 2f;
                case Ease.InQuint:
                    return Pow(t, 5);
                case Ease.OutQuint:
                    return 1f - Pow(1f - t, 5);
                case Ease.OutExpo:
                    return 1f - (float)Math.Pow(2.0, -10.0 * t);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1.0 - (t - 1.0) * (t - 1.0));
                case Ease.OutBack:
                    float u = t - 1f;
                    return 1f + (overshoot + 1f) * u * u * u + overshoot * u * u;
                default:
                    return t;
            }
        }

        private static float Pow(float x, int n)
        {
            return (float)Math.Pow(x, n);
        }
    }
}
