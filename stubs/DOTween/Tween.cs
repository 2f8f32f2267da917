// Stand-in for DOTween (DG.Tweening): Tween, the base of tweeners and sequences, with its state
// and the control calls (Kill, Complete, IsPlaying, ElapsedPercentage).
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// A tween or a sequence. A tween plays from its creation: the updater advances it each frame
    /// (after its delay) until it completes, then it runs OnComplete and is killed (OnKill).
    /// A tween added to a sequence is driven by that sequence instead.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal float delay;
        internal float duration;
        internal bool relative;
        internal UpdateType updateType = UpdateType.Normal;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal TweenCallback onUpdate;
        internal TweenCallback onKill;

        /// <summary>The sequence driving this tween, or null for a tween played on its own.</summary>
        internal Sequence owner;
        internal bool active = true;
        internal bool started;
        internal bool completed;

        /// <summary>Time since the tween began to play, its delay included.</summary>
        internal float position;

        internal Tween()
        {
        }

        internal float FullDuration
        {
            get { return delay + duration; }
        }

        /// <summary>Stops the tween and runs OnKill; with complete, it first jumps to its end.</summary>
        public void Kill(bool complete = false)
        {
            if (!active || owner != null)
            {
                return;
            }
            if (complete)
            {
                CompleteInternal(false);
            }
            else
            {
                DoKill();
            }
        }

        /// <summary>Jumps to the end value, runs OnComplete, then kills the tween.</summary>
        public void Complete()
        {
            CompleteInternal(false);
        }

        /// <summary>True while the tween is alive and has not reached its end.</summary>
        public bool IsPlaying()
        {
            return active && !completed;
        }

        /// <summary>The part of the duration elapsed so far, 0 to 1 (the delay is not counted).</summary>
        public float ElapsedPercentage(bool includeLoops = true)
        {
            if (duration <= 0f)
            {
                return completed ? 1f : 0f;
            }
            return Mathf.Clamp01((position - delay) / duration);
        }

        /// <summary>
        /// Completes a tween played on its own. withInnerCallbacks decides whether a sequence's
        /// AppendCallback parts run on the way; the callbacks of the tween itself and of the
        /// tweens in a sequence (OnStart, OnComplete, OnKill) always run.
        /// </summary>
        internal void CompleteInternal(bool withInnerCallbacks)
        {
            if (!active || owner != null)
            {
                return;
            }
            if (!completed)
            {
                GoTo(FullDuration, withInnerCallbacks);
            }
            if (active)
            {
                DoKill();
            }
        }

        /// <summary>
        /// Moves the tween to time p (delay included): starts it when its delay has passed
        /// (OnStart), renders its value and, on reaching the end, marks it complete and runs
        /// OnComplete. innerCallbacks: whether a sequence runs its AppendCallback parts.
        /// </summary>
        internal void GoTo(float p, bool innerCallbacks)
        {
            if (!active || completed)
            {
                return;
            }
            if (IsTargetGone())
            {
                DoKill();
                return;
            }

            position = p;
            if (p < delay)
            {
                return;
            }

            if (!started)
            {
                started = true;
                if (!Guard(Startup))
                {
                    return;
                }
                Run(onStart);
                if (!active)
                {
                    return;
                }
            }

            float elapsed = Math.Min(p - delay, duration);
            if (!Guard(() => Render(elapsed, innerCallbacks)) || !active)
            {
                return;
            }
            Run(onUpdate);

            if (p - delay >= duration && !completed)
            {
                completed = true;
                Run(onComplete);
            }
        }

        /// <summary>Marks the tween dead and runs OnKill.</summary>
        internal virtual void DoKill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            Run(onKill);
        }

        /// <summary>Reads the start value when the tween begins (after its delay).</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at elapsed seconds past its delay (0..duration).</summary>
        internal abstract void Render(float elapsed, bool innerCallbacks);

        /// <summary>A tween whose target object was destroyed dies quietly, as in safe mode.</summary>
        internal bool IsTargetGone()
        {
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            return !ReferenceEquals(unityTarget, null) && unityTarget == null;
        }

        /// <summary>True when the id or the target is the given object.</summary>
        internal bool Matches(object targetOrId)
        {
            return targetOrId != null && (ReferenceEquals(target, targetOrId) || Equals(id, targetOrId));
        }

        /// <summary>
        /// Runs a getter or setter step; a failure (for example a property of an object that is
        /// gone) kills the tween with a warning, as DOTween's safe mode does.
        /// </summary>
        private bool Guard(Action step)
        {
            try
            {
                step();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: a tween was killed because its value could not be read or set: " + e);
                DoKill();
                return false;
            }
        }

        /// <summary>Runs a callback; an exception in it is logged and does not stop the tweens.</summary>
        internal static void Run(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e);
            }
        }
    }

    /// <summary>A tween that moves one value from its start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    /// <summary>The tweener behind DOTween.To and the shortcuts (internal).</summary>
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        private readonly Func<T, T, float, T> evaluate;
        private readonly Func<T, T, T> add;
        private T startValue;
        private T endValue;

        /// <summary>For punches: the value at the end is the start value again.</summary>
        internal bool endsAtStart;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
            Func<T, T, float, T> evaluate, Func<T, T, T> add)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = Math.Max(0f, duration);
            this.evaluate = evaluate;
            this.add = add;
        }

        internal override void Startup()
        {
            startValue = getter();
            if (relative && add != null)
            {
                endValue = add(startValue, endValue);
            }
        }

        internal override void Render(float elapsed, bool innerCallbacks)
        {
            if (elapsed >= duration)
            {
                setter(endsAtStart ? startValue : endValue);
                return;
            }
            setter(evaluate(startValue, endValue, elapsed / duration));
        }
    }
}
