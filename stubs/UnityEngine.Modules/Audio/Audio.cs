// Stand-in for Unity audio (AudioSource, AudioClip, AudioListener, UnityEngine.Audio mixers): plain; nothing sounds, but sources keep settings and their play clock runs.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        float[] samplesData;

        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                samplesData = new float[Math.Max(0, lengthSamples * channels)] };
        }


        public bool GetData(float[] data, int offsetSamples)
        {
            if (samplesData == null) return false;
            int start = offsetSamples * channels;
            Array.Copy(samplesData, start, data, 0, Math.Min(data.Length, Math.Max(0, samplesData.Length - start)));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (samplesData == null) return false;
            int start = offsetSamples * channels;
            Array.Copy(data, 0, samplesData, start, Math.Min(data.Length, Math.Max(0, samplesData.Length - start)));
            return true;
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>Keeps its settings; while playing, time advances and a non-looping clip ends at its length.</summary>
    public sealed class AudioSource : Behaviour
    {
        static readonly List<AudioSource> live = new List<AudioSource>();
        static bool hooked;

        bool playing, paused, awoken;
        float clock;

        public AudioSource()
        {
            live.Add(this);
            if (!hooked)
            {
                hooked = true;
                UnityStandIn.Engine.AddFrameHook(Tick, 50);
            }
        }

        [SerializeField] AudioClip m_Clip;
        bool clipSetByCode;
        public AudioClip clip { get => m_Clip; set { m_Clip = value; clipSetByCode = true; } }
        [field: SerializeField] public float volume { get; set; } = 1f;
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool mute { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        public bool ignoreListenerPause { get; set; }
        public int priority { get; set; } = 128;
        [field: SerializeField] public float spatialBlend { get; set; }
        [field: SerializeField] public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying => playing && !paused;

        public float time
        {
            get => clock;
            set => clock = Mathf.Max(0f, value);
        }

        public int timeSamples
        {
            get => clip != null ? (int)(clock * clip.frequency) : 0;
            set => clock = clip != null && clip.frequency > 0 ? (float)value / clip.frequency : 0f;
        }

        public void Play()
        {
            awoken = true;
            if (clip == null) return;
            if (!paused) clock = 0f;
            playing = true;
            paused = false;
        }
        /// <summary>
        /// Both delayed overloads ignore the delay and start at once, while Unity waits the given
        /// time.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();
        /// <summary>
        /// Both PlayOneShot overloads do nothing here and leave isPlaying unchanged, while Unity
        /// plays the clip once over whatever is already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { playing = paused = false; clock = 0f; }
        public void Pause() { if (playing) paused = true; }
        public void UnPause() { paused = false; }


        static void Tick()
        {
            foreach (var s in live.ToArray())
            {
                if (s == null) { live.Remove(s); continue; }
                if (!s.isActiveAndEnabled) continue;
                if (!s.awoken)
                {
                    s.awoken = true;
                    // Unity starts play-on-awake when the source is enabled; here it waits for the
                    // first frame tick and is skipped if the clip was assigned from code.
                    if (s.playOnAwake && s.clip != null && !s.clipSetByCode) s.Play();
                }
                if (!s.isPlaying || (AudioListener.pause && !s.ignoreListenerPause)) continue;
                s.clock += Time.unscaledDeltaTime * Mathf.Abs(s.pitch);
                var len = s.clip != null ? s.clip.length : 0f;
                if (len > 0f && s.clock >= len)
                {
                    if (s.loop) s.clock %= len;
                    else { s.playing = false; s.clock = 0f; }
                }
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// Any name is accepted and stored, while Unity returns false for a name that is not an
        /// exposed mixer parameter.
        /// </summary>
        public bool SetFloat(string name, float value) { parameters[name] = value; return true; }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
        public bool ClearFloat(string name) => parameters.Remove(name);

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var list = new List<AudioMixerGroup>();
            foreach (var g in groups) if (subPath == null || g.name.Contains(subPath)) list.Add(g);
            return list.ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            foreach (var s in snapshots) if (s.name == name) return s;
            return null;
        }

        /// <summary>
        /// Snapshot transitions do nothing here, while Unity blends the mixer toward the snapshots
        /// over timeToReach.
        /// </summary>
        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) { }

        public AudioMixerGroup AddGroup(string name)
        {
            var g = new AudioMixerGroup { name = name, audioMixer = this };
            groups.Add(g);
            return g;
        }

        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var s = new AudioMixerSnapshot { name = name, audioMixer = this };
            snapshots.Add(s);
            return s;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }
        public void TransitionTo(float timeToReach) { }
    }
}
