// Stand-in for the Unity engine (UnityEngine): coroutines and the things they can wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine, as StartCoroutine returns it; yield it to wait for its end.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_ResumeFrame;
        internal double m_ResumeTime;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Root = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Wait = null;
        }
    }

    /// <summary>Waits the given seconds of game time (Time advances by each frame's length).</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>Resumes after LateUpdate, at the end of the frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntil < 0f)
                {
                    m_WaitUntil = Time.realtimeSinceStartup + waitTime;
                }
                bool waiting = Time.realtimeSinceStartup < m_WaitUntil;
                if (!waiting)
                {
                    m_WaitUntil = -1f;
                }
                return waiting;
            }
        }

        public override void Reset()
        {
            m_WaitUntil = -1f;
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_Predicate(); }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_Predicate(); }
        }
    }

    /// <summary>Something that finishes later; a coroutine that yields it waits for isDone.</summary>
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unlike Unity's AsyncOperation, this one has only isDone. It has no progress, priority,
        /// allowSceneActivation or completed event.
        /// </summary>
        private bool m_IsDone;

        public bool isDone
        {
            get { return m_IsDone; }
        }

        internal void SetDone()
        {
            if (m_IsDone)
            {
                return;
            }
            m_IsDone = true;
        }
    }

    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            s_Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Owner == (object)owner)
                {
                    c.Stop();
                }
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        internal static void StopByRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Owner == (object)owner && ReferenceEquals(c.m_Root, routine))
                {
                    c.Stop();
                }
            }
        }

        /// <summary>Steps every coroutine whose wait is over; endOfFrame picks those waiting for WaitForEndOfFrame.</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (Coroutine c in s_Running.ToArray())
            {
                if (c.m_Done)
                {
                    continue;
                }
                if (c.m_Owner == null || !c.m_Owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                if ((c.m_Wait is WaitForEndOfFrame) != endOfFrame || !IsReady(c))
                {
                    continue;
                }
                c.m_Wait = null;
                Step(c);
            }
            s_Running.RemoveAll(c => c.m_Done);
        }

        private static bool IsReady(Coroutine c)
        {
            object wait = c.m_Wait;
            if (EngineLoop.s_FrameIndex < c.m_ResumeFrame)
            {
                return false;
            }
            if (wait is WaitForSeconds)
            {
                return Time.s_Time >= c.m_ResumeTime;
            }
            CustomYieldInstruction custom = wait as CustomYieldInstruction;
            if (custom != null)
            {
                return !custom.keepWaiting;
            }
            Coroutine inner = wait as Coroutine;
            if (inner != null)
            {
                return inner.m_Done;
            }
            AsyncOperation operation = wait as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            return true;
        }

        private static void Step(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.Stop();
                    return;
                }
                if (c.m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0)
                    {
                        c.Stop();
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                CustomYieldInstruction custom = yielded as CustomYieldInstruction;
                if (custom != null)
                {
                    if (!custom.keepWaiting)
                    {
                        continue;
                    }
                    Wait(c, custom, EngineLoop.s_FrameIndex + 1);
                    return;
                }
                IEnumerator nested = yielded as IEnumerator;
                if (nested != null)
                {
                    c.m_Stack.Push(nested);
                    continue;
                }
                Coroutine inner = yielded as Coroutine;
                if (inner != null && inner.m_Done)
                {
                    continue;
                }
                AsyncOperation operation = yielded as AsyncOperation;
                if (operation != null && operation.isDone)
                {
                    continue;
                }
                if (yielded is WaitForEndOfFrame)
                {
                    bool beforeEndOfFrame = EngineLoop.s_InFrame && !EngineLoop.s_InEndOfFrame;
                    Wait(c, yielded, beforeEndOfFrame ? EngineLoop.s_FrameIndex : EngineLoop.s_FrameIndex + 1);
                    return;
                }
                WaitForSeconds seconds = yielded as WaitForSeconds;
                if (seconds != null)
                {
                    c.m_ResumeTime = Time.s_Time + seconds.m_Seconds;
                }
                Wait(c, yielded, EngineLoop.s_FrameIndex + 1);
                return;
            }
        }

        private static void Wait(Coroutine c, object wait, int resumeFrame)
        {
            c.m_Wait = wait;
            c.m_ResumeFrame = resumeFrame;
        }
    }
}
