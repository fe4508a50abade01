// Stand-in for the Unity engine: the frame loop that runs behaviours' messages, coroutines,
// Invoke and posted async continuations. The start program calls RunFrame once per frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly List<Behaviour> behaviours = new List<Behaviour>();
        private static readonly HashSet<Behaviour> awoken = new HashSet<Behaviour>();
        private static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly LoopSynchronizationContext syncContext = new LoopSynchronizationContext();

        public static event Action BeforeFrame;
        public static bool QuitRequested { get; internal set; }

        /// <summary>Installs the loop's synchronization context on the calling thread.</summary>
        public static void Install() => SynchronizationContext.SetSynchronizationContext(syncContext);

        private sealed class InvokeEntry { public MonoBehaviour target; public string method; public float time; }

        private static readonly Dictionary<(Type, string, Type), MethodInfo> messageMethods = new Dictionary<(Type, string, Type), MethodInfo>();

        /// <summary>The method a message calls on a type (the most derived one), or null; cached.</summary>
        private static MethodInfo FindMessage(Type targetType, string message, object[] args)
        {
            var key = (targetType, message, args.Length == 0 ? null : args[0]?.GetType() ?? typeof(object));
            lock (messageMethods)
                if (messageMethods.TryGetValue(key, out var cached)) return cached;
            MethodInfo m = null;
            for (var type = targetType; m == null && type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                m = type.GetMethod(message, AnyInstance | BindingFlags.DeclaredOnly, null,
                    args.Select(a => a?.GetType() ?? typeof(object)).ToArray(), null)
                    ?? type.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
            lock (messageMethods) messageMethods[key] = m;
            return m;
        }

        internal static void Call(Object target, string message, params object[] args)
        {
            var m = FindMessage(target.GetType(), message, args);
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Send(GameObject go, string method, object value)
        {
            // A message that no behaviour has is skipped without a word, while Unity's
            // SendMessage, with its default option of requiring a receiver, logs an error when
            // nothing takes the message.
            foreach (var c in go.components.OfType<MonoBehaviour>().ToArray()) Call(c, method, value == null ? Array.Empty<object>() : new[] { value });
        }

        internal static void OnAdded(Behaviour b)
        {
            if (b.gameObject.activeInHierarchy) Awaken(b);
        }

        private static void Awaken(Behaviour b)
        {
            if (!awoken.Add(b)) return;
            behaviours.Add(b);
            Call(b, "Awake");
            if (b && b.isActiveAndEnabled) Call(b, "OnEnable");
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (var b in go.GetComponentsInChildren<Behaviour>(true))
            {
                if (active ? !b.gameObject.activeInHierarchy : !ActiveBelow(b.gameObject, go)) continue;
                if (active) { if (!awoken.Contains(b)) Awaken(b); else if (b.enabled) Call(b, "OnEnable"); }
                else if (awoken.Contains(b)) { if (b.enabled) Call(b, "OnDisable"); StopAllCoroutines(b as MonoBehaviour); }
            }
        }

        /// <summary>True when obj and its parents up to (not including) top are active themselves.</summary>
        private static bool ActiveBelow(GameObject obj, GameObject top)
        {
            for (var t = obj.transform; t != null && t != top.transform; t = t.parent) if (!t.gameObject.activeSelf) return false;
            return true;
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!awoken.Contains(b) || !b.gameObject.activeInHierarchy) return;
            Call(b, b.enabled ? "OnEnable" : "OnDisable");
        }

        internal static void OnDestroyed(Behaviour b)
        {
            if (awoken.Contains(b))
            {
                if (b.isActiveAndEnabled) Call(b, "OnDisable");
                Call(b, "OnDestroy");
            }
            StopAllCoroutines(b as MonoBehaviour);
            CancelInvoke(b as MonoBehaviour);
            behaviours.Remove(b);
            awoken.Remove(b);
            started.Remove(b);
        }

        internal static void ScheduleDestroy(Object o, float delay)
        {
            if (delay <= 0f) { lock (pendingDestroy) pendingDestroy.Add(o); return; }
            DelayedDestroy.Add((Time.time + delay, o));
        }
        private static readonly List<(float time, Object obj)> DelayedDestroy = new List<(float, Object)>();

        public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner is object && !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            if (co.Step()) coroutines.Add(co);
            return co;
        }

        public static void StopCoroutine(Coroutine co) { if (co != null) { co.stopped = true; coroutines.Remove(co); } }
        public static void StopCoroutine(MonoBehaviour owner, IEnumerator routine) => coroutines.Where(c => c.owner == owner && c.Root == routine).ToList().ForEach(StopCoroutine);
        public static void StopAllCoroutines(MonoBehaviour owner) { if (owner != null) coroutines.Where(c => c.owner == owner).ToList().ForEach(StopCoroutine); }

        internal static void Invoke(MonoBehaviour target, string method, float delay) =>
            invokes.Add(new InvokeEntry { target = target, method = method, time = Time.time + delay });
        private static void CancelInvoke(MonoBehaviour target)
        {
            if (target == null) return;
            invokes.RemoveAll(i => i.target == target);
        }

        /// <summary>Runs one frame: Start for new behaviours, Update, coroutines, Invoke,
        /// posted continuations, LateUpdate, then end-of-frame coroutines and destruction.</summary>
        public static void RunFrame(float deltaTime)
        {
            if (SynchronizationContext.Current != syncContext) Install();
            Time.Advance(deltaTime);
            Input.NewFrame();
            if (BeforeFrame != null)
                foreach (Action handler in BeforeFrame.GetInvocationList())
                    try { handler(); } catch (Exception e) { Debug.LogException(e); }
            foreach (var b in behaviours.ToArray())
                if (b && b.isActiveAndEnabled && started.Add(b)) Call(b, "Start");
            foreach (var b in behaviours.ToArray())
                if (b && b.isActiveAndEnabled && started.Contains(b)) Call(b, "Update");
            SceneManagement.SceneManager.Advance();
            syncContext.RunPending();
            foreach (var co in coroutines.ToArray())
                if (!co.stopped && !co.waitsForEndOfFrame && co.lastStepFrame != Time.frameCount && !co.Step()) coroutines.Remove(co);
            foreach (var inv in invokes.ToArray())
            {
                if (!inv.target) { invokes.Remove(inv); continue; }
                if (inv.time > Time.time) continue;
                invokes.Remove(inv);
                // A method name the target lacks is dropped without a word by Call, while Unity
                // logs an error that the invoked method couldn't be called.
                Call(inv.target, inv.method);
            }
            foreach (var (time, obj) in DelayedDestroy.ToArray())
                if (time <= Time.time) { DelayedDestroy.Remove((time, obj)); Object.DestroyImmediate(obj); }
            foreach (var b in behaviours.ToArray())
                if (b && b.isActiveAndEnabled && started.Contains(b)) Call(b, "LateUpdate");
            foreach (var co in coroutines.ToArray())
                if (!co.stopped && co.waitsForEndOfFrame && !co.Step()) coroutines.Remove(co);
            Object[] toDestroy;
            lock (pendingDestroy) { toDestroy = pendingDestroy.ToArray(); pendingDestroy.Clear(); }
            foreach (var o in toDestroy) Object.DestroyImmediate(o);
        }

        /// <summary>Runs the action on the loop thread at the next frame (from any thread).</summary>
        internal static void Post(Action action) => syncContext.Post(_ => action(), null);

        /// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every behaviour.</summary>
        public static void SendApplicationMessage(string message, params object[] args)
        {
            foreach (var b in behaviours.ToArray()) if (b) Call(b, message, args);
        }

        /// <summary>The app goes to the background for the given seconds and comes back (the host's part): every
        /// behaviour gets OnApplicationPause(true), the real-time clock runs on by the pause, then OnApplicationPause(false).</summary>
        public static void PauseApplication(float seconds)
        {
            SendApplicationMessage("OnApplicationPause", true);
            Time.AdvanceRealtime(seconds);
            SendApplicationMessage("OnApplicationPause", false);
        }

        private sealed class LoopSynchronizationContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
            public void RunPending()
            {
                int count;
                lock (queue) count = queue.Count;
                for (int i = 0; i < count; i++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (queue) item = queue.Dequeue();
                    try { item.d(item.state); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped;
        internal bool waitsForEndOfFrame;
        internal bool done;
        internal int lastStepFrame = -1;
        private float resumeAt;
        private object waiting;
        internal IEnumerator Root { get; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; Root = routine; stack.Push(routine); }

        /// <summary>Advances the coroutine; false once it has finished.</summary>
        internal bool Step()
        {
            lastStepFrame = Time.frameCount;
            waitsForEndOfFrame = false;
            if (owner is object && !owner) { done = true; return false; }
            if (!IsReady(waiting)) return true;
            waiting = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return false; }
                if (!moved) { stack.Pop(); continue; }
                var current = top.Current;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                waiting = current;
                if (current is WaitForSeconds wfs) resumeAt = Time.time + wfs.seconds;
                if (current is WaitForEndOfFrame) { waitsForEndOfFrame = true; waiting = null; }
                if (!IsReady(waiting)) return true;
                if (current == null || current is WaitForEndOfFrame || current is YieldInstruction) return true;
                waiting = null;
                return true;
            }
            done = true;
            return false;
        }

        private bool IsReady(object w)
        {
            switch (w)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= resumeAt;
                case Coroutine c: return c.done || c.stopped;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                // A yielded Task holds the coroutine until the task completes, while Unity does
                // not know Task and resumes a coroutine yielding one on the next frame.
                case System.Threading.Tasks.Task t: return t.IsCompleted;
                default: return true;
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float until = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public float waitTime { get; set; }
        /// <summary>The wait starts when first checked and rearms once over, so an instance can be yielded again.</summary>
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                var wait = Time.realtimeSinceStartup < until;
                if (!wait) until = -1f;
                return wait;
            }
        }
        public override void Reset() => until = -1f;
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        private Action<AsyncOperation> completedHandlers;
        /// <summary>A handler added after completion is called at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else completedHandlers += value; }
            remove => completedHandlers -= value;
        }
        internal void Complete()
        {
            progress = 1f; isDone = true;
            var handlers = completedHandlers; completedHandlers = null;
            if (handlers != null)
                foreach (Action<AsyncOperation> handler in handlers.GetInvocationList())
                    try { handler(this); } catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Lets the game's code await an operation; the rest of the method runs when it completes.</summary>
        public Awaiter GetAwaiter() => new Awaiter(this);

        public readonly struct Awaiter : System.Runtime.CompilerServices.INotifyCompletion
        {
            private readonly AsyncOperation op;
            internal Awaiter(AsyncOperation op) { this.op = op; }
            public bool IsCompleted => op.isDone;
            public void OnCompleted(Action continuation) => op.completed += _ => continuation();
            public void GetResult() { }
        }
    }
}
