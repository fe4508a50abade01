// Stand-in for the Unity engine's animation (Animator, controllers, state machine behaviours).
// Nothing is animated. The Animator keeps its parameters and runs one state at a time: Play, a
// trigger, or a changed int/bool parameter enters a new state on the animator's next update; the
// state's normalizedTime advances with the loop (one cycle per controller stateLength seconds),
// and the controller's StateMachineBehaviours get OnStateEnter/Update/Exit, so completion
// callbacks the game waits for still come. There are never transitions in progress. A clip's
// animation events call methods by name on the behaviours of the animator's GameObject; an event
// naming a parameter belongs to the clip of the state that setting that bool/trigger enters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool loop { get; internal set; }
    }

    public class Avatar : Object { }

    /// <summary>A call to a method of the animated object's behaviours at a time of the state's cycle:
    /// in every state, or (parameter set) only in a state entered by setting that bool to true or that trigger.</summary>
    public class AnimationEvent
    {
        public string functionName;
        public float time;
        public string parameter;
    }

    /// <summary>A controller asset: its parameters, the behaviours on its states, the length of a state's
    /// cycle and the animation events each cycle sends to the animator's GameObject.</summary>
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        public List<AnimationEvent> events = new List<AnimationEvent>();
        public float stateLength = 1f;
        public bool loopStates = true;

        internal override Object CloneObject(Transform parent, Placement placement = default)
        {
            var clone = (RuntimeAnimatorController)base.CloneObject(parent, placement);
            clone.parameters = new List<AnimatorControllerParameter>(parameters);
            clone.events = new List<AnimationEvent>(events);
            clone.behaviours = behaviours.Select(b => (StateMachineBehaviour)b.CloneObject(null)).ToList();
            return clone;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private readonly Dictionary<int, object> values = new Dictionary<int, object>();
        private readonly HashSet<int> triggers = new HashSet<int>();
        private AnimatorStateInfo state;
        private bool inState;
        private int? nextState;
        private int? cause, nextCause;
        private float startTime;

        public float speed { get; set; } = 1f;
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isInitialized => runtimeAnimatorController != null;

        /// <summary>A stable hash of a state or parameter name (FNV-1a).</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (var c in name ?? string.Empty) h = (h ^ c) * 16777619;
                lock (names) names[(int)h] = name;
                return (int)h;
            }
        }

        public int parameterCount => parameters.Length;
        public AnimatorControllerParameter GetParameter(int index) => parameters[index];
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = runtimeAnimatorController?.parameters.ToList() ?? new List<AnimatorControllerParameter>();
                foreach (var pair in values)
                    if (list.All(p => p.nameHash != pair.Key))
                        list.Add(new AnimatorControllerParameter { name = names.TryGetValue(pair.Key, out var n) ? n : pair.Key.ToString(), type = TypeOf(pair.Key, pair.Value) });
                return list.ToArray();
            }
        }
        private AnimatorControllerParameterType TypeOf(int id, object v) =>
            triggers.Contains(id) ? AnimatorControllerParameterType.Trigger : v is float ? AnimatorControllerParameterType.Float : v is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Bool;

        private T Get<T>(int id)
        {
            if (values.TryGetValue(id, out var v) && v is T t) return t;
            var p = runtimeAnimatorController?.parameters.FirstOrDefault(x => x.nameHash == id);
            object d = p == null ? null : typeof(T) == typeof(float) ? p.defaultFloat : typeof(T) == typeof(int) ? p.defaultInt : (object)p.defaultBool;
            return d is T dt ? dt : default;
        }
        private void Set(int id, object v, bool changesState)
        {
            var changed = !values.TryGetValue(id, out var old) || !Equals(old, v);
            values[id] = v;
            if (!changed || !changesState) return;
            nextState = nextState ?? state.hash + 1;
            if (Equals(v, true)) nextCause = id;
        }

        public float GetFloat(int id) => Get<float>(id);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public void SetFloat(int id, float value) => Set(id, value, false);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public int GetInteger(int id) => Get<int>(id);
        public void SetInteger(int id, int value) => Set(id, value, true);
        public bool GetBool(int id) => Get<bool>(id);
        public void SetBool(int id, bool value) => Set(id, value, true);
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetTrigger(int id) { triggers.Add(id); Set(id, true, true); }
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void ResetTrigger(int id) { triggers.Add(id); values[id] = false; }

        public bool IsInTransition(int layerIndex) => false;

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) { nextState = stateNameHash; nextCause = null; startTime = normalizedTime; }

        /// <summary>Back to the default state with parameters at their defaults.</summary>
        public void Rebind()
        {
            values.Clear();
            if (inState) Exit();
            nextState = 0;
            nextCause = null;
        }

        private IEnumerable<StateMachineBehaviour> Behaviours => runtimeAnimatorController?.behaviours.Where(b => b).ToArray() ?? Enumerable.Empty<StateMachineBehaviour>();
        private void Exit() { inState = false; foreach (var b in Behaviours) b.OnStateExit(this, state, 0); }

        /// <summary>Advances the animator by deltaTime seconds (the loop calls it every frame).</summary>
        public void Update(float deltaTime)
        {
            if (runtimeAnimatorController == null) return;
            if (!inState || nextState.HasValue)
            {
                if (inState) Exit();
                foreach (var t in triggers) values[t] = false;
                var length = Mathf.Max(runtimeAnimatorController.stateLength, 0.0001f);
                state = new AnimatorStateInfo { hash = nextState ?? 0, length = length, loop = runtimeAnimatorController.loopStates, normalizedTime = startTime };
                nextState = null; inState = true; startTime = 0f;
                cause = nextCause; nextCause = null;
                foreach (var b in Behaviours) b.OnStateEnter(this, state, 0);
                return;
            }
            var before = state.normalizedTime;
            var time = before + deltaTime * speed / state.length;
            state.normalizedTime = state.loop ? time : Mathf.Min(time, 1f);
            foreach (var b in Behaviours) b.OnStateUpdate(this, state, 0);
            SendEvents(before, state.normalizedTime);
        }

        /// <summary>Sends the events whose time (in cycles) lies in (from, to]; an event at 0 fires on the first step.</summary>
        private void SendEvents(float from, float to)
        {
            if (to <= from) return;
            if (from == 0f) from = -1e-6f;
            foreach (var e in runtimeAnimatorController.events.ToArray())
            {
                if (e.parameter != null && StringToHash(e.parameter) != cause) continue;
                var at = e.time / state.length;
                var next = at + Mathf.Max(0f, Mathf.Floor(from - at) + 1f);
                if (next <= to) PlayerLoop.Send(gameObject, e.functionName, null);
            }
        }

        private void Update() => Update(Time.deltaTime);
        private void OnDisable() { if (inState) Exit(); }
    }
}
