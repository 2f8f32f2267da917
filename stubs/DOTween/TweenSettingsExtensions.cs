// Stand-in for DOTween (DG.Tweening): the chained settings and callbacks of a tween
// (SetEase, SetId, SetDelay, SetUpdate, SetRelative, OnStart, OnUpdate, OnComplete, OnKill).
namespace DG.Tweening
{
    /// <summary>Settings and callbacks; each returns the same tween so calls chain.</summary>
    public static class TweenSettingsExtensions
    {
        /// <summary>The easing curve shows nowhere here: every tween moves evenly to its end value.</summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            return t;
        }

        /// <summary>As SetEase; the overshoot shows nowhere either.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            return t;
        }

        /// <summary>Sets the id that DOTween.Kill, Complete and IsTweening find the tween by.</summary>
        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null)
            {
                t.id = id;
            }
            return t;
        }

        /// <summary>Waits this many seconds before the tween starts.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.delay = System.Math.Max(0f, delay);
            }
            return t;
        }

        /// <summary>Chooses the frame callback that advances the tween (Update or LateUpdate).</summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween
        {
            if (t != null)
            {
                t.updateType = updateType;
            }
            return t;
        }

        /// <summary>With isRelative, the end value is added to the start value.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.relative = isRelative;
            }
            return t;
        }

        /// <summary>Runs when the tween starts, after its delay.</summary>
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onStart = action;
            }
            return t;
        }

        /// <summary>Runs each time the tween is rendered.</summary>
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onUpdate = action;
            }
            return t;
        }

        /// <summary>Runs when the tween reaches its end.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        /// <summary>Runs when the tween is killed, which a finished tween also is.</summary>
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onKill = action;
            }
            return t;
        }
    }
}
