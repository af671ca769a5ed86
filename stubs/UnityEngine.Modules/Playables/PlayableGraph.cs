// Stand-in for UnityEngine.Playables (PlayableGraph, Playable, outputs): a small graph of nodes whose times advance and whose behaviours are called as Unity does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Playables
{
    public enum PlayState { Paused = 0, Playing = 1, Delaying = 2, Stopped = 3 }

    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    public enum DirectorWrapMode { Hold = 0, Loop = 1, None = 2 }


    /// <summary>One node of a graph; Playable and the typed playables are handles to it.</summary>
    internal sealed class PlayableNode
    {
        internal GraphData Graph;
        internal PlayableBehaviour Behaviour;
        internal Type PlayableType;
        internal double Time;
        internal double Duration = double.MaxValue;
        internal double Speed = 1.0;
        internal PlayState State = PlayState.Playing;
        internal bool Done;
        internal bool Destroyed;
        internal bool BehaviourPlaying;
        internal int OutputCount = 1;
        internal readonly List<PlayableNode> Inputs = new List<PlayableNode>();
        internal readonly List<float> Weights = new List<float>();
        internal readonly List<PlayableNode> Outputs = new List<PlayableNode>();
        internal AnimationClip Clip;            // AnimationClipPlayable
        internal bool NormalizeWeights;          // AnimationMixerPlayable
        internal int VisitedFrame = -1;

        internal bool IsValid => Graph != null && !Destroyed && !Graph.Destroyed;

        internal void SetInputCount(int count)
        {
            while (Inputs.Count < count) { Inputs.Add(null); Weights.Add(0f); }
            while (Inputs.Count > count)
            {
                var last = Inputs.Count - 1;
                Inputs[last]?.Outputs.Remove(this);
                Inputs.RemoveAt(last);
                Weights.RemoveAt(last);
            }
        }
    }

    internal sealed class OutputData
    {
        internal GraphData Graph;
        internal string Name;
        internal Type OutputType;
        internal PlayableNode Source;
        internal int SourcePort;
        internal float Weight = 1f;
        internal object UserData;
        internal Object Target;
        internal Object ReferenceObject;
    }

    /// <summary>The graph itself. Playing graphs with a game-time mode are advanced once a frame.</summary>
    internal sealed class GraphData
    {
        static readonly List<GraphData> playing = new List<GraphData>();
        static bool hooked;
        static int evaluationId;

        internal string Name;
        internal readonly List<PlayableNode> Nodes = new List<PlayableNode>();
        internal readonly List<OutputData> Outputs = new List<OutputData>();
        internal DirectorUpdateMode Mode = DirectorUpdateMode.GameTime;
        internal bool Playing;
        internal bool Started;
        internal bool Destroyed;
        internal IExposedPropertyTable Resolver;
        /// <summary>Set for graphs that a PlayableDirector (or an Animator) drives itself.</summary>
        internal bool DrivenByOwner;

        internal IEnumerable<PlayableNode> Roots()
        {
            foreach (var n in Nodes)
                if (!n.Destroyed && n.Outputs.Count == 0)
                    yield return n;
        }

        internal void Play()
        {
            if (Destroyed || Playing) return;
            Playing = true;
            if (!Started)
            {
                Started = true;
                foreach (var n in Nodes.ToArray())
                    if (!n.Destroyed) n.Behaviour?.OnGraphStart(new Playable(n));
            }
            if (!DrivenByOwner)
            {
                if (!playing.Contains(this)) playing.Add(this);
                EnsureHook();
            }
        }

        internal void Stop()
        {
            if (Destroyed) return;
            playing.Remove(this);
            if (!Playing && !Started) return;
            Playing = false;
            var frame = new FrameData { deltaTime = 0f, effectivePlayState = PlayState.Paused };
            foreach (var n in Nodes.ToArray())
            {
                if (n.Destroyed) continue;
                if (n.BehaviourPlaying)
                {
                    n.BehaviourPlaying = false;
                    n.Behaviour?.OnBehaviourPause(new Playable(n), frame);
                }
            }
            if (Started)
            {
                Started = false;
                foreach (var n in Nodes.ToArray())
                    if (!n.Destroyed) n.Behaviour?.OnGraphStop(new Playable(n));
            }
        }

        internal void Destroy()
        {
            if (Destroyed) return;
            Stop();
            foreach (var n in Nodes.ToArray()) DestroyNode(n);
            Destroyed = true;
            playing.Remove(this);
        }

        internal void DestroyNode(PlayableNode n)
        {
            if (n == null || n.Destroyed) return;
            n.Destroyed = true;
            foreach (var o in n.Outputs)
                for (int i = 0; i < o.Inputs.Count; i++)
                    if (o.Inputs[i] == n) o.Inputs[i] = null;
            foreach (var inp in n.Inputs)
                inp?.Outputs.Remove(n);
            foreach (var output in Outputs)
                if (output.Source == n) output.Source = null;
            n.Behaviour?.OnPlayableDestroy(new Playable(n));
            Nodes.Remove(n);
        }

        /// <summary>Evaluates every output's tree once, advancing times by deltaTime.</summary>
        internal void Evaluate(float deltaTime)
        {
            if (Destroyed) return;
            if (!Started)
            {
                Started = true;
                foreach (var n in Nodes.ToArray())
                    if (!n.Destroyed) n.Behaviour?.OnGraphStart(new Playable(n));
            }
            int id = ++evaluationId;
            var roots = new List<(PlayableNode node, OutputData output)>();
            foreach (var o in Outputs)
                if (o.Source != null && !o.Source.Destroyed) roots.Add((o.Source, o));
            foreach (var (node, output) in roots)
            {
                var frame = new FrameData
                {
                    deltaTime = deltaTime, weight = output.Weight, effectiveWeight = output.Weight,
                    effectiveSpeed = 1.0, effectivePlayState = Playing ? PlayState.Playing : PlayState.Paused,
                    frameId = (ulong)id, output = new PlayableOutput(output),
                };
                Visit(node, frame, output.UserData ?? output.Target, id, output);
            }
        }

        static void Visit(PlayableNode n, FrameData parent, object playerData, int id, OutputData output)
        {
            if (n == null || n.Destroyed || n.VisitedFrame == id) return;
            n.VisitedFrame = id;
            var frame = parent;
            bool playingHere = parent.effectivePlayState == PlayState.Playing && n.State == PlayState.Playing;
            frame.effectiveSpeed = parent.effectiveSpeed * n.Speed;
            frame.effectivePlayState = playingHere ? PlayState.Playing : PlayState.Paused;
            var handle = new Playable(n);
            if (playingHere && !n.BehaviourPlaying)
            {
                n.BehaviourPlaying = true;
                n.Behaviour?.OnBehaviourPlay(handle, frame);
            }
            n.Behaviour?.PrepareFrame(handle, frame);
            for (int i = 0; i < n.Inputs.Count; i++)
            {
                var child = n.Inputs[i];
                if (child == null) continue;
                var cf = frame;
                cf.weight = n.Weights[i];
                cf.effectiveWeight = frame.effectiveWeight * n.Weights[i];
                Visit(child, cf, playerData, id, output);
            }
            n.Behaviour?.ProcessFrame(handle, frame, playerData);
            if (playingHere)
            {
                n.Time += parent.deltaTime * frame.effectiveSpeed;
                if (n.Time >= n.Duration) n.Done = true;
            }
            // The output weight only decides whether the clip is sampled at all. Each clip is then
            // applied at full strength, so a clip sampled later overwrites an earlier one. Unity's
            // animation playables blend clips by their weights.
            if (n.Clip != null && output.Target is Animator animator && animator != null && frame.effectiveWeight > 0f)
                n.Clip.SampleAnimation(animator.gameObject, (float)n.Time);
        }

        static void EnsureHook()
        {
            if (hooked) return;
            hooked = true;
            UnityStandIn.Engine.AddFrameHook(Tick, 10);
        }

        static int lastFrame = -1;

        static void Tick()
        {
            // The frame count going back means the engine was reset: graphs of the old run stop.
            if (UnityEngine.Time.frameCount < lastFrame) playing.Clear();
            lastFrame = UnityEngine.Time.frameCount;
            foreach (var g in playing.ToArray())
            {
                if (g.Destroyed || !g.Playing) { playing.Remove(g); continue; }
                switch (g.Mode)
                {
                    case DirectorUpdateMode.Manual: break;
                    case DirectorUpdateMode.UnscaledGameTime: g.Evaluate(UnityEngine.Time.unscaledDeltaTime); break;
                    // DSPClock lands in this default branch and advances by scaled game time. In
                    // Unity, that mode follows the audio DSP clock.
                    default: g.Evaluate(UnityEngine.Time.deltaTime); break;
                }
            }
        }
    }

    public interface IExposedPropertyTable
    {
        void SetReferenceValue(PropertyName id, Object value);
        Object GetReferenceValue(PropertyName id, out bool idValid);
        void ClearReferenceValue(PropertyName id);
    }

    public struct PropertyName
    {
        readonly string name;
        public PropertyName(string name) { this.name = name; }
        public override string ToString() => name;
        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();
        public override bool Equals(object obj) => obj is PropertyName p && p.name == name;
        public static implicit operator PropertyName(string name) => new PropertyName(name);
    }

    public struct PlayableGraph
    {
        internal GraphData data;
        internal PlayableGraph(GraphData data) { this.data = data; }

        public static PlayableGraph Create() => Create(null);
        public static PlayableGraph Create(string name) => new PlayableGraph(new GraphData { Name = name });

        public bool IsValid() => data != null && !data.Destroyed;
        public bool IsPlaying() => data != null && data.Playing;
        public bool IsDone()
        {
            if (data == null) return true;
            foreach (var n in data.Roots()) if (!n.Done) return false;
            return true;
        }
        public void Play() => data?.Play();
        public void Stop() => data?.Stop();
        public void Destroy() => data?.Destroy();
        public void Evaluate() => data?.Evaluate(0f);
        public void Evaluate(float deltaTime) => data?.Evaluate(deltaTime);
        public DirectorUpdateMode GetTimeUpdateMode() => data?.Mode ?? DirectorUpdateMode.GameTime;
        public void SetTimeUpdateMode(DirectorUpdateMode value) { if (data != null) data.Mode = value; }
        public IExposedPropertyTable GetResolver() => data?.Resolver;
        public void SetResolver(IExposedPropertyTable value) { if (data != null) data.Resolver = value; }
        public int GetPlayableCount() => data?.Nodes.Count ?? 0;
        public int GetRootPlayableCount() { int c = 0; if (data != null) foreach (var _ in data.Roots()) c++; return c; }
        public Playable GetRootPlayable(int index)
        {
            if (data == null) return Playable.Null;
            int i = 0;
            foreach (var n in data.Roots()) if (i++ == index) return new Playable(n);
            return Playable.Null;
        }
        public int GetOutputCount() => data?.Outputs.Count ?? 0;
        public PlayableOutput GetOutput(int index) =>
            data != null && index >= 0 && index < data.Outputs.Count ? new PlayableOutput(data.Outputs[index]) : PlayableOutput.Null;

        public bool Connect<U, V>(U source, int sourceOutputPort, V destination, int destinationInputPort)
            where U : struct, IPlayable where V : struct, IPlayable
        {
            var s = source.GetHandle().node;
            var d = destination.GetHandle().node;
            if (s == null || d == null || !s.IsValid || !d.IsValid) return false;
            if (destinationInputPort < 0) return false;
            if (d.Inputs.Count <= destinationInputPort) d.SetInputCount(destinationInputPort + 1);
            if (d.Inputs[destinationInputPort] != null) return false;
            d.Inputs[destinationInputPort] = s;
            s.Outputs.Add(d);
            return true;
        }

        public void Disconnect<U>(U input, int inputPort) where U : struct, IPlayable
        {
            var d = input.GetHandle().node;
            if (d == null || inputPort < 0 || inputPort >= d.Inputs.Count) return;
            d.Inputs[inputPort]?.Outputs.Remove(d);
            d.Inputs[inputPort] = null;
        }

        public void DestroyPlayable<U>(U playable) where U : struct, IPlayable => data?.DestroyNode(playable.GetHandle().node);

        public void DestroySubgraph<U>(U playable) where U : struct, IPlayable
        {
            var n = playable.GetHandle().node;
            if (n == null) return;
            foreach (var i in n.Inputs.ToArray()) if (i != null) DestroySubgraph(new Playable(i));
            data?.DestroyNode(n);
        }

        public void DestroyOutput<U>(U output) where U : struct, IPlayableOutput
        {
            var o = output.GetHandle().output;
            if (o != null) data?.Outputs.Remove(o);
        }

        internal PlayableNode NewNode(Type type, PlayableBehaviour behaviour, int inputCount)
        {
            if (data == null || data.Destroyed) throw new InvalidOperationException("The PlayableGraph is invalid.");
            var n = new PlayableNode { Graph = data, PlayableType = type, Behaviour = behaviour };
            n.SetInputCount(inputCount);
            data.Nodes.Add(n);
            return n;
        }

        internal OutputData NewOutput(Type type, string name)
        {
            if (data == null || data.Destroyed) throw new InvalidOperationException("The PlayableGraph is invalid.");
            var o = new OutputData { Graph = data, OutputType = type, Name = name };
            data.Outputs.Add(o);
            return o;
        }
    }

    /// <summary>Handle to a playable node.</summary>
    public struct PlayableHandle
    {
        internal PlayableNode node;
        internal PlayableHandle(PlayableNode node) { this.node = node; }
        public static PlayableHandle Null => default;
        public bool IsValid() => node != null && node.IsValid;
        public override bool Equals(object obj) => obj is PlayableHandle h && h.node == node;
        public override int GetHashCode() => node?.GetHashCode() ?? 0;
        public static bool operator ==(PlayableHandle a, PlayableHandle b) => a.node == b.node;
        public static bool operator !=(PlayableHandle a, PlayableHandle b) => a.node != b.node;
    }

    public interface IPlayable
    {
        PlayableHandle GetHandle();
    }

    public struct Playable : IPlayable, IEquatable<Playable>
    {
        internal PlayableNode node;
        internal Playable(PlayableNode node) { this.node = node; }

        public static Playable Null => default;

        public static Playable Create(PlayableGraph graph, int inputCount = 0) =>
            new Playable(graph.NewNode(typeof(Playable), null, inputCount));

        public PlayableHandle GetHandle() => new PlayableHandle(node);
        public bool IsPlayableOfType<T>() where T : struct, IPlayable => node != null && node.PlayableType == typeof(T);
        public Type GetPlayableType() => node?.PlayableType;
        public bool Equals(Playable other) => other.node == node;
        public override bool Equals(object obj) => obj is Playable p && p.node == node;
        public override int GetHashCode() => node?.GetHashCode() ?? 0;
    }

    /// <summary>The methods Unity offers on every playable kind.</summary>
    public static class PlayableExtensions
    {
        static PlayableNode N<U>(U p) where U : struct, IPlayable => p.GetHandle().node;

        public static bool IsValid<U>(this U playable) where U : struct, IPlayable { var n = N(playable); return n != null && n.IsValid; }
        public static bool IsNull<U>(this U playable) where U : struct, IPlayable => N(playable) == null;
        public static void Destroy<U>(this U playable) where U : struct, IPlayable { var n = N(playable); n?.Graph?.DestroyNode(n); }
        public static PlayableGraph GetGraph<U>(this U playable) where U : struct, IPlayable => new PlayableGraph(N(playable)?.Graph);
        public static double GetTime<U>(this U playable) where U : struct, IPlayable => N(playable)?.Time ?? 0.0;
        public static void SetTime<U>(this U playable, double value) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n == null) return;
            n.Time = value;
            n.Done = value >= n.Duration;
        }
        public static double GetDuration<U>(this U playable) where U : struct, IPlayable => N(playable)?.Duration ?? 0.0;
        public static void SetDuration<U>(this U playable, double value) where U : struct, IPlayable { var n = N(playable); if (n != null) n.Duration = value; }
        public static double GetSpeed<U>(this U playable) where U : struct, IPlayable => N(playable)?.Speed ?? 0.0;
        public static void SetSpeed<U>(this U playable, double value) where U : struct, IPlayable { var n = N(playable); if (n != null) n.Speed = value; }
        public static bool IsDone<U>(this U playable) where U : struct, IPlayable => N(playable)?.Done ?? true;
        public static void SetDone<U>(this U playable, bool value) where U : struct, IPlayable { var n = N(playable); if (n != null) n.Done = value; }
        public static PlayState GetPlayState<U>(this U playable) where U : struct, IPlayable => N(playable)?.State ?? PlayState.Paused;

        public static void Play<U>(this U playable) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n == null) return;
            n.State = PlayState.Playing;
        }

        public static void Pause<U>(this U playable) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n == null) return;
            n.State = PlayState.Paused;
            if (n.BehaviourPlaying)
            {
                n.BehaviourPlaying = false;
                n.Behaviour?.OnBehaviourPause(new Playable(n), new FrameData { effectivePlayState = PlayState.Paused });
            }
        }

        public static int GetInputCount<U>(this U playable) where U : struct, IPlayable => N(playable)?.Inputs.Count ?? 0;
        public static void SetInputCount<U>(this U playable, int value) where U : struct, IPlayable => N(playable)?.SetInputCount(value);
        public static int GetOutputCount<U>(this U playable) where U : struct, IPlayable => N(playable)?.OutputCount ?? 0;
        public static void SetOutputCount<U>(this U playable, int value) where U : struct, IPlayable { var n = N(playable); if (n != null) n.OutputCount = value; }
        public static Playable GetInput<U>(this U playable, int inputPort) where U : struct, IPlayable
        {
            var n = N(playable);
            return n != null && inputPort >= 0 && inputPort < n.Inputs.Count ? new Playable(n.Inputs[inputPort]) : Playable.Null;
        }
        public static Playable GetOutput<U>(this U playable, int outputPort) where U : struct, IPlayable
        {
            var n = N(playable);
            return n != null && outputPort >= 0 && outputPort < n.Outputs.Count ? new Playable(n.Outputs[outputPort]) : Playable.Null;
        }
        public static float GetInputWeight<U>(this U playable, int inputIndex) where U : struct, IPlayable
        {
            var n = N(playable);
            return n != null && inputIndex >= 0 && inputIndex < n.Weights.Count ? n.Weights[inputIndex] : 0f;
        }
        public static void SetInputWeight<U>(this U playable, int inputIndex, float weight) where U : struct, IPlayable
        {
            var n = N(playable);
            if (n == null || inputIndex < 0) return;
            if (inputIndex >= n.Weights.Count) n.SetInputCount(inputIndex + 1);
            n.Weights[inputIndex] = weight;
        }
        public static void SetInputWeight<U, V>(this U playable, V input, float weight) where U : struct, IPlayable where V : struct, IPlayable
        {
            var n = N(playable);
            var i = n?.Inputs.IndexOf(N(input)) ?? -1;
            if (i >= 0) n.Weights[i] = weight;
        }
        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex) where U : struct, IPlayable where V : struct, IPlayable
            => ConnectInput(playable, inputIndex, sourcePlayable, sourceOutputIndex, 0f);
        public static void ConnectInput<U, V>(this U playable, int inputIndex, V sourcePlayable, int sourceOutputIndex, float weight) where U : struct, IPlayable where V : struct, IPlayable
        {
            var graph = playable.GetGraph();
            if (graph.Connect(sourcePlayable, sourceOutputIndex, playable, inputIndex))
                playable.SetInputWeight(inputIndex, weight);
        }
        public static int AddInput<U, V>(this U playable, V sourcePlayable, int sourceOutputIndex, float weight = 0f) where U : struct, IPlayable where V : struct, IPlayable
        {
            var n = N(playable);
            if (n == null) return -1;
            int index = n.Inputs.Count;
            n.SetInputCount(index + 1);
            playable.ConnectInput(index, sourcePlayable, sourceOutputIndex, weight);
            return index;
        }
        public static void DisconnectInput<U>(this U playable, int inputPort) where U : struct, IPlayable => playable.GetGraph().Disconnect(playable, inputPort);
    }

    public struct FrameData
    {
        public enum EvaluationType { Evaluate = 0, Playback = 1 }
        public ulong frameId { get; internal set; }
        public float deltaTime { get; internal set; }
        public float weight { get; internal set; }
        public float effectiveWeight { get; internal set; }
        /// <summary>
        /// Here this returns the playable's own effective speed. In Unity, effectiveParentSpeed is
        /// the speed accumulated from the parents only, without the playable's own speed.
        /// </summary>
        public double effectiveParentSpeed => effectiveSpeed;
        public double effectiveSpeed { get; internal set; }
        public EvaluationType evaluationType { get; internal set; }
        /// <summary>
        /// No code in this stub sets seekOccurred, timeLooped or timeHeld, so they stay false even
        /// when a director loops or holds. Unity sets them as those events occur.
        /// </summary>
        public bool seekOccurred { get; internal set; }
        public bool timeLooped { get; internal set; }
        public bool timeHeld { get; internal set; }
        public PlayableOutput output { get; internal set; }
        public PlayState effectivePlayState { get; internal set; }
    }

    /// <summary>Script hooks a ScriptPlayable calls while its graph is evaluated.</summary>
    public abstract class PlayableBehaviour : IPlayableBehaviour, ICloneable
    {
        public virtual void OnGraphStart(Playable playable) { }
        public virtual void OnGraphStop(Playable playable) { }
        public virtual void OnPlayableCreate(Playable playable) { }
        public virtual void OnPlayableDestroy(Playable playable) { }
        public virtual void OnBehaviourPlay(Playable playable, FrameData info) { }
        public virtual void OnBehaviourPause(Playable playable, FrameData info) { }
        /// <summary>
        /// Neither the graph's Visit nor the director's EvaluateAt calls PrepareData; they call
        /// only PrepareFrame and ProcessFrame. Unity calls it during the graph's data-preparation
        /// phase.
        /// </summary>
        public virtual void PrepareData(Playable playable, FrameData info) { }
        public virtual void PrepareFrame(Playable playable, FrameData info) { }
        public virtual void ProcessFrame(Playable playable, FrameData info, object playerData) { }
        public virtual object Clone() => MemberwiseClone();
    }

    public interface IPlayableBehaviour
    {
        void OnGraphStart(Playable playable);
        void OnGraphStop(Playable playable);
        void OnPlayableCreate(Playable playable);
        void OnPlayableDestroy(Playable playable);
        void OnBehaviourPlay(Playable playable, FrameData info);
        void OnBehaviourPause(Playable playable, FrameData info);
        void PrepareFrame(Playable playable, FrameData info);
        void ProcessFrame(Playable playable, FrameData info, object playerData);
    }

    public struct ScriptPlayable<T> : IPlayable, IEquatable<ScriptPlayable<T>> where T : class, IPlayableBehaviour, new()
    {
        internal PlayableNode node;
        internal ScriptPlayable(PlayableNode node) { this.node = node; }

        public static ScriptPlayable<T> Null => default;

        public static ScriptPlayable<T> Create(PlayableGraph graph, int inputCount = 0) => Make(graph, new T(), inputCount);

        /// <summary>The template is copied (as Unity copies it by serialization); the copy drives the playable.</summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            T behaviour = template == null ? new T() : template is ICloneable c ? (T)c.Clone() : template;
            return Make(graph, behaviour, inputCount);
        }

        static ScriptPlayable<T> Make(PlayableGraph graph, T behaviour, int inputCount)
        {
            var node = graph.NewNode(typeof(ScriptPlayable<T>), behaviour as PlayableBehaviour, inputCount);
            behaviour.OnPlayableCreate(new Playable(node));
            return new ScriptPlayable<T>(node);
        }

        public T GetBehaviour() => node?.Behaviour as T;
        public PlayableHandle GetHandle() => new PlayableHandle(node);
        public bool Equals(ScriptPlayable<T> other) => other.node == node;
        public override bool Equals(object obj) => obj is ScriptPlayable<T> p && p.node == node;
        public override int GetHashCode() => node?.GetHashCode() ?? 0;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable(playable.node);
        public static explicit operator ScriptPlayable<T>(Playable playable) => new ScriptPlayable<T>(playable.node);
    }

    public interface IPlayableOutput
    {
        PlayableOutputHandle GetHandle();
    }

    public struct PlayableOutputHandle
    {
        internal OutputData output;
        internal PlayableOutputHandle(OutputData output) { this.output = output; }
        public static PlayableOutputHandle Null => default;
        public bool IsValid() => output != null && !output.Graph.Destroyed;
    }

    public struct PlayableOutput : IPlayableOutput
    {
        internal OutputData output;
        internal PlayableOutput(OutputData output) { this.output = output; }
        public static PlayableOutput Null => default;
        public PlayableOutputHandle GetHandle() => new PlayableOutputHandle(output);
        public bool IsOutputNull() => output == null;
        public bool IsOutputValid() => output != null && !output.Graph.Destroyed;
        public Type GetPlayableOutputType() => output?.OutputType;
        public bool IsPlayableOutputOfType<T>() where T : struct, IPlayableOutput => output?.OutputType == typeof(T);
    }

    public struct ScriptPlayableOutput : IPlayableOutput
    {
        internal OutputData output;
        internal ScriptPlayableOutput(OutputData output) { this.output = output; }
        public static ScriptPlayableOutput Null => default;
        public static ScriptPlayableOutput Create(PlayableGraph graph, string name) =>
            new ScriptPlayableOutput(graph.NewOutput(typeof(ScriptPlayableOutput), name));
        public PlayableOutputHandle GetHandle() => new PlayableOutputHandle(output);
        public static implicit operator PlayableOutput(ScriptPlayableOutput o) => new PlayableOutput(o.output);
        public static explicit operator ScriptPlayableOutput(PlayableOutput o) => new ScriptPlayableOutput(o.output);
    }

    public static class PlayableOutputExtensions
    {
        static OutputData O<U>(U o) where U : struct, IPlayableOutput => o.GetHandle().output;

        public static bool IsOutputValid<U>(this U output) where U : struct, IPlayableOutput => output.GetHandle().IsValid();
        public static bool IsOutputNull<U>(this U output) where U : struct, IPlayableOutput => O(output) == null;
        public static Playable GetSourcePlayable<U>(this U output) where U : struct, IPlayableOutput => new Playable(O(output)?.Source);
        public static void SetSourcePlayable<U, V>(this U output, V value) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            var o = O(output);
            if (o != null) { o.Source = value.GetHandle().node; o.SourcePort = 0; }
        }
        public static void SetSourcePlayable<U, V>(this U output, V value, int port) where U : struct, IPlayableOutput where V : struct, IPlayable
        {
            var o = O(output);
            if (o != null) { o.Source = value.GetHandle().node; o.SourcePort = port; }
        }
        public static int GetSourceOutputPort<U>(this U output) where U : struct, IPlayableOutput => O(output)?.SourcePort ?? 0;
        public static float GetWeight<U>(this U output) where U : struct, IPlayableOutput => O(output)?.Weight ?? 0f;
        public static void SetWeight<U>(this U output, float value) where U : struct, IPlayableOutput { var o = O(output); if (o != null) o.Weight = value; }
        public static Object GetUserData<U>(this U output) where U : struct, IPlayableOutput => O(output)?.UserData as Object;
        public static void SetUserData<U>(this U output, Object value) where U : struct, IPlayableOutput { var o = O(output); if (o != null) o.UserData = value; }
        public static Object GetReferenceObject<U>(this U output) where U : struct, IPlayableOutput => O(output)?.ReferenceObject;
        public static void SetReferenceObject<U>(this U output, Object value) where U : struct, IPlayableOutput { var o = O(output); if (o != null) o.ReferenceObject = value; }
    }
}
