// Stand-in for Unity's player loop (no Unity on .NET): the host or a test calls Step(deltaTime) once a
// frame. It runs Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy in Unity's
// order, coroutines, Invoke timers, tweens (through TweenUpdate) and Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        sealed class Routine
        {
            public MonoBehaviour owner;
            public IEnumerator root;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public Coroutine handle;
            public object wait;
            public float resumeAt;
            public bool endOfFrame;
        }

        sealed class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        internal sealed class State
        {
            public bool awoken, started, enabledCalled;
        }

        internal static bool buildingAsset;
        static readonly Dictionary<MonoBehaviour, State> states = new Dictionary<MonoBehaviour, State>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Timer> timers = new List<Timer>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        public static event Action<float, float> TweenUpdate;
        public static event Action Resetting;
        /// <summary>
        /// Exceptions from game code are kept here as well as logged, while Unity only logs them
        /// and goes on.
        /// </summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static void Later(Action action) { nextFrame.Add(action); }

        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            List<Action> due = nextFrame.ToList();
            nextFrame.Clear();
            foreach (Action a in due) Guard(a);
            RunStarts();
            // FixedUpdate and the physics step run exactly once per Step, whatever deltaTime is,
            // while Unity runs them zero or more times a frame to keep a fixed timestep.
            Each("FixedUpdate");
            Physics2D.Step(Guard);
            Each("Update");
            foreach (Routine r in routines.ToList())
            {
                if (!routines.Contains(r) || r.endOfFrame) continue;
                if (Ready(r)) Advance(r);
            }
            foreach (Timer t in timers.ToList())
            {
                if (!timers.Contains(t) || Time.time + 1e-6f < t.due) continue;
                if (t.owner == null) { timers.Remove(t); continue; }
                if (t.repeat > 0f) t.due += t.repeat; else timers.Remove(t);
                MethodInfo m = GameObject.FindMessageMethod(t.owner.GetType(), t.method, null);
                if (m != null) Guard(() => m.Invoke(t.owner, null));
            }
            if (TweenUpdate != null) Guard(() => TweenUpdate(Time.deltaTime, Time.unscaledDeltaTime));
            Each("LateUpdate");
            // WaitForEndOfFrame resumes here right after LateUpdate, with no rendering, while
            // Unity resumes it after every camera and GUI has been rendered.
            foreach (Routine r in routines.ToList())
            {
                if (!routines.Contains(r) || !r.endOfFrame) continue;
                r.endOfFrame = false;
                Advance(r);
            }
            foreach (KeyValuePair<Object, float> d in doomed.ToList())
            {
                if (d.Value > Time.time + 1e-6f) continue;
                doomed.Remove(d);
                DestroyNow(d.Key);
            }
        }

        public static void Reset()
        {
            foreach (GameObject root in GameObject.SceneRoots().ToList()) Guard(() => DestroyNow(root));
            Resetting?.Invoke();
            foreach (GameObject go in GameObject.SceneObjects()) go.isDestroyed = true;
            GameObject.ForgetAll();
            states.Clear();
            pendingStart.Clear();
            routines.Clear();
            timers.Clear();
            doomed.Clear();
            nextFrame.Clear();
            Errors.Clear();
            Time.ResetClock();
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); }
            catch (Exception e) { Report(e); }
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        static MethodInfo Message(Type type, string name)
        {
            if (!messageCache.TryGetValue(type, out var byName)) messageCache[type] = byName = new Dictionary<string, MethodInfo>();
            if (!byName.TryGetValue(name, out MethodInfo m))
            {
                m = GameObject.FindMessageMethod(type, name, null);
                if (m != null && m.GetParameters().Length != 0) m = null;
                byName[name] = m;
            }
            return m;
        }

        static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = Message(b.GetType(), name);
            if (m == null) return;
            Guard(() =>
            {
                object result = m.Invoke(b, null);
                if (result is IEnumerator routine && b.gameObject.activeInHierarchy) StartCoroutine(b, routine);
            });
        }

        static State StateOf(MonoBehaviour b)
        {
            if (!states.TryGetValue(b, out State s)) states[b] = s = new State();
            return s;
        }

        static bool Live(MonoBehaviour b) { return !b.isDestroyed && b.owner != null && !b.owner.isAsset; }

        static void Each(string message)
        {
            foreach (MonoBehaviour b in states.Keys.ToList())
            {
                if (!Live(b) || !b.isActiveAndEnabled || Message(b.GetType(), message) == null) continue;
                if (!states.TryGetValue(b, out State s) || !s.started) continue;
                Call(b, message);
            }
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                List<MonoBehaviour> batch = pendingStart.ToList();
                pendingStart.Clear();
                foreach (MonoBehaviour b in batch)
                {
                    if (!Live(b)) continue;
                    State s = StateOf(b);
                    if (s.started) continue;
                    if (!b.isActiveAndEnabled) continue;
                    s.started = true;
                    Call(b, "Start");
                }
            }
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour b) || c.owner.isAsset) return;
            StateOf(b);
            if (c.owner.activeInHierarchy) Activate(b);
        }

        static void Activate(MonoBehaviour b)
        {
            State s = StateOf(b);
            if (!s.awoken)
            {
                s.awoken = true;
                Call(b, "Awake");
            }
            if (b.isDestroyed || !b.enabled || s.enabledCalled || !b.gameObject.activeInHierarchy) return;
            s.enabledCalled = true;
            Call(b, "OnEnable");
            if (!s.started) pendingStart.Add(b);
        }

        static void Deactivate(MonoBehaviour b, bool stopRoutines)
        {
            State s = StateOf(b);
            if (stopRoutines) StopAllCoroutines(b);
            if (!s.enabledCalled) return;
            s.enabledCalled = false;
            Call(b, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            foreach (MonoBehaviour b in Subtree(go, true).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                if (b.isDestroyed) continue;
                if (nowActive) { if (b.gameObject.activeInHierarchy) Activate(b); }
                else Deactivate(b, true);
            }
        }

        internal static void EnabledChanged(Behaviour c, bool enabled)
        {
            if (!(c is MonoBehaviour b) || c.owner.isAsset) return;
            if (enabled) Activate(b); else Deactivate(b, false);
        }

        static IEnumerable<GameObject> Subtree(GameObject go, bool top)
        {
            if (!top && !go.activeSelf) yield break;
            yield return go;
            foreach (Transform t in go.transform.children.ToList())
                foreach (GameObject g in Subtree(t.gameObject, false)) yield return g;
        }

        internal static void AwakeClone(GameObject go)
        {
            foreach (MonoBehaviour b in Subtree(go, true).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
            {
                StateOf(b);
                if (!b.isDestroyed && b.gameObject.activeInHierarchy) Activate(b);
            }
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (obj.destroyQueued) return;
            if (delay <= 0f) obj.destroyQueued = true;
            doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.isDestroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToList()) Teardown(c);
                go.isDestroyed = true;
                go.transform.Unlink();
                GameObject.Forget(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is ignored here without a message, while Unity logs an
                // error and tells you to destroy the GameObject instead.
                if (c is Transform) return;
                Teardown(c);
                c.owner?.components.Remove(c);
            }
            else obj.isDestroyed = true;
        }

        static void Teardown(Component c)
        {
            if (c is MonoBehaviour b && states.TryGetValue(b, out State s))
            {
                Deactivate(b, true);
                if (s.awoken) Call(b, "OnDestroy");
                states.Remove(b);
                timers.RemoveAll(t => t.owner == b);
            }
            c.isDestroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, root = routine, handle = new Coroutine() };
            r.stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.handle;
        }

        static bool Ready(Routine r)
        {
            switch (r.wait)
            {
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                case WaitForSeconds _: return Time.time + 1e-6f >= r.resumeAt;
                default: return true;
            }
        }

        static void Advance(Routine r)
        {
            while (true)
            {
                if (r.owner == null) { Finish(r); return; }
                IEnumerator top = r.stack.Peek();
                bool moved = false;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(r); return; }
                if (!moved)
                {
                    r.stack.Pop();
                    if (r.stack.Count == 0) { Finish(r); return; }
                    continue;
                }
                object current = top.Current;
                r.wait = current;
                switch (current)
                {
                    case WaitForSeconds w: r.resumeAt = Time.time + w.seconds; return;
                    case WaitForEndOfFrame _: r.endOfFrame = true; return;
                    case Coroutine c: if (c.done) continue; return;
                    case AsyncOperation op: if (op.isDone) continue; return;
                    case IEnumerator nested: r.stack.Push(nested); continue;
                    default: return;
                }
            }
        }

        static void Finish(Routine r)
        {
            routines.Remove(r);
            r.handle.done = true;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine handle)
        {
            Routine r = routines.FirstOrDefault(x => x.owner == owner && x.handle == handle);
            if (r != null) Finish(r);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Routine r = routines.FirstOrDefault(x => x.owner == owner && x.root == routine);
            if (r != null) Finish(r);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Routine r in routines.Where(x => ReferenceEquals(x.owner, owner)).ToList()) Finish(r);
        }

        internal static void Invoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            timers.Add(new Timer { owner = owner, method = method, due = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && (method == null || t.method == method));
        }
    }
}
