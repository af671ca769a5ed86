// Stands in for Master Audio (DarkTonic.MasterAudio): a plain audio device; groups, buses and playlists keep what is set, sources keep their settings, nothing sounds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudio : MonoBehaviour
    {
        public enum CustomSongStartTimeMode { Beginning, SpecificTime, RandomTime, Section }
        public enum ItemSpatialBlendType { ForceTo2D, ForceTo3D, ForceToCustom, UseCurveFromAudioSource }

        /// <summary>A playlist: its songs and how it crossfades.</summary>
        public class Playlist
        {
            public enum CrossfadeTimeMode { UseMasterSetting, Override }
            public string playlistName = "new playlist";
            public List<MusicSetting> MusicSettings = new List<MusicSetting>();
            public CrossfadeTimeMode crossfadeMode = CrossfadeTimeMode.UseMasterSetting;
            public float crossFadeTime = 1f;
            public Playlist() { }
            public Playlist(string name) { playlistName = name; }
        }

        static MasterAudio instance;
        static readonly Dictionary<string, MasterAudioGroup> groups = new Dictionary<string, MasterAudioGroup>();
        static readonly List<GroupBus> buses = new List<GroupBus>();
        static PlaylistController playlistController;
        static bool playlistsMuted;

        /// <summary>The playlists the device knows (in the real plug-in set up in the editor); empty until something adds them.</summary>
        public static readonly List<Playlist> MusicPlaylists = new List<Playlist>();


        protected virtual void Awake() { if (instance == null) instance = this; }
        protected virtual void OnDestroy() { if (instance == this) instance = null; }

        /// <summary>The MasterAudio object of the scene, or null where there is none.</summary>
        public static MasterAudio Instance => instance == null ? null : instance;
        public static MasterAudio SafeInstance => Instance;

        // ---------------------------------------------------------------- groups

        internal static void Register(MasterAudioGroup group)
        {
            groups[group.name] = group;
        }

        static MasterAudioGroup Find(string name)
        {
            if (name == null) return null;
            if (groups.TryGetValue(name, out var g))
            {
                if (g != null) return g;
                groups.Remove(name);
            }
            return null;
        }

        public static bool SoundGroupExists(string sType) => Find(sType) != null;

        public static MasterAudioGroup GrabGroup(string sType, bool logIfMissing = true)
        {
            var g = Find(sType);
            if (g == null && logIfMissing) Debug.LogError("Could not grab Sound Group '" + sType + "' because it does not exist in this scene.");
            return g;
        }

        public static List<string> RuntimeSoundGroupNames
        {
            get
            {
                var names = new List<string>();
                foreach (var kv in groups) if (kv.Value != null) names.Add(kv.Key);
                return names;
            }
        }

        public static List<AudioInfo> GetAllVariationsOfGroup(string sType, bool logIfMissing = true)
        {
            var g = GrabGroup(sType, logIfMissing);
            if (g == null) return null;
            var list = new List<AudioInfo>();
            foreach (var v in g.groupVariations) list.Add(new AudioInfo(v, v.VarAudio));
            return list;
        }

        public static void DeleteSoundGroup(string sType)
        {
            var g = Find(sType);
            if (g == null) return;
            groups.Remove(sType);
            foreach (var v in g.groupVariations) if (v != null && v.VarAudio != null) v.VarAudio.Stop();
            Destroy(g.gameObject);
        }

        /// <summary>Makes a group with one variation per clip (what a creator or the editor would make).</summary>
        public static MasterAudioGroup CreateSoundGroup(string name, params AudioClip[] clips)
        {
            var go = new GameObject(name);
            DontDestroyOnLoad(go);
            var g = go.AddComponent<MasterAudioGroup>();
            int i = 0;
            foreach (var clip in clips) g.AddVariation(name + (clips.Length > 1 ? (++i).ToString() : ""), clip, 1);
            Register(g);
            return g;
        }

        static readonly System.Random random = new System.Random();

        /// <summary>
        /// timeToSchedulePlay, isChaining and isSingleSubscribedPlay are dropped here. Because of
        /// that, no play is ever scheduled on the audio clock, which Master Audio does when
        /// timeToSchedulePlay is given.
        /// </summary>
        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null, float delaySoundTime = 0f,
            string variationName = null, double? timeToSchedulePlay = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
            => Play(sType, volumePercentage, pitch, delaySoundTime, variationName, null);


        public static PlaySoundResult PlaySound3DAtVector3(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null,
            float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
            => Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourcePosition);

        public static bool PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1f, float? pitch = null,
            float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null)
            => Play(sType, volumePercentage, pitch, delaySoundTime, variationName, sourcePosition)?.SoundPlayed ?? false;


        static PlaySoundResult Play(string sType, float volume, float? pitch, float delay, string variationName, Vector3? at)
        {
            var g = GrabGroup(sType);
            if (g == null || g.groupVariations.Count == 0) return null;
            SoundGroupVariation v = null;
            if (!string.IsNullOrEmpty(variationName))
            {
                v = g.groupVariations.Find(x => x != null && x.name == variationName);
                if (v == null) { Debug.LogError("Could not find variation '" + variationName + "' of Sound Group '" + sType + "'."); return null; }
            }
            else
            {
                // a free variation, picked at random as the plug-in does
                var free = g.groupVariations.FindAll(x => x != null && !x.IsPlaying);
                if (free.Count == 0) return new PlaySoundResult();
                v = free[random.Next(free.Count)];
            }
            var bus = g.busIndex >= DynamicSoundGroupCreator.HardCodedBusOptions && g.busIndex - DynamicSoundGroupCreator.HardCodedBusOptions < buses.Count
                ? buses[g.busIndex - DynamicSoundGroupCreator.HardCodedBusOptions] : null;
            var src = v.VarAudio;
            src.volume = v.OriginalVolume * volume * g.groupMasterVolume * (bus != null ? bus.volume : 1f);
            src.mute = g.isMuted || bus != null && bus.isMuted;
            if (pitch.HasValue) src.pitch = pitch.Value;
            if (at.HasValue) v.transform.position = at.Value;
            src.spatialBlend = g.spatialBlendType == ItemSpatialBlendType.ForceTo2D ? 0f : g.spatialBlendType == ItemSpatialBlendType.ForceTo3D ? 1f : g.spatialBlend;
            // The source starts at once even when delaySoundTime is above 0. Here the delay only
            // makes the result report SoundScheduled instead of SoundPlayed, while Master Audio
            // holds the sound back for that many seconds.
            src.Play();
            return new PlaySoundResult { ActingVariation = v, SoundPlayed = delay <= 0f, SoundScheduled = delay > 0f };
        }

        public static void StopAllOfSound(string sType)
        {
            var g = Find(sType);
            if (g == null) return;
            foreach (var v in g.groupVariations) if (v != null) v.Stop();
        }

        public static bool IsSoundGroupPlaying(string sType)
        {
            var g = Find(sType);
            return g != null && g.ActiveVoices > 0;
        }

        public static void SetGroupVolume(string sType, float volumeLevel)
        {
            var g = Find(sType);
            if (g == null) return;
            g.groupMasterVolume = volumeLevel;
            foreach (var v in g.groupVariations) if (v != null && v.IsPlaying) v.VarAudio.volume = v.OriginalVolume * volumeLevel;
        }

        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime, Action completionCallback = null,
            bool willStopAfterFade = false, bool willResetVolumeAfterFade = false)
        {
            var g = Find(sType);
            if (g == null) return;
            float start = g.groupMasterVolume;
            Fader.Start(g, fadeTime, f => SetGroupVolume(sType, start + (newVolume - start) * f), () =>
            {
                if (willStopAfterFade) StopAllOfSound(sType);
                if (willResetVolumeAfterFade) SetGroupVolume(sType, start);
                completionCallback?.Invoke();
            });
        }

        // ---------------------------------------------------------------- buses

        public static List<GroupBus> GroupBuses => buses;

        public static GroupBus GrabBusByName(string busName) => buses.Find(b => b.busName == busName);

        internal static int BusIndexOf(string busName, bool create)
        {
            int i = buses.FindIndex(b => b.busName == busName);
            if (i < 0 && create && !string.IsNullOrEmpty(busName)) { buses.Add(new GroupBus { busName = busName }); i = buses.Count - 1; }
            return i;
        }

        static IEnumerable<MasterAudioGroup> GroupsOfBus(string busName)
        {
            int index = BusIndexOf(busName, false);
            if (index < 0) yield break;
            foreach (var g in groups.Values)
                if (g != null && g.busIndex == index + DynamicSoundGroupCreator.HardCodedBusOptions) yield return g;
        }

        public static void MuteBus(string busName)
        {
            var bus = GrabBusByName(busName);
            if (bus == null) return;
            bus.isMuted = true;
            foreach (var g in GroupsOfBus(busName)) foreach (var v in g.groupVariations) if (v != null) v.VarAudio.mute = true;
        }

        public static void UnmuteBus(string busName)
        {
            var bus = GrabBusByName(busName);
            if (bus == null) return;
            bus.isMuted = false;
            foreach (var g in GroupsOfBus(busName)) foreach (var v in g.groupVariations) if (v != null) v.VarAudio.mute = g.isMuted;
        }

        public static void StopBus(string busName)
        {
            foreach (var g in GroupsOfBus(busName)) foreach (var v in g.groupVariations) if (v != null) v.Stop();
        }

        // ---------------------------------------------------------------- playlists

        /// <summary>The one playlist controller (made on first use).</summary>
        public static PlaylistController OnlyPlaylistController
        {
            get
            {
                if (playlistController == null)
                {
                    var go = new GameObject("PlaylistController");
                    DontDestroyOnLoad(go);
                    playlistController = go.AddComponent<PlaylistController>();
                }
                return playlistController;
            }
        }

        public static Playlist GrabPlaylist(string playlistName, bool logErrorIfNotFound = true)
        {
            var p = MusicPlaylists.Find(x => x.playlistName == playlistName);
            if (p == null && logErrorIfNotFound) Debug.LogError("Could not find Playlist '" + playlistName + "'.");
            return p;
        }

        public static bool PlaylistsMuted
        {
            get => playlistsMuted;
            set { playlistsMuted = value; if (playlistController != null) playlistController.SetMuted(value); }
        }

        public static void StartPlaylist(string playlistName) => OnlyPlaylistController.StartPlaylist(playlistName);
        public static void StopPlaylist() { if (playlistController != null) playlistController.StopPlaylist(); }
        public static void PauseAllPlaylists() { if (playlistController != null) playlistController.PausePlaylist(); }
        public static void ChangePlaylistByName(string playlistName, bool playFirstClip = true) => OnlyPlaylistController.ChangePlaylist(playlistName, playFirstClip);
        public static void TriggerPlaylistClip(string clipName) => OnlyPlaylistController.TriggerPlaylistClip(clipName);
        public static void TriggerNextPlaylistClip() => OnlyPlaylistController.PlayNextSong();
        public static void FadePlaylistToVolume(float targetVolume, float fadeTime) => OnlyPlaylistController.FadeToVolume(targetVolume, fadeTime);
        public static void FadeAllPlaylistsToVolume(float targetVolume, float fadeTime) => FadePlaylistToVolume(targetVolume, fadeTime);
    }

    /// <summary>Volume fades run on the stand-in engine's frames.</summary>
    internal static class Fader
    {
        sealed class Fade { public object key; public float duration, elapsed; public Action<float> step; public Action done; }
        static readonly List<Fade> fades = new List<Fade>();
        static bool hooked;

        internal static void Start(object key, float duration, Action<float> step, Action done)
        {
            fades.RemoveAll(f => f.key == key);
            if (duration <= 0f) { step(1f); done?.Invoke(); return; }
            if (!hooked) { hooked = true; UnityStandIn.Engine.AddFrameHook(Tick); }
            fades.Add(new Fade { key = key, duration = duration, step = step, done = done });
        }

        internal static void Stop(object key) => fades.RemoveAll(f => f.key == key);

        static void Tick()
        {
            foreach (var f in fades.ToArray())
            {
                if (!fades.Contains(f)) continue;
                f.elapsed += Time.unscaledDeltaTime;
                float k = Math.Min(1f, f.elapsed / f.duration);
                f.step(k);
                if (k >= 1f) { fades.Remove(f); f.done?.Invoke(); }
            }
        }
    }

    public class PlaySoundResult
    {
        public bool SoundPlayed;
        public bool SoundScheduled;
        public SoundGroupVariation ActingVariation;
    }

    public class AudioInfo
    {
        public SoundGroupVariation Variation;
        public AudioSource Source;
        public float OriginalVolume;
        public AudioInfo(SoundGroupVariation variation, AudioSource source)
        {
            Variation = variation; Source = source; OriginalVolume = variation != null ? variation.OriginalVolume : 1f;
        }
    }

    public class GroupBus
    {
        public string busName;
        public float volume = 1f;
        public bool isMuted;
    }

    public class MusicSetting
    {
        public string songName;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool isLoop;
        public MasterAudio.CustomSongStartTimeMode songStartTimeMode;
        public float customStartTime;
    }

    public class MasterAudioGroup : MonoBehaviour
    {
        public List<SoundGroupVariation> groupVariations = new List<SoundGroupVariation>();
        public float groupMasterVolume = 1f;
        /// <summary>The group volume it was made with.</summary>
        public float OriginalVolume = 1f;
        public int busIndex = -1;
        public bool isMuted;
        public MasterAudio.ItemSpatialBlendType spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceTo2D;
        public float spatialBlend;

        /// <summary>Variations of this group playing now.</summary>
        public int ActiveVoices
        {
            get { int n = 0; foreach (var v in groupVariations) if (v != null && v.IsPlaying) n++; return n; }
        }


        internal SoundGroupVariation AddVariation(string name, AudioClip clip, int weight, float volume = 1f)
        {
            var go = new GameObject(name);
            go.transform.SetParent(transform);
            var src = go.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.clip = clip;
            src.volume = volume;
            var v = go.AddComponent<SoundGroupVariation>();
            v.weight = weight;
            v.OriginalVolume = volume;
            v.ParentGroup = this;
            groupVariations.Add(v);
            return v;
        }
    }

    public class SoundGroupVariation : MonoBehaviour
    {
        public int weight = 1;
        public float OriginalVolume = 1f;
        public MasterAudioGroup ParentGroup;
        AudioSource source;

        public AudioSource VarAudio
        {
            get
            {
                if (source == null) source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
                return source;
            }
        }

        public bool IsPlaying => VarAudio.isPlaying;

        public void Stop(bool stopEndDetection = false, bool skipLinked = false) => VarAudio.Stop();
    }

    /// <summary>A variation as set up under a DynamicSoundGroup before its group is made.</summary>
    public class DynamicGroupVariation : MonoBehaviour
    {
        public int weight = 1;
        AudioSource source;

        public AudioSource VarAudio
        {
            get
            {
                if (source == null) source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
                return source;
            }
        }
    }

    public class DynamicSoundGroup : MonoBehaviour
    {
        public string busName;
        public int busIndex = -1;
        public float groupMasterVolume = 1f;
        public List<DynamicGroupVariation> groupVariations = new List<DynamicGroupVariation>();

        /// <summary>The variations set on this group or found on its children.</summary>
        internal List<DynamicGroupVariation> Variations()
        {
            var list = new List<DynamicGroupVariation>(groupVariations);
            if (list.Count == 0) list.AddRange(GetComponentsInChildren<DynamicGroupVariation>());
            return list;
        }
    }

    /// <summary>Makes live groups from the DynamicSoundGroups under it.</summary>
    public class DynamicSoundGroupCreator : MonoBehaviour
    {
        public enum CreateItemsWhen { FirstEnableOnly, EveryEnable }
        public const int HardCodedBusOptions = 2;

        public bool createOnAwake = true;
        public bool removeGroupsOnSceneChange = true;
        public CreateItemsWhen reUseMode = CreateItemsWhen.FirstEnableOnly;
        public List<GroupBus> groupBuses = new List<GroupBus>();

        readonly List<string> created = new List<string>();

        protected virtual void Awake() { if (createOnAwake) CreateItems(); }

        public void CreateItems()
        {
            foreach (var dsg in GetComponentsInChildren<DynamicSoundGroup>())
            {
                string name = dsg.name;
                if (MasterAudio.SoundGroupExists(name)) continue;
                var go = new GameObject(name);
                DontDestroyOnLoad(go);
                var g = go.AddComponent<MasterAudioGroup>();
                g.groupMasterVolume = g.OriginalVolume = dsg.groupMasterVolume;
                string busName = dsg.busIndex >= HardCodedBusOptions && dsg.busIndex - HardCodedBusOptions < groupBuses.Count
                    ? groupBuses[dsg.busIndex - HardCodedBusOptions].busName : dsg.busName;
                int bus = MasterAudio.BusIndexOf(busName, true);
                g.busIndex = bus < 0 ? -1 : bus + HardCodedBusOptions;
                int i = 0;
                foreach (var v in dsg.Variations())
                {
                    if (v == null) continue;
                    g.AddVariation(v.name ?? (name + (++i)), v.VarAudio.clip, v.weight, v.VarAudio.volume);
                }
                MasterAudio.Register(g);
                created.Add(name);
            }
        }

        /// <summary>Deletes the live groups this creator made.</summary>
        public void RemoveItems()
        {
            foreach (var name in created) MasterAudio.DeleteSoundGroup(name);
            created.Clear();
        }

        public List<string> NamesOfGroupToRemove() => new List<string>(created);
    }

    public class PlaylistController : MonoBehaviour
    {
        public enum PlaylistStates { NotInScene, Stopped, Playing, Paused, Crossfading }

        public delegate void SongChangedEventHandler(string newSongName);
        public delegate void SongEndedEventHandler(string songName);
        public event SongChangedEventHandler SongChanged;
        public event SongEndedEventHandler SongEnded;

        AudioSource sourceA, sourceB;
        MasterAudio.Playlist current;
        int songIndex = -1;
        float volume = 1f;
        PlaylistStates state = PlaylistStates.Stopped;
        string lastSong;

        void EnsureSources()
        {
            if (sourceA == null) { sourceA = gameObject.AddComponent<AudioSource>(); sourceA.playOnAwake = false; }
            if (sourceB == null) { sourceB = gameObject.AddComponent<AudioSource>(); sourceB.playOnAwake = false; }
        }

        public AudioSource ActiveAudioSource { get { EnsureSources(); return sourceA; } }
        public AudioSource CurrentPlaylistSource { get { EnsureSources(); return sourceA; } }
        public MasterAudio.Playlist CurrentPlaylist => current;
        public AudioClip CurrentPlaylistClip => current != null && songIndex >= 0 && songIndex < current.MusicSettings.Count ? current.MusicSettings[songIndex].clip : null;
        public string PlaylistName => current != null ? current.playlistName : null;
        public PlaylistStates PlaylistState => state;

        public float PlaylistVolume
        {
            get => volume;
            set { volume = value; Fader.Stop(this); ApplyVolume(); }
        }

        void ApplyVolume()
        {
            EnsureSources();
            var song = current != null && songIndex >= 0 && songIndex < current.MusicSettings.Count ? current.MusicSettings[songIndex] : null;
            sourceA.volume = volume * (song != null ? song.volume : 1f);
        }

        internal void SetMuted(bool muted) { EnsureSources(); sourceA.mute = muted; sourceB.mute = muted; }

        public void StartPlaylist(string playlistName)
        {
            var p = MasterAudio.GrabPlaylist(playlistName);
            if (p == null) return;
            current = p;
            PlaySong(0);
        }

        public void ChangePlaylist(string playlistName, bool playFirstClip = true)
        {
            var p = MasterAudio.GrabPlaylist(playlistName);
            if (p == null) return;
            StopSource();
            current = p;
            songIndex = -1;
            state = PlaylistStates.Stopped;
            if (playFirstClip) PlaySong(0);
        }

        public void TriggerPlaylistClip(string clipName)
        {
            if (current == null) return;
            int i = current.MusicSettings.FindIndex(s => s.songName == clipName);
            if (i < 0) { Debug.LogError("Could not find clip '" + clipName + "' in current Playlist."); return; }
            PlaySong(i);
        }

        public void PlayNextSong()
        {
            if (current == null || current.MusicSettings.Count == 0) return;
            PlaySong((songIndex + 1) % current.MusicSettings.Count);
        }

        public void PlayRandomSong()
        {
            if (current == null || current.MusicSettings.Count == 0) return;
            PlaySong(new System.Random().Next(current.MusicSettings.Count));
        }

        void PlaySong(int index)
        {
            EnsureSources();
            if (current == null || index < 0 || index >= current.MusicSettings.Count) { state = PlaylistStates.Stopped; return; }
            if (lastSong != null && state == PlaylistStates.Playing) SongEnded?.Invoke(lastSong);
            songIndex = index;
            var song = current.MusicSettings[index];
            // The new song replaces the old one on sourceA at once, with no crossfade. Master
            // Audio fades between its two playlist sources over the crossfade time, but here
            // sourceB is only ever stopped and muted.
            sourceA.clip = song.clip;
            sourceA.loop = song.isLoop;
            sourceA.pitch = song.pitch;
            ApplyVolume();
            sourceA.Play();
            // Only SpecificTime moves the start point; the clock position is set after Play.
            // RandomTime and Section start from the beginning here, unlike in Master Audio.
            if (song.songStartTimeMode == MasterAudio.CustomSongStartTimeMode.SpecificTime) sourceA.time = song.customStartTime;
            // No song's end is watched, so the state stays Playing after a non-looping clip runs
            // out. SongEnded fires only when PlaySong or StopSource replaces a playing song,
            // whereas the plug-in's controller reacts to a song ending by itself.
            state = PlaylistStates.Playing;
            lastSong = song.songName;
            SongChanged?.Invoke(song.songName);
        }

        void StopSource()
        {
            EnsureSources();
            if (lastSong != null && state == PlaylistStates.Playing) SongEnded?.Invoke(lastSong);
            sourceA.Stop();
            sourceB.Stop();
        }

        /// <summary>
        /// onlyFadingClip is ignored and both sources always stop. Since nothing crossfades here,
        /// there is never a separate fading clip to stop on its own.
        /// </summary>
        public void StopPlaylist(bool onlyFadingClip = false)
        {
            Fader.Stop(this);
            StopSource();
            state = PlaylistStates.Stopped;
        }

        public void PausePlaylist()
        {
            if (state != PlaylistStates.Playing) return;
            ActiveAudioSource.Pause();
            state = PlaylistStates.Paused;
        }

        public bool UnpausePlaylist()
        {
            if (state != PlaylistStates.Paused) return false;
            ActiveAudioSource.UnPause();
            state = PlaylistStates.Playing;
            return true;
        }

        public void FadeToVolume(float targetVolume, float fadeTime, Action callback = null)
        {
            float start = volume;
            Fader.Start(this, fadeTime, f => { volume = start + (targetVolume - start) * f; ApplyVolume(); }, callback);
        }
    }
}
