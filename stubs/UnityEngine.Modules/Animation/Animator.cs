// Stand-in for UnityEngine.Animator and its controller types: a plain state machine over the controller's states, advanced once a frame.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Playables;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
        public int nameHash => Animator.StringToHash(name);
    }

    public struct AnimatorStateInfo
    {
        internal int m_FullPath, m_Name, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed, m_SpeedMultiplier;
        internal bool m_Loop;

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return hash == m_FullPath || hash == m_Name;
        }
        public bool IsTag(string tag) => Animator.StringToHash(tag) == m_Tag;
        public int fullPathHash => m_FullPath;
        public int shortNameHash => m_Name;
        public int nameHash => m_FullPath;
        public int tagHash => m_Tag;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => m_SpeedMultiplier;
        public bool loop => m_Loop;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip m_Clip;
        internal float m_Weight;
        public AnimationClip clip => m_Clip;
        public float weight => m_Weight;
    }

    /// <summary>Script that a controller's states call as the Animator enters, stays in and leaves them.</summary>
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// An animation controller. The stand-in keeps its states (name, clip, speed, loop, the state that
    /// follows when a non-looping state ends), transitions taken on a parameter (trigger or true bool),
    /// and the state machine behaviours. The first state added is the default state.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        public class State
        {
            public string Name;
            public AnimationClip Clip;
            public float Speed = 1f;
            public bool? Loop;
            public string Tag;
            public string Next;
            public float Length => Clip != null ? Mathf.Max(Clip.length, 0f) : 1f;
            public bool IsLooping => Loop ?? (Clip != null && Clip.isLooping);
        }

        public class Transition
        {
            public string From;       // null: from any state
            public string Parameter;  // trigger or bool parameter that fires it
            public string To;
        }

        internal readonly List<State> states = new List<State>();
        internal readonly List<Transition> transitions = new List<Transition>();
        internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        internal readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();

        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string name) { this.name = name; }

        public virtual AnimationClip[] animationClips
        {
            get
            {
                var list = new List<AnimationClip>();
                foreach (var s in states)
                    if (s.Clip != null && !list.Contains(s.Clip)) list.Add(s.Clip);
                return list.ToArray();
            }
        }

        public State AddState(string stateName, AnimationClip clip = null, string next = null)
        {
            var s = new State { Name = stateName, Clip = clip, Next = next };
            states.Add(s);
            return s;
        }

        public void AddTransition(string from, string parameter, string to) =>
            transitions.Add(new Transition { From = from, Parameter = parameter, To = to });

        public void AddBehaviour(StateMachineBehaviour behaviour) => behaviours.Add(behaviour);

        public void AddParameter(string parameterName, AnimatorControllerParameterType type) =>
            parameterList.Add(new AnimatorControllerParameter { name = parameterName, type = type });

        internal virtual State FindState(int hash)
        {
            foreach (var s in states)
                if (Animator.StringToHash(s.Name) == hash || Animator.StringToHash("Base Layer." + s.Name) == hash)
                    return s;
            return null;
        }

        internal virtual IList<State> States => states;
        internal virtual IList<Transition> Transitions => transitions;
        internal virtual IList<StateMachineBehaviour> Behaviours => behaviours;
        internal virtual AnimationClip Map(AnimationClip clip) => clip;
    }

    /// <summary>A controller that plays another controller's states with some clips replaced.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[AnimationClip original]
        {
            get => original != null && overrides.TryGetValue(original, out var c) ? c : null;
            set { if (original != null) overrides[original] = value; }
        }

        public AnimationClip this[string name]
        {
            get
            {
                foreach (var c in runtimeAnimatorController?.animationClips ?? new AnimationClip[0])
                    if (c.name == name) return this[c];
                return null;
            }
            set
            {
                foreach (var c in runtimeAnimatorController?.animationClips ?? new AnimationClip[0])
                    if (c.name == name) this[c] = value;
            }
        }

        public override AnimationClip[] animationClips
        {
            get
            {
                var src = runtimeAnimatorController?.animationClips ?? new AnimationClip[0];
                var result = new AnimationClip[src.Length];
                for (int i = 0; i < src.Length; i++) result[i] = Map(src[i]);
                return result;
            }
        }

        internal override AnimationClip Map(AnimationClip clip) => this[clip] ?? runtimeAnimatorController?.Map(clip) ?? clip;
        internal override State FindState(int hash) => runtimeAnimatorController?.FindState(hash);
        internal override IList<State> States => runtimeAnimatorController?.States ?? new State[0];
        internal override IList<Transition> Transitions => runtimeAnimatorController?.Transitions ?? new Transition[0];
        internal override IList<StateMachineBehaviour> Behaviours => runtimeAnimatorController?.Behaviours ?? new StateMachineBehaviour[0];
    }

    /// <summary>
    /// Plays a RuntimeAnimatorController. Without a controller it does nothing (as Unity). With one, it
    /// starts in the default state; Play switches state on the next update; each update advances the
    /// state's time, fires the clip's animation events, calls the state machine behaviours, and follows
    /// the state's end and parameter transitions. Updated once a frame after Update while enabled.
    /// </summary>
    public class Animator : Behaviour
    {
        static readonly List<Animator> live = new List<Animator>();
        static bool hooked;

        [SerializeField] RuntimeAnimatorController controller;
        RuntimeAnimatorController.State current;
        float stateTime;
        string pendingState;
        float pendingNormalizedTime = float.NegativeInfinity;
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();
        PlayableGraph graph;
        bool initialized;
        StateMachineBehaviour[] behaviours;

        public Animator()
        {
            live.Add(this);
            if (!hooked)
            {
                hooked = true;
                UnityStandIn.Engine.AddFrameHook(Tick, 5);
            }
        }

        [field: SerializeField] public float speed { get; set; } = 1f;
        [field: SerializeField] public AnimatorUpdateMode updateMode { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool logWarnings { get; set; } = true;
        public bool isInitialized => initialized && controller != null;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                if (controller == value) return;
                controller = value;
                Rebind();
            }
        }

        public AnimatorControllerParameter[] parameters => controller?.parameterList.ToArray() ?? new AnimatorControllerParameter[0];

        /// <summary>The Animator's own graph; stopping it stops the Animator driving its object.</summary>
        public PlayableGraph playableGraph
        {
            get
            {
                if (!graph.IsValid())
                {
                    graph = PlayableGraph.Create(name);
                    graph.data.DrivenByOwner = true;
                    graph.data.Playing = true;
                }
                return graph;
            }
        }

        public static int StringToHash(string name)
        {
            if (name == null) return 0;
            var bytes = Encoding.UTF8.GetBytes(name);
            uint crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return unchecked((int)~crc);
        }

        public void Rebind()
        {
            behaviours = null;
            current = null;
            stateTime = 0f;
            pendingState = null;
            triggers.Clear();
            initialized = false;
        }

        void EnsureStarted()
        {
            if (initialized || controller == null) return;
            initialized = true;
            var states = controller.States;
            if (states.Count > 0) Enter(states[0], 0f);
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (controller == null)
            {
                if (logWarnings) Debug.LogWarning("Animator is not playing an AnimatorController");
                return;
            }
            pendingState = stateName;
            pendingNormalizedTime = normalizedTime;
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var s = controller?.FindState(stateNameHash);
            if (s != null) Play(s.Name, layer, normalizedTime);
        }
        /// <summary>
        /// normalizedTransitionDuration is ignored. The stub switches state at once, just as Play
        /// does, with no blend. Unity's CrossFade blends the two states over that fraction of the
        /// state's length.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) =>
            Play(stateName, layer, normalizedTimeOffset);

        /// <summary>
        /// layerIndex is ignored here and in every other layer argument of this class. The stub
        /// runs a single state machine reported as "Base Layer", while Unity keeps a separate
        /// current state for each controller layer.
        /// </summary>
        public bool HasState(int layerIndex, int stateID) => controller?.FindState(stateID) != null;

        /// <summary>
        /// A parameter name the controller does not declare is stored silently by these setters.
        /// Unity instead logs a warning that the parameter does not exist.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(StringToHash(name));
        public void SetTrigger(int id) => triggers.Add(id);
        public void ResetTrigger(string name) => triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => triggers.Remove(id);
        public void SetBool(string name, bool value) => bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) ? v : DefaultOf(id)?.defaultBool ?? false;
        public void SetInteger(string name, int value) => ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : DefaultOf(id)?.defaultInt ?? 0;
        public void SetFloat(string name, float value) => floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => floats[id] = value;
        /// <summary>
        /// dampTime and deltaTime are ignored, and the value is set at once. Unity moves the
        /// parameter toward the value over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(name, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : DefaultOf(id)?.defaultFloat ?? 0f;

        AnimatorControllerParameter DefaultOf(int id)
        {
            if (controller == null) return null;
            foreach (var p in controller.parameterList) if (p.nameHash == id) return p;
            return null;
        }

        /// <summary>Each Animator works with its own copies of the controller's state machine behaviours (as Unity).</summary>
        StateMachineBehaviour[] Behaviours
        {
            get
            {
                if (controller == null) return new StateMachineBehaviour[0];
                if (behaviours == null)
                {
                    var source = controller.Behaviours;
                    behaviours = new StateMachineBehaviour[source.Count];
                    for (int i = 0; i < source.Count; i++) behaviours[i] = source[i] == null ? null : Instantiate(source[i]);
                }
                return behaviours;
            }
        }

        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            foreach (var b in Behaviours) if (b is T t) return t;
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            var list = new List<T>();
            foreach (var b in Behaviours) if (b is T t) list.Add(t);
            return list.ToArray();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnsureStarted();
            return Info(current);
        }


        public int GetCurrentAnimatorClipInfoCount(int layerIndex)
        {
            EnsureStarted();
            return current?.Clip != null ? 1 : 0;
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            EnsureStarted();
            // At most one clip is reported, always with weight 1, because the stub has no blending
            // or blend trees. Unity can list several clips with their blend weights.
            return current?.Clip != null
                ? new[] { new AnimatorClipInfo { m_Clip = controller.Map(current.Clip), m_Weight = 1f } }
                : new AnimatorClipInfo[0];
        }

        public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips)
        {
            clips.Clear();
            clips.AddRange(GetCurrentAnimatorClipInfo(layerIndex));
        }


        // Looked up by name through reflection by the scripts (as Unity's own non-public members).
        internal string GetCurrentStateName(int layerIndex)
        {
            EnsureStarted();
            return current == null ? null : "Base Layer." + current.Name;
        }

        internal string ResolveHash(int hash)
        {
            if (controller == null) return null;
            foreach (var s in controller.States)
            {
                if (StringToHash(s.Name) == hash) return s.Name;
                if (StringToHash("Base Layer." + s.Name) == hash) return "Base Layer." + s.Name;
            }
            foreach (var p in controller.parameterList) if (p.nameHash == hash) return p.name;
            return null;
        }

        AnimatorStateInfo Info(RuntimeAnimatorController.State s)
        {
            if (s == null) return default;
            float length = s.Length;
            // speedMultiplier is always reported as 1 here. Unity reports the value of the state's
            // speed multiplier parameter when one is set.
            return new AnimatorStateInfo
            {
                m_FullPath = StringToHash("Base Layer." + s.Name),
                m_Name = StringToHash(s.Name),
                m_Tag = StringToHash(s.Tag ?? ""),
                m_Length = length,
                m_NormalizedTime = length > 0 ? stateTime / length : 0f,
                m_Speed = s.Speed,
                m_SpeedMultiplier = 1f,
                m_Loop = s.IsLooping,
            };
        }

        void Enter(RuntimeAnimatorController.State s, float normalizedTime)
        {
            if (current != null)
            {
                var old = Info(current);
                foreach (var b in Behaviours) b?.OnStateExit(this, old, 0);
            }
            current = s;
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * s.Length;
            var info = Info(current);
            foreach (var b in Behaviours) b?.OnStateEnter(this, info, 0);
            if (current == s) FireEvents(s, stateTime - 1e-6f, stateTime);
        }

        /// <summary>Advances the controller by deltaTime seconds (scaled by speed).</summary>
        public void Update(float deltaTime)
        {
            if (controller == null) return;
            EnsureStarted();
            if (pendingState != null)
            {
                var s = controller.FindState(StringToHash(pendingState));
                var nt = pendingNormalizedTime;
                pendingState = null;
                if (s != null) Enter(s, nt);
                else if (logWarnings) Debug.LogWarning("Animator.GotoState: State could not be found");
            }
            if (current == null) return;

            foreach (var t in controller.Transitions)
            {
                if (t.From != null && t.From != current.Name) continue;
                int id = StringToHash(t.Parameter);
                bool fire = triggers.Remove(id) || GetBool(id);
                if (!fire) continue;
                var to = controller.FindState(StringToHash(t.To));
                if (to != null) { Enter(to, 0f); break; }
            }

            float before = stateTime;
            stateTime += deltaTime * speed * current.Speed;
            var state = current;
            FireEvents(state, before, stateTime);
            if (current != state) return;
            var info = Info(current);
            foreach (var b in Behaviours) b?.OnStateUpdate(this, info, 0);
            if (!current.IsLooping && stateTime >= current.Length && current.Next != null)
            {
                var next = controller.FindState(StringToHash(current.Next));
                if (next != null) Enter(next, 0f);
            }
        }

        void FireEvents(RuntimeAnimatorController.State s, float from, float to)
        {
            var clip = s.Clip == null ? null : controller.Map(s.Clip);
            if (clip == null || !fireEvents || to <= from) return;
            float length = clip.length;
            var stateInfo = Info(s);
            var clipInfo = new AnimatorClipInfo { m_Clip = clip, m_Weight = 1f };
            foreach (var e in clip.events)
            {
                bool hit;
                if (s.IsLooping && length > 0)
                {
                    hit = false;
                    double k = Math.Floor((from - e.time) / length) + 1;
                    double at = e.time + k * length;
                    if (at > from && at <= to) hit = true;
                }
                else hit = e.time > from && e.time <= to || (from < 0 && e.time == 0);
                if (!hit) continue;
                var copy = e.CopyFor(stateInfo, clipInfo);
                AnimationEvent.Send(gameObject, copy);
            }
        }

        static void Tick()
        {
            foreach (var a in live.ToArray())
            {
                if (a == null) { live.Remove(a); continue; }
                if (!a.isActiveAndEnabled || a.controller == null) continue;
                if (a.graph.IsValid() && !a.graph.IsPlaying()) continue;
                // AnimatePhysics is treated like Normal and stepped once per frame with
                // Time.deltaTime. Unity steps such an Animator in the physics loop with the fixed
                // time step.
                float dt = a.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                try { a.Update(dt); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
