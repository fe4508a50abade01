// Stand-in for PlayMaker (HutongGames.PlayMaker): a small finite state machine. A PlayMakerFSM component runs
// an Fsm of named states; entering a state enters its actions, each frame updates the unfinished ones, and
// once all have finished the FINISHED event is sent. Events move along the active state's transitions.
// States, actions and transitions are added from code, or come from a prefab: PlayMakerFSM's field
// "states" holds [{"name": "State", "actions": [{"type": "Full.Action.Type", "fields": {...}}],
// "transitions": {"EVENT": "Other state"}}]; the first state is the start state. The list is kept as text
// (so Instantiate copies it) and each live machine builds its own actions from it when it awakes.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class FsmEvent
    {
        private static readonly Dictionary<string, FsmEvent> events = new Dictionary<string, FsmEvent>();

        public string Name { get; }
        public FsmEvent(string name) { Name = name; }

        /// <summary>The one event with this name (created on first use).</summary>
        public static FsmEvent GetFsmEvent(string name)
        {
            lock (events)
            {
                if (!events.TryGetValue(name, out var e)) events[name] = e = new FsmEvent(name);
                return e;
            }
        }

        public static FsmEvent Finished => GetFsmEvent("FINISHED");
        public override string ToString() => Name;
    }

    public class FsmState
    {
        private readonly Dictionary<string, string> transitions = new Dictionary<string, string>();

        public string Name { get; set; }
        public Fsm Fsm { get; internal set; }
        public FsmStateAction[] Actions { get; private set; }
        public bool Finished { get; private set; }

        public FsmState(string name, params FsmStateAction[] actions)
        {
            Name = name;
            Actions = actions ?? new FsmStateAction[0];
        }

        /// <summary>Leaves this state for the named state when the event is sent while it is active.</summary>
        public FsmState AddTransition(string eventName, string toState) { transitions[eventName] = toState; return this; }
        internal string TargetOf(FsmEvent e) => e != null && transitions.TryGetValue(e.Name, out var to) ? to : null;

        internal void Enter()
        {
            Finished = false;
            foreach (var a in Actions)
            {
                if (Fsm.ActiveState != this) return;
                a.Init(this);
                a.Finished = false;
                if (a.Enabled) a.OnEnter();
            }
            CheckFinished();
        }

        internal void Update()
        {
            foreach (var a in Actions)
            {
                if (Fsm.ActiveState != this) return;
                if (a.Enabled && !a.Finished) a.OnUpdate();
            }
            CheckFinished();
        }

        internal void Exit()
        {
            foreach (var a in Actions) if (a.Enabled) a.OnExit();
        }

        internal void CheckFinished()
        {
            if (Finished || Fsm.ActiveState != this || Actions.Any(a => a.Enabled && !a.Finished)) return;
            Finished = true;
            Fsm.Event(FsmEvent.Finished);
        }
    }

    public class Fsm
    {
        private readonly List<FsmState> states = new List<FsmState>();

        public string Name { get; set; } = "FSM";
        public MonoBehaviour Owner { get; set; }
        public GameObject GameObject => Owner != null ? Owner.gameObject : null;
        public FsmVariables Variables { get; } = new FsmVariables();
        public string StartState { get; set; }
        public FsmState ActiveState { get; private set; }
        public string ActiveStateName => ActiveState?.Name ?? string.Empty;
        public bool Started { get; private set; }

        public FsmState AddState(FsmState state)
        {
            state.Fsm = this;
            states.Add(state);
            if (StartState == null) StartState = state.Name;
            return state;
        }

        public FsmState GetState(string name) => states.FirstOrDefault(s => s.Name == name);

        /// <summary>Enters the start state.</summary>
        public void Start()
        {
            if (Started) return;
            Started = true;
            if (StartState != null) SetState(StartState);
        }

        public void Update() => ActiveState?.Update();

        /// <summary>Exits the active state and enters the named one.</summary>
        public void SetState(string stateName)
        {
            var next = GetState(stateName);
            if (next == null) return;
            ActiveState?.Exit();
            ActiveState = next;
            next.Enter();
        }

        /// <summary>Follows the active state's transition for the event, if it has one.</summary>
        public void Event(FsmEvent fsmEvent)
        {
            var target = ActiveState?.TargetOf(fsmEvent);
            if (target != null) SetState(target);
        }

        public void Event(string fsmEventName) => Event(FsmEvent.GetFsmEvent(fsmEventName));

        public void Stop()
        {
            ActiveState?.Exit();
            ActiveState = null;
            Started = false;
        }
    }

    /// <summary>A machine's states as a prefab holds them (format in the top comment).</summary>
    [Serializable, JsonConverter(typeof(Reader))]
    public class FsmStatesData
    {
        [SerializeField] private string json;

        internal void AddTo(Fsm fsm)
        {
            if (string.IsNullOrEmpty(json)) return;
            foreach (JObject s in JArray.Parse(json))
            {
                var actions = (s["actions"] ?? new JArray()).Select(a => (FsmStateAction)(a["fields"] ?? new JObject()).ToObject(TypeOf((string)a["type"]))).ToArray();
                var state = fsm.AddState(new FsmState((string)s["name"], actions));
                foreach (var t in (s["transitions"] as JObject ?? new JObject()).Properties()) state.AddTransition(t.Name, (string)t.Value);
            }
        }

        private static Type TypeOf(string name) =>
            AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
            ?? throw new InvalidOperationException("No FSM action type " + name);

        private sealed class Reader : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(FsmStatesData);
            public override bool CanWrite => false;
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
                new FsmStatesData { json = JToken.Load(reader).ToString(Formatting.None) };
        }
    }

    /// <summary>The base of every action: entered with its state, updated each frame until it calls Finish.</summary>
    public abstract class FsmStateAction
    {
        public bool Enabled { get; set; } = true;
        public bool Finished { get; internal set; }
        public FsmState State { get; private set; }
        public Fsm Fsm => State?.Fsm;
        public GameObject Owner => Fsm?.GameObject;

        internal void Init(FsmState state) => State = state;

        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        /// <summary>Marks the action done; the state finishes once all its actions have.</summary>
        public void Finish()
        {
            Finished = true;
            State?.CheckFinished();
        }
    }
}

/// <summary>The component that owns and runs an Fsm on its GameObject.</summary>
public class PlayMakerFSM : MonoBehaviour
{
    private readonly HutongGames.PlayMaker.Fsm fsm = new HutongGames.PlayMaker.Fsm();
    [SerializeField] private HutongGames.PlayMaker.FsmStatesData states;

    public HutongGames.PlayMaker.Fsm Fsm { get { fsm.Owner = this; return fsm; } }
    public string FsmName { get => fsm.Name; set => fsm.Name = value; }
    public HutongGames.PlayMaker.FsmVariables FsmVariables => fsm.Variables;

    public void SendEvent(string eventName) => Fsm.Event(eventName);

    private bool ran;

    private void Awake() => states?.AddTo(Fsm);
    private void Start() { ran = true; Fsm.Start(); }
    private void Update() => Fsm.Update();
    /// <summary>A disabled machine is stopped and starts over from its start state when enabled again.</summary>
    private void OnEnable() { if (ran) Fsm.Start(); }
    private void OnDisable() => fsm.Stop();
}
