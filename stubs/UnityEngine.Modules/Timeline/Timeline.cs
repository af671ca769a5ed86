// Stand-in for UnityEngine.Timeline (TimelineAsset, TrackAsset, TimelineClip, track attributes): tracks hold clips; a PlayableDirector plays them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    [Flags]
    public enum ClipCaps
    {
        None = 0,
        Looping = 1,
        Extrapolation = 2,
        ClipIn = 4,
        SpeedMultiplier = 8,
        Blending = 16,
        AutoScale = 32,
        All = -1,
    }

    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }

    public interface ITimeControl
    {
        void SetTime(double time);
        void OnControlTimeStart();
        void OnControlTimeStop();
    }

    public interface IPropertyPreview
    {
    }

    [Flags]
    public enum TrackBindingFlags { None = 0, AllowCreateComponent = 1, All = 1 }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class TrackClipTypeAttribute : Attribute
    {
        public readonly Type inspectedType;
        public readonly bool allowAutoCreate;
        public TrackClipTypeAttribute(Type clipClass) : this(clipClass, true) { }
        public TrackClipTypeAttribute(Type clipClass, bool allowAutoCreate) { inspectedType = clipClass; this.allowAutoCreate = allowAutoCreate; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackBindingTypeAttribute : Attribute
    {
        public readonly Type type;
        public readonly TrackBindingFlags flags;
        public TrackBindingTypeAttribute(Type type) : this(type, TrackBindingFlags.All) { }
        public TrackBindingTypeAttribute(Type type, TrackBindingFlags flags) { this.type = type; this.flags = flags; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackColorAttribute : Attribute
    {
        readonly Color color;
        public TrackColorAttribute(float r, float g, float b) { color = new Color(r, g, b); }
        public Color getColor => color;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class TrackMediaTypeAttribute : Attribute
    {
        public readonly TimelineAsset.MediaType m_MediaType;
        public TrackMediaTypeAttribute(TimelineAsset.MediaType mt) { m_MediaType = mt; }
    }

    /// <summary>A clip on a track: a span of time played by its asset.</summary>
    [Serializable]
    public class TimelineClip
    {
        public static readonly ClipCaps kDefaultClipCaps = ClipCaps.Blending;
        public const float kDefaultClipDurationInSeconds = 5f;

        internal TrackAsset track;

        public Object asset { get; set; }
        public Object underlyingAsset { get => asset; set => asset = value; }
        public string displayName { get; set; }
        public double start { get; set; }
        public double duration { get; set; } = kDefaultClipDurationInSeconds;
        public double end => start + duration;
        public double clipIn { get; set; }
        public double timeScale { get; set; } = 1.0;
        public double easeInDuration { get; set; }
        public double easeOutDuration { get; set; }
        public TrackAsset parentTrack { get => track; set => track = value; }
        public TrackAsset GetParentTrack() => track;

        public ClipCaps clipCaps => asset is ITimelineClipAsset c ? c.clipCaps : kDefaultClipCaps;

        public double ToLocalTime(double time) => time < 0 ? time : (time - start) * timeScale + clipIn;
        public override string ToString() => displayName;
    }

    /// <summary>A track: an ordered list of clips that plays against one binding.</summary>
    public abstract class TrackAsset : PlayableAsset
    {
        readonly List<TimelineClip> clips = new List<TimelineClip>();
        readonly List<TrackAsset> children = new List<TrackAsset>();
        internal TimelineAsset timeline;
        internal PlayableAsset parentAsset;

        public bool muted { get; set; }
        public bool mutedInHierarchy => muted || (parentAsset as TrackAsset)?.mutedInHierarchy == true;
        public bool locked { get; set; }
        public TimelineAsset timelineAsset => timeline;
        public PlayableAsset parent => parentAsset;
        public bool hasClips => clips.Count > 0;
        public bool isEmpty => clips.Count == 0;
        public bool isSubTrack => parentAsset is TrackAsset;
        public double start { get { double s = double.PositiveInfinity; foreach (var c in clips) s = Math.Min(s, c.start); return clips.Count == 0 ? 0 : s; } }
        public double end { get { double e = 0; foreach (var c in clips) e = Math.Max(e, c.end); return e; } }
        public override double duration => end - start;

        public IEnumerable<TimelineClip> GetClips() => clips.ToArray();
        public IEnumerable<TrackAsset> GetChildTracks() => children.ToArray();
        internal List<TrackAsset> Children => children;

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                Type bindingType = null;
                var attrs = GetType().GetCustomAttributes(typeof(TrackBindingTypeAttribute), true);
                if (attrs.Length > 0) bindingType = ((TrackBindingTypeAttribute)attrs[0]).type;
                yield return new PlayableBinding { streamName = name, sourceObject = this, outputTargetType = bindingType };
            }
        }

        /// <summary>Adds a clip of the given asset type, placed after the last clip.</summary>
        public TimelineClip CreateClip<T>() where T : ScriptableObject, IPlayableAsset
        {
            var clipAsset = ScriptableObject.CreateInstance<T>();
            return AddClip(clipAsset, typeof(T).Name);
        }

        public TimelineClip CreateDefaultClip()
        {
            var attrs = GetType().GetCustomAttributes(typeof(TrackClipTypeAttribute), true);
            if (attrs.Length == 0) return null;
            var type = ((TrackClipTypeAttribute)attrs[0]).inspectedType;
            var clipAsset = ScriptableObject.CreateInstance(type);
            return AddClip(clipAsset, type.Name);
        }

        TimelineClip AddClip(Object clipAsset, string displayName)
        {
            var clip = new TimelineClip { asset = clipAsset, displayName = displayName, track = this, start = end };
            var d = (clipAsset as IPlayableAsset)?.duration ?? double.PositiveInfinity;
            if (!double.IsInfinity(d) && d > 0) clip.duration = d;
            clips.Add(clip);
            return clip;
        }

        public bool DeleteClip(TimelineClip clip) => clips.Remove(clip);

        /// <summary>
        /// This stub hands back an empty playable for every track, whatever its clips or binding.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) => Playable.Create(graph);

        public virtual Playable CreateTrackMixer(PlayableGraph graph, GameObject go, int inputCount) => Playable.Create(graph, inputCount);
    }

    /// <summary>A timeline: root tracks (and their sub-tracks) of clips. Its duration ends at the last clip.</summary>
    public class TimelineAsset : PlayableAsset, ITimelineClipAsset
    {
        public enum MediaType { Animation, Audio, Texture, Video, Script, Hybrid, Group }
        public enum DurationMode { BasedOnClips, FixedLength }

        readonly List<TrackAsset> rootTracks = new List<TrackAsset>();

        public DurationMode durationMode { get; set; } = DurationMode.BasedOnClips;
        public double fixedDuration { get; set; }
        public float editorFrameRate { get; set; } = 60f;
        public ClipCaps clipCaps => ClipCaps.None;

        public override double duration
        {
            get
            {
                if (durationMode == DurationMode.FixedLength) return fixedDuration;
                double e = 0;
                foreach (var t in GetOutputTracks()) e = Math.Max(e, t.end);
                return e;
            }
        }

        public int rootTrackCount => rootTracks.Count;
        public TrackAsset GetRootTrack(int index) => rootTracks[index];
        public IEnumerable<TrackAsset> GetRootTracks() => rootTracks.ToArray();

        /// <summary>Every track that is not a group, in order, sub-tracks after their parent.</summary>
        public IEnumerable<TrackAsset> GetOutputTracks()
        {
            var result = new List<TrackAsset>();
            void Walk(TrackAsset t)
            {
                if (!(t is GroupTrack)) result.Add(t);
                foreach (var c in t.Children) Walk(c);
            }
            foreach (var t in rootTracks) Walk(t);
            return result;
        }

        public int outputTrackCount { get { int c = 0; foreach (var _ in GetOutputTracks()) c++; return c; } }

        public TrackAsset GetOutputTrack(int index)
        {
            int i = 0;
            foreach (var t in GetOutputTracks()) if (i++ == index) return t;
            return null;
        }

        public override IEnumerable<PlayableBinding> outputs
        {
            get
            {
                foreach (var t in GetOutputTracks())
                    foreach (var b in t.outputs)
                        yield return b;
            }
        }

        public T CreateTrack<T>(TrackAsset parent, string name) where T : TrackAsset, new() => (T)CreateTrack(typeof(T), parent, name);
        public T CreateTrack<T>(string name) where T : TrackAsset, new() => CreateTrack<T>(null, name);
        public T CreateTrack<T>() where T : TrackAsset, new() => CreateTrack<T>(null, null);

        public TrackAsset CreateTrack(Type type, TrackAsset parent, string name)
        {
            var track = (TrackAsset)ScriptableObject.CreateInstance(type);
            track.name = string.IsNullOrEmpty(name) ? type.Name : name;
            track.timeline = this;
            track.parentAsset = (PlayableAsset)parent ?? this;
            if (parent != null) parent.Children.Add(track); else rootTracks.Add(track);
            return track;
        }

        public bool DeleteTrack(TrackAsset track)
        {
            if (track == null || track.timeline != this) return false;
            if (track.parentAsset is TrackAsset p) return p.Children.Remove(track);
            return rootTracks.Remove(track);
        }

        /// <summary>
        /// Unlike Unity, where a timeline's CreatePlayable builds the full graph (a mixer for each
        /// output track and a playable for each clip), this stub returns one empty playable with no
        /// inputs, so nothing on the tracks is played through it.
        /// </summary>
        public override Playable CreatePlayable(PlayableGraph graph, GameObject go) => Playable.Create(graph);
    }

    [TrackColor(1f, 1f, 1f)]
    public class GroupTrack : TrackAsset
    {
    }
}
