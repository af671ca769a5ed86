// Stand-in for the legacy UnityEngine.Animation component and AnimationState: plays named clips on its object, advancing once a frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps named clip states per component, and one frame hook, registered when the first
    /// component is built, walks the live components. For each, it starts the default clip once,
    /// advances the playing states by Time.deltaTime, fires crossed events and poses the object.
    /// </summary>
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }

    public class TrackedReference
    {
        public static implicit operator bool(TrackedReference exists) => exists != null;
    }

    public sealed class AnimationState : TrackedReference
    {
        internal Animation owner;
        internal bool playing;

        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get => playing; set => playing = value; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float normalizedTime
        {
            get => length > 0 ? time / length : 0f;
            set => time = value * length;
        }
        public float normalizedSpeed
        {
            get => length > 0 ? speed / length : 0f;
            set => speed = value * length;
        }
    }

    /// <summary>Plays clips by name; each frame the playing states advance, fire their events and pose the object.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        static readonly List<Animation> live = new List<Animation>();
        static bool hooked;

        readonly List<AnimationState> states = new List<AnimationState>();
        [SerializeField] AnimationClip defaultClip;

        public Animation()
        {
            live.Add(this);
            if (!hooked)
            {
                hooked = true;
                UnityStandIn.Engine.AddFrameHook(Tick, 6);
            }
        }

        [field: SerializeField] public bool playAutomatically { get; set; } = true;
        [field: SerializeField] public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }

        public AnimationClip clip
        {
            get => defaultClip;
            set
            {
                defaultClip = value;
                if (value != null && GetState(value.name) == null) AddClip(value, value.name);
            }
        }

        public AnimationState this[string name] => GetState(name);

        AnimationState GetState(string name)
        {
            foreach (var s in states) if (s.name == name) return s;
            return null;
        }

        public bool isPlaying
        {
            get { foreach (var s in states) if (s.playing) return true; return false; }
        }

        public bool IsPlaying(string name) => GetState(name)?.playing ?? false;

        public int GetClipCount() => states.Count;

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            var existing = GetState(newName);
            if (existing != null) states.Remove(existing);
            states.Add(new AnimationState { owner = this, clip = clip, name = newName, wrapMode = clip.wrapMode });
        }

        public void RemoveClip(string clipName)
        {
            var s = GetState(clipName);
            if (s != null) states.Remove(s);
        }

        public void RemoveClip(AnimationClip clip) => states.RemoveAll(s => s.clip == clip);

        public AnimationClip GetClip(string name) => GetState(name)?.clip;

        public bool Play() => defaultClip != null && Play(defaultClip.name);
        public bool Play(PlayMode mode) => Play();
        public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
        {
            var s = GetState(animation);
            if (s == null) return false;
            foreach (var o in states)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.playing = false; o.time = 0f; }
            s.playing = true;
            return true;
        }

        /// <summary>
        /// fadeLength is ignored here: the state starts at once, as in Play, whereas Unity fades
        /// the weights over fadeLength.
        /// </summary>
        public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
        /// <summary>
        /// The weight is set at once and fadeLength is ignored, whereas Unity moves the weight
        /// toward targetWeight over fadeLength.
        /// </summary>
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            var s = GetState(animation);
            if (s != null) { s.weight = targetWeight; s.playing = true; }
        }

        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
        {
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation, mode);
            else queued.Add(animation);
            return GetState(animation);
        }

        readonly List<string> queued = new List<string>();

        public void Stop()
        {
            foreach (var s in states) { s.playing = false; s.time = 0f; }
        }

        public void Stop(string name)
        {
            var s = GetState(name);
            if (s != null) { s.playing = false; s.time = 0f; }
        }

        public void Rewind() { foreach (var s in states) s.time = 0f; }
        public void Rewind(string name) { var s = GetState(name); if (s != null) s.time = 0f; }

        public void Sample()
        {
            foreach (var s in states)
                if (s.playing || s.weight > 0f) s.clip?.SampleAnimation(gameObject, s.time);
        }

        public IEnumerator GetEnumerator() => states.ToArray().GetEnumerator();

        void Advance(float deltaTime)
        {
            foreach (var s in states.ToArray())
            {
                if (!s.playing || s.clip == null) continue;
                float before = s.time;
                s.time += deltaTime * s.speed;
                var mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : s.clip.wrapMode;
                float len = s.clip.length;
                foreach (var e in s.clip.events)
                {
                    bool hit = mode == WrapMode.Loop && len > 0
                        ? Math.Floor((s.time - e.time) / len) > Math.Floor((before - e.time) / len)
                        : e.time > before && e.time <= s.time || (before == 0f && e.time == 0f);
                    if (hit) AnimationEvent.Send(gameObject, e.CopyFor(s));
                }
                float t = s.time;
                if (len > 0 && t >= len)
                {
                    if (mode == WrapMode.Loop) t = Mathf.Repeat(t, len);
                    else if (mode == WrapMode.PingPong) t = Mathf.PingPong(t, len);
                    else if (mode != WrapMode.ClampForever)
                    {
                        s.clip.SampleAnimation(gameObject, len);
                        s.playing = false;
                        s.time = 0f;
                        if (queued.Count > 0 && !isPlaying) { var next = queued[0]; queued.RemoveAt(0); Play(next); }
                        continue;
                    }
                    else t = len;
                }
                // Each playing state writes its pose in list order, so the last one written wins;
                // weight and layer do not mix poses here as Unity's blending does.
                s.clip.SampleAnimation(gameObject, t);
            }
        }

        bool started;

        static void Tick()
        {
            foreach (var a in live.ToArray())
            {
                if (a == null) { live.Remove(a); continue; }
                if (!a.isActiveAndEnabled) continue;
                if (!a.started)
                {
                    a.started = true;
                    if (a.playAutomatically && a.defaultClip != null && !a.isPlaying) a.Play();
                }
                try { a.Advance(Time.deltaTime); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
