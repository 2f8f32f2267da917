// Stand-in for the Unity engine (UnityEngine): the player's frame loop. This class exists only in
// the stand-in: the Player host and the tests call it to run frames, as the Unity player would.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private struct PendingDestroy
        {
            public Object Target;
            public double Time;
        }

        private struct PendingInvoke
        {
            public MonoBehaviour Target;
            public string Method;
            public double Time;
            public int Frame;
        }

        private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static bool s_HasQuit;

        internal static int s_FrameIndex;
        internal static bool s_InFrame;
        internal static bool s_InEndOfFrame;

        public static bool HasQuit
        {
            get { return s_HasQuit; }
        }

        /// <summary>Points Application.persistentDataPath (and so PlayerPrefs and Player.log) at another folder.</summary>
        public static void SetPersistentDataPath(string path)
        {
            Application.s_PersistentDataPathOverride = path;
            PlayerPrefs.Unload();
        }

        /// <summary>
        /// One frame: Start for behaviours not started yet, Update, Invokes and coroutines, LateUpdate,
        /// OnRectTransformDimensionsChange, end-of-frame coroutines, pending destroys; then Time
        /// advances by deltaTime.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            if (s_InFrame)
            {
                throw new InvalidOperationException("RunFrame called from inside a frame.");
            }
            s_FrameIndex++;
            s_InFrame = true;
            Time.deltaTime = deltaTime;
            try
            {
                // Unlike Unity's player loop, this frame runs no FixedUpdate, no OnGUI and no
                // physics step. A behaviour that relies on those callbacks is never called here.
                RunStarts();
                foreach (MonoBehaviour behaviour in SceneRegistry.Behaviours())
                {
                    if (behaviour.m_Started && behaviour.m_EnabledCalled && !behaviour.m_Destroyed)
                    {
                        Lifecycle.Call(behaviour, "Update");
                    }
                }
                RunInvokes();
                CoroutineScheduler.Tick(false);
                foreach (MonoBehaviour behaviour in SceneRegistry.Behaviours())
                {
                    if (behaviour.m_Started && behaviour.m_EnabledCalled && !behaviour.m_Destroyed)
                    {
                        Lifecycle.Call(behaviour, "LateUpdate");
                    }
                }
                RectTransform.NotifyResized();
                s_InEndOfFrame = true;
                CoroutineScheduler.Tick(true);
                RunDestroys();
            }
            finally
            {
                s_InEndOfFrame = false;
                s_InFrame = false;
                Time.EndFrame(deltaTime);
            }
        }

        internal static void SetQuit()
        {
            s_HasQuit = true;
        }

        private static void RunStarts()
        {
            for (int round = 0; round < 100 && SceneRegistry.s_PendingStart.Count > 0; round++)
            {
                MonoBehaviour[] pending = SceneRegistry.s_PendingStart.ToArray();
                SceneRegistry.s_PendingStart.Clear();
                foreach (MonoBehaviour behaviour in pending)
                {
                    behaviour.m_StartPending = false;
                    if (behaviour.m_Started || behaviour.m_Destroyed || !behaviour.m_EnabledCalled)
                    {
                        continue;
                    }
                    behaviour.m_Started = true;
                    Lifecycle.Call(behaviour, "Start");
                }
            }
        }

        internal static void QueueInvoke(MonoBehaviour target, string methodName, float delay)
        {
            if (Lifecycle.Find(target.GetType(), methodName) == null)
            {
                Debug.LogError("Trying to Invoke method: " + target.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            s_Invokes.Add(new PendingInvoke { Target = target, Method = methodName, Time = Time.s_Time + delay, Frame = s_FrameIndex });
        }

        private static void RunInvokes()
        {
            PendingInvoke[] due = s_Invokes.FindAll(i => i.Time <= Time.s_Time && i.Frame < s_FrameIndex).ToArray();
            s_Invokes.RemoveAll(i => i.Time <= Time.s_Time && i.Frame < s_FrameIndex);
            foreach (PendingInvoke invoke in due)
            {
                if (invoke.Target != null)
                {
                    Lifecycle.Call(invoke.Target, invoke.Method);
                }
            }
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            s_Destroys.Add(new PendingDestroy { Target = target, Time = Time.s_Time + Math.Max(0f, delay) });
        }

        private static void RunDestroys()
        {
            for (int round = 0; round < 100; round++)
            {
                PendingDestroy[] due = s_Destroys.FindAll(d => d.Time <= Time.s_Time).ToArray();
                if (due.Length == 0)
                {
                    return;
                }
                s_Destroys.RemoveAll(d => d.Time <= Time.s_Time);
                foreach (PendingDestroy destroy in due)
                {
                    Lifecycle.DestroyNow(destroy.Target);
                }
            }
        }
    }
}
