// Stand-in for UnityEngine.Playables.PlayableDirector, PlayableAsset and PlayableBinding: plays an asset's graph on the frame loop, calling its behaviours.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Playables
{
    public interface IPlayableAsset
    {
        double duration { get; }
        IEnumerable<PlayableBinding> outputs { get; }
        Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }

    public abstract class PlayableAsset : ScriptableObject, IPlayableAsset
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
        public virtual double duration => PlayableBinding.DefaultDuration;
        public virtual IEnumerable<PlayableBinding> outputs => PlayableBinding.None;
    }

    public struct PlayableBinding
    {
        public static readonly PlayableBinding[] None = new PlayableBinding[0];
        public static readonly double DefaultDuration = double.PositiveInfinity;

        public string streamName { get; set; }
        public Object sourceObject { get; set; }
        public Type outputTargetType { get; internal set; }
    }

    /// <summary>
    /// Plays a PlayableAsset (usually a TimelineAsset). Its time advances each frame (game time, unscaled
    /// time, or not at all in Manual mode), scaled by the root playable's speed; clips of a timeline are
    /// entered and left as the time passes them.
    /// </summary>
    public class PlayableDirector : Behaviour, IExposedPropertyTable
    {
        static readonly List<PlayableDirector> live = new List<PlayableDirector>();
        static bool hooked;

        [SerializeField] PlayableAsset asset;
        [SerializeField] List<Object> bindingKeys = new List<Object>();
        [SerializeField] List<Object> bindingValues = new List<Object>();
        readonly Dictionary<PropertyName, Object> references = new Dictionary<PropertyName, Object>();
        PlayableGraph graph;
        PlayableNode root;
        readonly List<ClipEntry> entries = new List<ClipEntry>();
        bool awoken;
        bool assetSetByCode;

        /// <summary>One clip of the played asset: its node and the span it covers.</summary>
        internal sealed class ClipEntry
        {
            internal PlayableNode Node;
            internal Object Track;
            internal double Start, End, ClipIn, TimeScale = 1.0;
        }

        public event Action<PlayableDirector> played;
        public event Action<PlayableDirector> paused;
        public event Action<PlayableDirector> stopped;

        public PlayableDirector()
        {
            live.Add(this);
            if (!hooked)
            {
                hooked = true;
                UnityStandIn.Engine.AddFrameHook(Tick, 20);
            }
        }

        public PlayState state { get; private set; } = PlayState.Paused;
        [field: SerializeField] public DirectorWrapMode extrapolationMode { get; set; } = DirectorWrapMode.Hold;
        [field: SerializeField] public DirectorUpdateMode timeUpdateMode { get; set; } = DirectorUpdateMode.GameTime;
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public double initialTime { get; set; }
        public double time { get; set; }
        public PlayableGraph playableGraph => graph;

        public PlayableAsset playableAsset
        {
            get => asset;
            set
            {
                assetSetByCode = true;
                if (asset == value) return;
                if (graph.IsValid()) DestroyGraph();
                asset = value;
            }
        }

        public double duration
        {
            get
            {
                if (asset == null) return 0.0;
                var d = asset.duration;
                return double.IsInfinity(d) ? 0.0 : d;
            }
        }

        public void SetGenericBinding(Object key, Object value)
        {
            if ((object)key == null) return;
            int i = bindingKeys.FindIndex(k => ReferenceEquals(k, key));
            if (i >= 0) bindingValues[i] = value;
            else { bindingKeys.Add(key); bindingValues.Add(value); }
        }

        public Object GetGenericBinding(Object key)
        {
            if ((object)key == null) return null;
            int i = bindingKeys.FindIndex(k => ReferenceEquals(k, key));
            return i >= 0 ? bindingValues[i] : null;
        }

        public void ClearGenericBinding(Object key)
        {
            int i = bindingKeys.FindIndex(k => ReferenceEquals(k, key));
            if (i >= 0) { bindingKeys.RemoveAt(i); bindingValues.RemoveAt(i); }
        }

        public void SetReferenceValue(PropertyName id, Object value) => references[id] = value;
        public Object GetReferenceValue(PropertyName id, out bool idValid)
        {
            idValid = references.TryGetValue(id, out var v);
            return v;
        }
        public void ClearReferenceValue(PropertyName id) => references.Remove(id);

        public void Play(PlayableAsset asset)
        {
            playableAsset = asset;
            Play();
        }

        public void Play(PlayableAsset asset, DirectorWrapMode mode)
        {
            extrapolationMode = mode;
            Play(asset);
        }

        public void Play()
        {
            if (asset == null) return;
            if (!graph.IsValid()) RebuildGraph();
            graph.data.Playing = true;
            if (!graph.data.Started)
            {
                graph.data.Started = true;
                foreach (var n in graph.data.Nodes.ToArray())
                    if (!n.Destroyed) n.Behaviour?.OnGraphStart(new Playable(n));
            }
            if (state == PlayState.Playing) return;
            state = PlayState.Playing;
            played?.Invoke(this);
        }

        public void Pause()
        {
            if (state != PlayState.Playing) return;
            state = PlayState.Paused;
            if (graph.IsValid()) graph.data.Playing = false;
            PauseBehaviours();
            paused?.Invoke(this);
        }

        public void Resume()
        {
            if (state == PlayState.Playing || asset == null) return;
            Play();
        }

        public void Stop()
        {
            bool wasActive = state == PlayState.Playing || graph.IsValid();
            state = PlayState.Paused;
            if (graph.IsValid()) DestroyGraph();
            time = initialTime;
            if (wasActive) stopped?.Invoke(this);
        }

        public void RebuildGraph()
        {
            if (graph.IsValid()) DestroyGraph();
            BuildGraph();
        }

        /// <summary>Evaluates the asset at the current time without advancing it.</summary>
        public void Evaluate()
        {
            if (asset == null) return;
            if (!graph.IsValid()) RebuildGraph();
            EvaluateAt(time, 0f, false);
        }

        /// <summary>
        /// In this stub DeferredEvaluate evaluates at once. Unity instead schedules the evaluation
        /// for a later point in the frame.
        /// </summary>
        public void DeferredEvaluate() => Evaluate();

        void BuildGraph()
        {
            graph = PlayableGraph.Create(name);
            graph.data.DrivenByOwner = true;
            graph.data.Mode = timeUpdateMode;
            graph.data.Resolver = this;
            entries.Clear();
            var timeline = asset as UnityEngine.Timeline.TimelineAsset;
            if (timeline == null)
            {
                var p = asset.CreatePlayable(graph, gameObject);
                root = p.node;
                if (root != null)
                {
                    root.Duration = duration;
                    entries.Add(new ClipEntry { Node = root, Track = asset, Start = 0, End = double.PositiveInfinity });
                }
                return;
            }
            root = graph.NewNode(typeof(Playable), null, 0);
            foreach (var track in timeline.GetOutputTracks())
            foreach (var c in track.GetClips())
            {
                var clipAsset = c.asset as PlayableAsset;
                if (clipAsset == null || track.muted) continue;
                var p = clipAsset.CreatePlayable(graph, gameObject);
                var node = p.node;
                if (node == null) continue;
                node.Duration = c.duration;
                var index = root.Inputs.Count;
                root.SetInputCount(index + 1);
                root.Inputs[index] = node;
                // Each clip is wired straight to the root with a fixed weight of 1, and EvaluateAt
                // also passes weight 1. Unity's Timeline instead builds a mixer per track and
                // drives clip weights from blends and ease curves. That is absent here, so
                // overlapping clips on one track all run at full weight.
                root.Weights[index] = 1f;
                node.Outputs.Add(root);
                entries.Add(new ClipEntry { Node = node, Track = track, Start = c.start, End = c.end, ClipIn = c.clipIn, TimeScale = c.timeScale });
            }
        }

        void DestroyGraph()
        {
            PauseBehaviours();
            graph.Destroy();
            graph = default;
            root = null;
            entries.Clear();
        }

        void PauseBehaviours()
        {
            var frame = new FrameData { effectivePlayState = PlayState.Paused };
            foreach (var e in entries)
            {
                if (e.Node.Destroyed || !e.Node.BehaviourPlaying) continue;
                e.Node.BehaviourPlaying = false;
                e.Node.Behaviour?.OnBehaviourPause(new Playable(e.Node), frame);
            }
        }

        void EvaluateAt(double t, float deltaTime, bool playing)
        {
            var d = duration;
            foreach (var e in entries.ToArray())
            {
                var n = e.Node;
                if (n.Destroyed) continue;
                bool inside = t >= e.Start && (t < e.End || (t >= d && e.End >= d && t <= e.End + 1e-9));
                var handle = new Playable(n);
                var frame = new FrameData
                {
                    deltaTime = deltaTime, weight = 1f, effectiveWeight = 1f,
                    effectiveSpeed = root != null ? root.Speed : 1.0,
                    evaluationType = playing ? FrameData.EvaluationType.Playback : FrameData.EvaluationType.Evaluate,
                    effectivePlayState = playing ? PlayState.Playing : PlayState.Paused,
                };
                if (!inside)
                {
                    if (n.BehaviourPlaying)
                    {
                        n.BehaviourPlaying = false;
                        n.Behaviour?.OnBehaviourPause(handle, frame);
                    }
                    continue;
                }
                n.Time = (t - e.Start) * e.TimeScale + e.ClipIn;
                n.Done = n.Time >= n.Duration;
                if (!n.BehaviourPlaying)
                {
                    n.BehaviourPlaying = true;
                    n.Behaviour?.OnBehaviourPlay(handle, frame);
                }
                var binding = GetGenericBinding(e.Track);
                n.Behaviour?.PrepareFrame(handle, frame);
                n.Behaviour?.ProcessFrame(handle, frame, binding);
                if (n.Clip != null && binding != null)
                {
                    var go = binding as GameObject ?? (binding as Component)?.gameObject;
                    if (go != null) n.Clip.SampleAnimation(go, (float)n.Time);
                }
            }
        }

        void Advance()
        {
            if (state != PlayState.Playing || asset == null) return;
            if (!graph.IsValid()) RebuildGraph();
            float dt;
            switch (timeUpdateMode)
            {
                case DirectorUpdateMode.Manual: return;
                case DirectorUpdateMode.UnscaledGameTime: dt = UnityEngine.Time.unscaledDeltaTime; break;
                // DSPClock lands in this default branch, so a director set to it advances on
                // scaled game time. In Unity, that mode follows the audio DSP clock.
                default: dt = UnityEngine.Time.deltaTime; break;
            }
            var speed = root != null ? root.Speed : 1.0;
            time += dt * speed;
            var d = duration;
            if (time >= d)
            {
                switch (extrapolationMode)
                {
                    case DirectorWrapMode.Loop:
                        EvaluateAt(d, dt, true);
                        time = d > 0 ? time % d : 0;
                        PauseBehaviours();
                        break;
                    case DirectorWrapMode.Hold:
                        time = d;
                        EvaluateAt(time, dt, true);
                        return;
                    default:
                        time = d;
                        EvaluateAt(time, dt, true);
                        Stop();
                        return;
                }
            }
            EvaluateAt(time, dt, true);
        }

        static void Tick()
        {
            foreach (var d in live.ToArray())
            {
                if (d == null) { live.Remove(d); continue; }
                if (!d.isActiveAndEnabled) continue;
                if (!d.awoken)
                {
                    // Unity plays on Awake when the asset is already there (an instantiated or serialized
                    // director), not when code assigns it afterwards.
                    d.awoken = true;
                    if (d.playOnAwake && d.asset != null && !d.assetSetByCode && d.state != PlayState.Playing) d.Play();
                }
                try { d.Advance(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        void OnDestroy()
        {
            if (graph.IsValid()) DestroyGraph();
            live.Remove(this);
        }
    }
}

