// Stand-in for DOTween (DG.Tweening): Sequence, a timeline of tweens and callbacks that it
// drives itself.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline: Append puts a tween after everything so far, Join starts it with the previous
    /// one, Insert at a given time. Its parts run in time order (parts at the same time in the
    /// order they were added); its OnComplete runs after the last part.
    /// </summary>
    public sealed class Sequence : Tween
    {
        private sealed class Part
        {
            internal float time;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool fired;
        }

        private readonly List<Part> parts = new List<Part>();

        /// <summary>Where the last appended, joined or inserted part starts: Join starts there.</summary>
        private float lastInsertTime;

        /// <summary>The time (past the delay) rendered last; below zero before the first render.</summary>
        private float rendered = -1f;

        internal Sequence()
        {
        }

        /// <summary>Adds a tween after the end of the sequence so far.</summary>
        public Sequence Append(Tween t)
        {
            return AddTween(duration, t);
        }

        /// <summary>Adds a tween that starts with the previously added part.</summary>
        public Sequence Join(Tween t)
        {
            return AddTween(lastInsertTime, t);
        }

        /// <summary>Adds a tween that starts at the given time.</summary>
        public Sequence Insert(float atPosition, Tween t)
        {
            return AddTween(atPosition, t);
        }

        /// <summary>Adds a callback at the end of the sequence so far.</summary>
        public Sequence AppendCallback(TweenCallback callback)
        {
            if (callback != null)
            {
                lastInsertTime = duration;
                parts.Add(new Part { time = duration, callback = callback });
            }
            return this;
        }

        /// <summary>Adds an empty stretch of time at the end.</summary>
        public Sequence AppendInterval(float interval)
        {
            duration += Math.Max(0f, interval);
            return this;
        }

        private Sequence AddTween(float time, Tween t)
        {
            if (t == null || !t.active || t.owner != null || t == this)
            {
                return this;
            }
            t.owner = this;
            lastInsertTime = time;
            parts.Add(new Part { time = time, tween = t });
            duration = Math.Max(duration, time + t.FullDuration);
            return this;
        }

        internal override void Startup()
        {
        }

        /// <summary>
        /// Moves the timeline to elapsed, stopping at every part's start, delay end and end on
        /// the way, so parts run in time order even when one frame covers several of them.
        /// </summary>
        internal override void Render(float elapsed, bool innerCallbacks)
        {
            List<float> stops = new List<float>();
            foreach (Part part in parts)
            {
                AddStop(stops, part.time, elapsed);
                if (part.tween != null)
                {
                    AddStop(stops, part.time + part.tween.delay, elapsed);
                    AddStop(stops, part.time + part.tween.FullDuration, elapsed);
                }
            }
            stops.Sort();
            stops.Add(elapsed);

            foreach (float stop in stops)
            {
                for (int i = 0; i < parts.Count; i++)
                {
                    if (!active)
                    {
                        return;
                    }
                    Part part = parts[i];
                    if (stop < part.time)
                    {
                        continue;
                    }
                    if (part.callback != null)
                    {
                        if (!part.fired)
                        {
                            part.fired = true;
                            if (innerCallbacks)
                            {
                                Run(part.callback);
                            }
                        }
                    }
                    else
                    {
                        part.tween.GoTo(stop - part.time, innerCallbacks);
                    }
                }
                rendered = stop;
            }
        }

        private void AddStop(List<float> stops, float time, float elapsed)
        {
            if (time > rendered && time < elapsed && !stops.Contains(time))
            {
                stops.Add(time);
            }
        }

        /// <summary>Killing a sequence kills its tweens too (their OnKill runs), then its own OnKill.</summary>
        internal override void DoKill()
        {
            if (!active)
            {
                return;
            }
            active = false;
            foreach (Part part in parts)
            {
                if (part.tween != null && part.tween.active)
                {
                    part.tween.DoKill();
                }
            }
            Run(onKill);
        }
    }
}
