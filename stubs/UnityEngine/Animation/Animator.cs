// Stand-in for the Unity engine's Animator (UnityEngine): parameters kept, played states recorded,
// StateMachineBehaviour callbacks on state changes and each frame; nothing is animated.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        class LayerState
        {
            public string name;
            public int hash;
        }

        enum ParamKind { Float, Int, Bool, Trigger }
        class Param { public ParamKind kind; public float value; }

        static readonly List<Animator> live = new List<Animator>();
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();

        [SerializeField] float speedValue = 1f;
        [SerializeField] List<StateMachineBehaviour> behaviourTemplates = new List<StateMachineBehaviour>();
        [SerializeField] List<string> behaviourStates = new List<string>();

        List<StateMachineBehaviour> behaviours;
        bool initialized;
        readonly Dictionary<int, Param> parameters = new Dictionary<int, Param>();
        readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();

        // Stand-in only: each state entered by Play, by name ("#hash" when played by an unknown hash), in order.
        public readonly List<string> PlayedStates = new List<string>();
        // Stand-in only: each trigger set (SetTrigger), by name, in order.
        public readonly List<string> TriggersSet = new List<string>();

        static Animator() { EngineLoop.RegisterSystem("animator", update: UpdateAll, reset: () => live.Clear()); }

        public Animator() { live.Add(this); }

        public float speed { get { return speedValue; } set { speedValue = value; } }
        // True once the Animator has been live and enabled (the engine initialises it then).
        public bool isInitialized { get { return initialized; } }

        // ---- hashes ----
        public static int StringToHash(string name)
        {
            if (name == null) name = "";
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            lock (hashNames) hashNames[hash] = name;
            return hash;
        }

        static string NameOf(int hash)
        {
            lock (hashNames) return hashNames.TryGetValue(hash, out string n) ? n : "#" + hash;
        }

        // ---- parameters ----
        Param Get(int id, ParamKind kind)
        {
            // Setting a parameter that does not exist creates it here, of whatever kind the setter
            // names; Unity's Animator only warns that the parameter does not exist and changes
            // nothing.
            if (!parameters.TryGetValue(id, out Param p)) parameters[id] = p = new Param { kind = kind };
            return p;
        }

        public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Get(id, ParamKind.Int).value = value; }
        public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Get(id, ParamKind.Bool).value = value ? 1f : 0f; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { return parameters.TryGetValue(id, out Param p) && p.value != 0f; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id)
        {
            Get(id, ParamKind.Trigger).value = 1f;
            TriggersSet.Add(NameOf(id));
        }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { Get(id, ParamKind.Trigger).value = 0f; }

        // Stand-in only: true while the trigger is set (SetTrigger) and not reset (ResetTrigger); no
        // state machine consumes it here.
        public bool GetTriggerSet(string name)
        {
            return parameters.TryGetValue(StringToHash(name), out Param p) && p.kind == ParamKind.Trigger && p.value != 0f;
        }

        // ---- states ----
        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Enter(stateNameHash, layer, normalizedTime); }

        void Enter(int hash, int layer, float normalizedTime)
        {
            if (layer < 0) layer = 0;
            string stateName = NameOf(hash);
            PlayedStates.Add(stateName);
            layers.TryGetValue(layer, out LayerState current);
            if (current != null && current.hash == hash && float.IsNegativeInfinity(normalizedTime)) return;
            // Any hash is entered as a state, even one no controller defines, where Unity's
            // Animator only warns that the state could not be found.
            var next = new LayerState { name = stateName, hash = hash };
            // The exit and enter callbacks and the new current state take effect inside this call,
            // where Unity's Animator applies Play on its next update, so
            // GetCurrentAnimatorStateInfo there still gives the old state.
            bool notify = isActiveAndEnabled;
            if (current != null && notify) Notify(current, layer, (b, info) => b.OnStateExit(this, info, layer));
            layers[layer] = next;
            if (notify) Notify(next, layer, (b, info) => b.OnStateEnter(this, info, layer));
        }

        void Notify(LayerState state, int layer, Action<StateMachineBehaviour, AnimatorStateInfo> call)
        {
            List<StateMachineBehaviour> all = Behaviours();
            for (int i = 0; i < all.Count; i++)
            {
                string on = i < behaviourStates.Count ? behaviourStates[i] : null;
                if (on != null && on != state.name) continue;
                if (all[i] == null) continue;
                try { call(all[i], Info(state, layer)); }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }

        AnimatorStateInfo Info(LayerState s, int layer)
        {
            if (s == null) return new AnimatorStateInfo();
            // The full path uses "Base Layer" or "Layer n" rather than the controller's own layer
            // names, and the tag is always the hash of an empty string, where Unity's Animator
            // reads both from the controller.
            return new AnimatorStateInfo
            {
                m_Name = s.hash,
                m_FullPath = StringToHash((layer == 0 ? "Base Layer" : "Layer " + layer) + "." + s.name),
                m_Tag = StringToHash(""),
            };
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            layers.TryGetValue(layerIndex, out LayerState s);
            return Info(s, layerIndex);
        }

        // The engine's update of each layer's state.
        internal void Update()
        {
            foreach (var pair in layers.ToList())
            {
                if (isActiveAndEnabled && layers.TryGetValue(pair.Key, out LayerState s) && s == pair.Value)
                    Notify(s, pair.Key, (b, info) => b.OnStateUpdate(this, info, pair.Key));
            }
        }

        protected override void EnabledChanged() { if (isActiveAndEnabled) initialized = true; }
        internal override void LiveChanged(bool live) { if (live && enabledValue) initialized = true; }

        static void UpdateAll()
        {
            live.RemoveAll(a => a.destroyed);
            foreach (Animator a in live.ToList())
                if (!a.destroyed && a.isActiveAndEnabled) a.Update();
        }

        // ---- behaviours ----
        List<StateMachineBehaviour> Behaviours()
        {
            if (behaviours == null)
            {
                // A clone gets its own instances of the behaviours, as the engine makes for each Animator.
                behaviours = new List<StateMachineBehaviour>();
                foreach (StateMachineBehaviour t in behaviourTemplates)
                {
                    if (t == null) { behaviours.Add(null); continue; }
                    var copy = Instantiate(t);
                    copy.name = t.name;
                    behaviours.Add(copy);
                }
            }
            return behaviours;
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour { return Behaviours().OfType<T>().FirstOrDefault(); }

        // Stand-in only: attaches a behaviour to a state by name, or to every state of the layers
        // (the state machine) when stateName is null. This Animator uses that very instance.
        public void AddBehaviour(StateMachineBehaviour behaviour, string stateName = null)
        {
            Behaviours().Add(behaviour);
            behaviourTemplates.Add(behaviour);
            behaviourStates.Add(stateName);
        }
    }
}
