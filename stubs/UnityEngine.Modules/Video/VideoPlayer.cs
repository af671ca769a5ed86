// Stand-in for UnityEngine.Video (VideoPlayer, VideoClip): plain; nothing is decoded, but prepare and play complete on later frames, time advances and the events fire.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }
    public enum VideoAspectRatio { NoScaling = 0, FitVertically = 1, FitHorizontally = 2, FitInside = 3, FitOutside = 4, Stretch = 5 }
    public enum VideoAudioOutputMode { None = 0, AudioSource = 1, Direct = 2, APIOnly = 3 }

    public sealed class VideoClip : Object
    {
        /// <summary>
        /// Unity's VideoClip fills these values from the imported video file and exposes them
        /// read-only. Here they are plain settable fields: frameCount starts at zero, so length is
        /// zero until a test sets it.
        /// </summary>
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30.0;
        public double length => frameRate > 0 ? frameCount / frameRate : 0.0;
        public uint width { get; set; }
        public uint height { get; set; }
        public ushort audioTrackCount { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        static readonly List<VideoPlayer> live = new List<VideoPlayer>();
        static bool hooked;

        enum Phase { Idle, Preparing, Prepared }
        Phase phase;
        bool wantPlay;
        bool playing;
        bool paused;
        bool startedFired;
        readonly Dictionary<ushort, AudioSource> audioTargets = new Dictionary<ushort, AudioSource>();

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        public VideoPlayer()
        {
            live.Add(this);
            if (!hooked)
            {
                hooked = true;
                UnityStandIn.Engine.AddFrameHook(Tick, 30);
            }
        }

        [field: SerializeField] public VideoSource source { get; set; }
        [field: SerializeField] public string url { get; set; }
        [field: SerializeField] public VideoClip clip { get; set; }
        [field: SerializeField] public VideoRenderMode renderMode { get; set; } = VideoRenderMode.MaterialOverride;
        [field: SerializeField] public RenderTexture targetTexture { get; set; }
        [field: SerializeField] public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
        [field: SerializeField] public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
        public ushort controlledAudioTrackCount { get; set; }
        public ushort audioTrackCount => clip?.audioTrackCount ?? controlledAudioTrackCount;
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        [field: SerializeField] public bool waitForFirstFrame { get; set; } = true;
        [field: SerializeField] public bool isLooping { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public double time { get; set; }
        public long frame
        {
            get => (long)(time * frameRate);
            set => time = frameRate > 0 ? value / frameRate : 0;
        }
        public ulong frameCount => clip?.frameCount ?? 0;
        public float frameRate => (float)(clip?.frameRate ?? 30.0);
        public double length => clip?.length ?? 0.0;
        public uint width => clip?.width ?? 0;
        public uint height => clip?.height ?? 0;
        public bool isPrepared => phase == Phase.Prepared;
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        /// <summary>
        /// Nothing is ever drawn into this texture. Once prepared, it simply returns targetTexture,
        /// or null in any render mode that leaves that unset. In Unity it holds the decoded frames.
        /// </summary>
        public Texture texture => isPrepared ? (Texture)targetTexture : null;

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source) => audioTargets[trackIndex] = source;
        public AudioSource GetTargetAudioSource(ushort trackIndex) => audioTargets.TryGetValue(trackIndex, out var s) ? s : null;

        /// <summary>Starts preparing; isPrepared turns true and prepareCompleted fires on a later frame.</summary>
        public void Prepare()
        {
            if (phase != Phase.Idle) return;
            if (!CheckSource()) return;
            phase = Phase.Preparing;
        }

        public void Play()
        {
            if (!enabled) return;
            paused = false;
            if (phase == Phase.Idle) Prepare();
            if (phase == Phase.Idle) return;
            wantPlay = true;
        }

        public void Pause()
        {
            if (phase == Phase.Idle) Prepare();
            paused = true;
        }

        public void Stop()
        {
            phase = Phase.Idle;
            playing = paused = wantPlay = startedFired = false;
            time = 0;
        }

        bool CheckSource()
        {
            if (source == VideoSource.VideoClip)
            {
                if (clip != null) return true;
                errorReceived?.Invoke(this, "No clip to play.");
                return false;
            }
            if (string.IsNullOrEmpty(url))
            {
                errorReceived?.Invoke(this, "No URL to play.");
                return false;
            }
            var local = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? url.Substring(7)
                : url.Contains("://") ? null : url;
            if (local != null && !File.Exists(local))
            {
                errorReceived?.Invoke(this, "Cannot read file " + url);
                return false;
            }
            return true;
        }

        void Step(float dt)
        {
            // Play-on-awake starts here, on the player's first shared frame tick while it is
            // active and enabled, not when the component awakes. Preparing then takes one more
            // tick, and starting playback takes a third.
            if (!awoken)
            {
                awoken = true;
                if (playOnAwake) Play();
            }
            if (phase == Phase.Preparing)
            {
                phase = Phase.Prepared;
                prepareCompleted?.Invoke(this);
                return;
            }
            if (phase != Phase.Prepared) return;
            if (wantPlay && !playing)
            {
                playing = true;
                wantPlay = false;
                if (!startedFired) { startedFired = true; started?.Invoke(this); }
                if (sendFrameReadyEvents) frameReady?.Invoke(this, frame);
                return;
            }
            if (!isPlaying) return;
            // Playback time comes only from the frame's deltaTime scaled by playbackSpeed. No
            // media clock or decoding is involved.
            time += dt * playbackSpeed;
            if (sendFrameReadyEvents) frameReady?.Invoke(this, frame);
            var len = length;
            if (len > 0 && time >= len)
            {
                loopPointReached?.Invoke(this);
                if (isLooping) time %= len;
                else { time = len; playing = false; startedFired = false; }
            }
        }

        bool awoken;

        static void Tick()
        {
            foreach (var v in live.ToArray())
            {
                if (v == null) { live.Remove(v); continue; }
                if (!v.isActiveAndEnabled) continue;
                try { v.Step(Time.deltaTime); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }
    }
}
