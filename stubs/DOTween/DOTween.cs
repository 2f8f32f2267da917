// Stand-in for DOTween (DG.Tweening): the static DOTween entry (Init, Sequence, To, Kill,
// Complete, CompleteAll, IsTweening) and the list of tweens the updater advances.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Creates and controls tweens. Every tween played on its own is kept here; a hidden
    /// updater behaviour, made on first use, advances them each frame by Time.deltaTime.
    /// Kill, Complete and IsTweening find tweens by id (SetId) or by target (the object a
    /// shortcut such as DOFade was called on); tweens inside sequences are driven by their
    /// sequence and are not found this way.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenUpdater updater;

        /// <summary>Makes the updater, if it does not exist yet.</summary>
        public static void Init()
        {
            EnsureUpdater();
        }

        /// <summary>A new empty sequence, playing from now.</summary>
        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Register(sequence);
            return sequence;
        }

        /// <summary>Tweens a float from the getter's value (when the tween starts) to endValue.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Play<float>(null, getter, setter, endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens a Color from the getter's value (when the tween starts) to endValue.</summary>
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Play<Color>(null, getter, setter, endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Tweens a Vector2 from the getter's value (when the tween starts) to endValue.</summary>
        public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
        {
            return Play<Vector2>(null, getter, setter, endValue, duration, Values.Lerp, Values.Add);
        }

        /// <summary>Kills the tweens with this id or target; with complete, they first jump to their end.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in Find(targetOrId))
            {
                tween.Kill(complete);
                count++;
            }
            return count;
        }

        /// <summary>Completes the tweens with this id or target (end value, OnComplete, OnKill).</summary>
        public static int Complete(object targetOrId)
        {
            int count = 0;
            foreach (Tween tween in Find(targetOrId))
            {
                tween.CompleteInternal(false);
                count++;
            }
            return count;
        }

        /// <summary>Completes every tween; withCallbacks also runs the AppendCallback parts of sequences.</summary>
        public static int CompleteAll(bool withCallbacks = false)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.active && tween.owner == null)
                {
                    tween.CompleteInternal(withCallbacks);
                    count++;
                }
            }
            return count;
        }

        /// <summary>True if a live tween has this id or target.</summary>
        public static bool IsTweening(object targetOrId)
        {
            return Find(targetOrId).Count > 0;
        }

        /// <summary>Makes and starts a tweener on a value; used by To and the shortcuts.</summary>
        internal static ValueTweener<T> Play<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue,
            float duration, System.Func<T, T, float, T> evaluate, System.Func<T, T, T> add)
        {
            ValueTweener<T> tweener = new ValueTweener<T>(getter, setter, endValue, duration, evaluate, add);
            tweener.target = target;
            Register(tweener);
            return tweener;
        }

        private static void Register(Tween tween)
        {
            EnsureUpdater();
            tweens.Add(tween);
        }

        private static List<Tween> Find(object targetOrId)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween tween in tweens)
            {
                if (tween.active && tween.owner == null && tween.Matches(targetOrId))
                {
                    found.Add(tween);
                }
            }
            return found;
        }

        private static void EnsureUpdater()
        {
            if (updater == null)
            {
                GameObject host = new GameObject("[DOTween]");
                updater = host.AddComponent<DOTweenUpdater>();
            }
        }

        /// <summary>
        /// Advances by deltaTime every tween played on its own with this update type. A tween
        /// that reaches its end has run OnComplete and is now killed (OnKill). Tweens made
        /// during this step start on the next one.
        /// </summary>
        internal static void Step(UpdateType updateType, float deltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.active || tween.owner != null || tween.updateType != updateType)
                {
                    continue;
                }
                tween.GoTo(tween.position + deltaTime, true);
                if (tween.active && tween.completed)
                {
                    tween.DoKill();
                }
            }
            tweens.RemoveAll(tween => !tween.active || tween.owner != null);
        }
    }

    /// <summary>The hidden behaviour that advances the tweens each frame (internal).</summary>
    internal sealed class DOTweenUpdater : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Step(UpdateType.Normal, Time.deltaTime);
        }

        private void LateUpdate()
        {
            DOTween.Step(UpdateType.Late, Time.deltaTime);
        }
    }
}
