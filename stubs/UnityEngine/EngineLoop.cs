// Stand-in for the Unity engine's player loop (UnityEngine.EngineLoop, driven by the caller): sends Start/Update/LateUpdate, advances Time, resumes coroutines and Invokes, runs deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly List<(Object target, float time)> timedDestroys = new List<(Object, float)>();
        private static readonly List<Func<bool>> frameTasks = new List<Func<bool>>();

        /// <summary>Raised once per frame, after the components' Update and the coroutines.</summary>
        public static event Action Updating;

        /// <summary>Runs one frame of deltaTime seconds (unscaled).</summary>
        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            // The frame time is used exactly as given. Unity caps Time.deltaTime at
            // Time.maximumDeltaTime, but this stub never does, so one long Step moves scaled time,
            // and every WaitForSeconds and Invoke, by the full amount.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += deltaTime;

            RunFrameTasks();
            for (int i = timedDestroys.Count - 1; i >= 0; i--)
            {
                if (timedDestroys[i].time <= Time.time)
                {
                    Object.Destroy(timedDestroys[i].target);
                    timedDestroys.RemoveAt(i);
                }
            }

            SendStarts();
            // This stub sends no FixedUpdate message at all. Unity calls FixedUpdate on fixed time
            // steps before Update.
            SendToStarted("Update");
            InvokeScheduler.Run();
            CoroutineRunner.Resume(false);
            Guarded(Updating);
            SendToStarted("LateUpdate");
            CoroutineRunner.Resume(true);
            ProcessDestroyQueue();
            behaviours.RemoveAll(b => b.isDestroyed);
        }

        /// <summary>Sends a per-frame message to the enabled behaviours that have started.</summary>
        private static void SendToStarted(string message)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.enabledState && b.started && !b.isDestroyed)
                    MessageDispatcher.Send(b, message);
        }

        private static void SendStarts()
        {
            // Components enabled by a Start get their own Start in the same frame.
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Behaviour b in behaviours.ToArray())
                {
                    if (!b.enabledState || b.started || b.isDestroyed) continue;
                    any = true;
                    b.started = true;
                    object result = MessageDispatcher.Send(b, "Start");
                    if (result is IEnumerator routine && b is MonoBehaviour mb && !mb.isDestroyed)
                        mb.StartCoroutine(routine);
                }
            }
        }

        internal static void Register(Component component)
        {
            if (component is Behaviour b)
                behaviours.Add(b);
        }

        internal static void QueueDestroy(Object target) => destroyQueue.Add(target);

        internal static void ScheduleDestroy(Object target, float time) => timedDestroys.Add((target, time));

        /// <summary>Runs a task at the start of each next frame until it answers true.</summary>
        internal static void AddFrameTask(Func<bool> task) => frameTasks.Add(task);

        private static void RunFrameTasks()
        {
            Func<bool>[] tasks = frameTasks.ToArray();
            frameTasks.Clear();
            foreach (Func<bool> task in tasks)
            {
                bool done = true;
                Guarded(() => done = task());
                if (!done)
                    frameTasks.Add(task);
            }
        }

        /// <summary>As in Unity, an exception thrown by a callback is logged and the frame goes on.</summary>
        private static void Guarded(Action action)
        {
            try
            {
                action?.Invoke();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                Object[] pending = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object target in pending)
                    Object.DestroyNow(target);
            }
        }

        /// <summary>Every live behaviour, for messages sent to all (OnApplicationQuit...).</summary>
        internal static IEnumerable<Behaviour> Behaviours => behaviours.ToArray();
    }

    /// <summary>Finds engine messages (Awake, Update...) by name on the most derived type, public or not, and sends them.</summary>
    internal static class MessageDispatcher
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        private static MethodInfo Find(Type type, string methodName)
        {
            if (cache.TryGetValue((type, methodName), out MethodInfo method))
                return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null) break;
            }
            cache[(type, methodName)] = method;
            return method;
        }

        /// <summary>Sends a message if the object has it; an exception is logged, as Unity does.</summary>
        public static object Send(Object target, string methodName)
        {
            MethodInfo method = Find(target.GetType(), methodName);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        /// <summary>Invoke/StartCoroutine(string): the named method must exist.</summary>
        public static object Invoke(Object target, string methodName)
        {
            if (Find(target.GetType(), methodName) == null)
            {
                Debug.LogError($"Trying to Invoke method: {target.GetType().Name}.{methodName} couldn't be called.");
                return null;
            }
            return Send(target, methodName);
        }
    }

    /// <summary>Runs the coroutines started by MonoBehaviours.</summary>
    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        /// <summary>Moves a coroutine on until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.Finished)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.Finished) return;
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    // Nested routines run inside this coroutine.
                    co.Stack.Push(nested);
                    continue;
                }
                co.Waiting = yielded;
                co.WaitFrame = Time.frameCount;
                if (yielded is WaitForSeconds wait)
                    co.ResumeTime = Time.time + wait.Seconds;
                return;
            }
        }

        private static bool IsReady(Coroutine co, bool endOfFrame)
        {
            switch (co.Waiting)
            {
                case WaitForEndOfFrame _:
                    return endOfFrame;
                case WaitForSeconds _:
                    return !endOfFrame && Time.frameCount > co.WaitFrame && Time.time >= co.ResumeTime;
                case Coroutine other:
                    return !endOfFrame && other.Finished;
                case AsyncOperation operation:
                    return !endOfFrame && operation.isDone;
                default:
                    return !endOfFrame && Time.frameCount > co.WaitFrame;
            }
        }

        public static void Resume(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.Finished || !IsReady(co, endOfFrame)) continue;
                if (co.Owner.isDestroyed) { Finish(co); continue; }
                co.Waiting = null;
                Advance(co);
            }
        }

        private static void Finish(Coroutine co)
        {
            co.Finished = true;
            running.Remove(co);
        }

        public static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.Owner == owner)
                Finish(coroutine);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running.ToArray())
                if (ReferenceEquals(co.Owner, owner))
                    Finish(co);
        }
    }

    /// <summary>MonoBehaviour.Invoke, on scaled time.</summary>
    internal static class InvokeScheduler
    {
        private sealed class Entry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public bool Cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        public static void Add(MonoBehaviour owner, string method, float delay) =>
            entries.Add(new Entry { Owner = owner, Method = method, Time = UnityEngine.Time.time + delay });

        public static void Cancel(MonoBehaviour owner, string method)
        {
            foreach (Entry e in entries.ToArray())
            {
                if (ReferenceEquals(e.Owner, owner) && (method == null || e.Method == method))
                {
                    e.Cancelled = true;
                    entries.Remove(e);
                }
            }
        }

        public static void Run()
        {
            foreach (Entry e in entries.ToArray())
            {
                if (e.Cancelled || e.Time > UnityEngine.Time.time) continue;
                if (e.Owner.isDestroyed) { entries.Remove(e); continue; }
                entries.Remove(e);
                MessageDispatcher.Invoke(e.Owner, e.Method);
            }
        }
    }
}
