// Stand-in for the MovementEffects coroutine scheduler plugin: runs coroutines, delayed and periodic calls from the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        private static Timing _instance;

        private readonly List<CoroutineHandle> _work = new List<CoroutineHandle>();

        private static Timing Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("Timing").AddComponent<Timing>();
                }
                return _instance;
            }
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine)
        {
            CoroutineHandle handle = new CoroutineHandle(coroutine, float.NaN);
            Step(handle);
            if (!handle.Done)
            {
                Instance._work.Add(handle);
            }
            return handle;
        }

        public static float WaitForSeconds(float seconds)
        {
            return Time.time + seconds;
        }

        public static CoroutineHandle CallDelayed(float delay, Action action)
        {
            return Schedule(Delayed(action), Time.time + delay);
        }

        public static CoroutineHandle CallPeriodically(float timeframe, float period, Action action)
        {
            float start = Time.time;
            return Schedule(Periodically(start + timeframe, start + period, period, action), start + period);
        }

        public static void KillCoroutines(CoroutineHandle handle)
        {
            if (handle != null)
            {
                handle.Done = true;
            }
        }

        /// <summary>
        /// Every coroutine is stepped from Update here. The plugin also offers other segments, such
        /// as FixedUpdate and LateUpdate, which are chosen by an extra argument that this stub
        /// lacks.
        /// </summary>
        private void Update()
        {
            foreach (CoroutineHandle handle in _work.ToArray())
            {
                if (!handle.Done && Time.frameCount >= handle.ReadyFrame
                    && (float.IsNaN(handle.ResumeAt) || Time.time >= handle.ResumeAt))
                {
                    Step(handle);
                }
            }
            _work.RemoveAll(handle => handle.Done);
        }

        private static CoroutineHandle Schedule(IEnumerator<float> routine, float resumeAt)
        {
            CoroutineHandle handle = new CoroutineHandle(routine, resumeAt);
            Instance._work.Add(handle);
            return handle;
        }

        private static void Step(CoroutineHandle handle)
        {
            try
            {
                if (handle.Routine.MoveNext() && !handle.Done)
                {
                    handle.ResumeAt = handle.Routine.Current;
                    handle.ReadyFrame = Time.frameCount + 1;
                }
                else
                {
                    handle.Done = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"{e.GetType().Name}: {e.Message}");
                handle.Done = true;
            }
        }

        private static IEnumerator<float> Delayed(Action action)
        {
            action();
            yield break;
        }

        private static IEnumerator<float> Periodically(float end, float next, float period, Action action)
        {
            while (next <= end)
            {
                action();
                next += period;
                if (next <= end)
                {
                    yield return next;
                }
            }
        }
    }

    public class CoroutineHandle
    {
        internal readonly IEnumerator<float> Routine;
        internal float ResumeAt;
        internal int ReadyFrame;
        internal bool Done;

        internal CoroutineHandle(IEnumerator<float> routine, float resumeAt)
        {
            Routine = routine;
            ResumeAt = resumeAt;
        }
    }
}
