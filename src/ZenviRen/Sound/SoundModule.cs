/*
 * Drives the game's audio through MasterAudio: it loads sound-group definitions from a JSON data
 * file, turns group prefabs from app and patch asset bundles into live sound groups, and unloads
 * them again by keyword. It also chooses and switches background playlists, runs a periodic volume
 * dip on menu music, cross-fades ambience loops and plays UI, lane-positioned and leader voice
 * sounds. The expected order is OnRegistered for settings and the first menu music, then Init,
 * which loads the repository and the bundled creators before any group can be loaded by name.
 * Keyword sets in dynamicCache tie each loaded group to the reason it was loaded, so
 * UnLoadByKeyword can delete exactly those groups while sparing the essential ones. Playlist
 * changes funnel through PlayInternal, which saves the outgoing song's position so a later return
 * can resume where it stopped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using ZenviRen.AssetBundle;
using ZenviRen.Localization;
using Melvezo;
using DG.Tweening;
using DarkTonic.MasterAudio;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

namespace ZenviRen.Sound
{
    using static ZenviRen.Data.DB;
    public partial class SoundModule : Module
    {
        /// <summary>
        /// Bundle level this module has loaded sounds for; InitBeforeBundleLoad sets it to App.
        /// </summary>
        public AssetBundleModule.BundleLevel DownloadedBundleLevel { get; set; }

        /// <summary>
        /// Sound group descriptions read from the data file, keyed by group key; LoadSoundGroups
        /// and LoadSoundGroupsAsync lowercase the requested name before looking it up here, while
        /// ChangeAmbience uses the name as given.
        /// </summary>
        public static Dictionary<string, SoundGroupData> SoundGroupRepository = new Dictionary<string, SoundGroupData>();
        
        /// <summary>
        /// Reads the encoded data file from the bundle and replaces the whole repository with its
        /// parsed contents; returns false without touching the repository when the text cannot be
        /// loaded.
        /// </summary>
        private bool LoadSoundGroupData()
        {
            // The asset path is trimmed of its bundle root and extension to form the key that
            // BundleResources expects.
            var name = "Assets/BundleResources/App/Data/SoundGroupData.bytes"
                .RemovePrefix("Assets/BundleResources/App/")
                .RemoveSuffix(".bytes");

            var encodedText = BundleResources.LoadEncodedText(name);

            if (encodedText == null)
            {
                Debug.LogError("Bundle sound data load failed.");
                return false;
            }

            // Assigning a new dictionary drops every entry from an earlier load rather than
            // merging.
            SoundGroupRepository = JsonConvert.DeserializeObject<Dictionary<string, SoundGroupData>>(encodedText);

            return true;
        }

        /// <summary>
        /// Name of the playlist last started for a duel, including the combat default used by any
        /// fallback in PlayMainDuelPlaylist.
        /// </summary>
        public string DuelMainPlaylist { get; private set; }
        /// <summary>
        /// Menu playlist to go back to; ReturnToMenuPlaylist replays it, and ChangePlaylistSilently
        /// sets it before its transition even starts.
        /// </summary>
        public Playlist MenuMainPlaylist { get; private set; }
        public bool IsVoiceLoaded { get; private set; }

        /// <summary>
        /// Keyword whose set in dynamicCache lists groups that UnLoadByKeyword must never delete.
        /// </summary>
        public const string FOR_ESSENTIAL = "EssentialSounds";
        /// <summary>
        /// Keywords below name other sets in dynamicCache; FOR_URGENT collects groups loaded on
        /// demand when a play request finds them missing.
        /// </summary>
        public const string FOR_DUEL = "UsedInDuel";
        public const string FOR_CARD_GENERATION = "UsedInCardGeneration";
        public const string FOR_URGENT = "UsedUrgently";
        
        public static bool IsDebugging = false;
                
        /// <summary>
        /// Spatial blend applied to a group by the lane-playing methods when UseSpatialBlend is on.
        /// </summary>
        public float BlendRatio;
        
        /// <summary>
        /// Chooses between a custom partial blend with sounds placed on the x axis and full 3D
        /// placement on a circle set by SpeakerAngle.
        /// </summary>
        public bool UseSpatialBlend;

        /// <summary>
        /// Angle in degrees of the right-lane speaker, measured by AngleToVector from the +z axis
        /// toward +x; the left lane mirrors it across x.
        /// </summary>
        public float SpeakerAngle;

        /// <summary>
        /// Phase lengths in seconds that OnStateSwitch passes to ChangePlaylistSilently: wait
        /// before fading, silence between playlists, and each fade.
        /// </summary>
        public float WaitDuration;
        public float SilentDuration;
        public float FadeDuration;

        /// <summary>
        /// MinVolume is the dip level of the repeating fade cycle, PlayingTime the seconds of full
        /// volume before a dip, and SilentTime the seconds from the start of the dip until volume
        /// rises again.
        /// </summary>
        public float MinVolume;
        public float PlayingTime;
        public float SilentTime;

        /// <summary>
        /// Keyword to set of sound group names loaded under that keyword; UnLoadByKeyword empties a
        /// set but leaves its key in place.
        /// </summary>
        private Dictionary<string, HashSet<string>> dynamicCache = new Dictionary<string, HashSet<string>>();
        
        /// <summary>
        /// Name of the playlist PlayInternal last accepted; ChangePlaylistSilently compares against
        /// it to avoid restarting the same music.
        /// </summary>
        private string currentPlaylist;

        /// <summary>
        /// Set once LoadAllSoundAssets finishes, so Init loads bundle assets only once.
        /// </summary>
        private bool isLoaded = false;

        /// <summary>
        /// Set only when InitBeforeBundleLoad reaches its end, so an early return there allows a
        /// later retry.
        /// </summary>
        private bool isIncludedBundleLoaded = false;

        /// <summary>
        /// Voice creators kept alive by PreloadVoices so their groups can be removed later by
        /// UnloadVoices.
        /// </summary>
        private List<DynamicSoundGroupCreator> loadedVoiceCreators = new List<DynamicSoundGroupCreator>();
        /// <summary>
        /// Lowercase creator names whose removal has been scheduled by UnloadVoices; deleting a
        /// name here cancels its pending removal.
        /// </summary>
        private HashSet<string> voiceUnloadReservedLower = new HashSet<string>();
        /// <summary>
        /// Lowercase leader keys that have a voice asset in the patch bundle; LoadLeaderVoice drops
        /// a key when its asset fails to load.
        /// </summary>
        private HashSet<string> leadersWithVoiceNames = new HashSet<string>();

        /// <summary>
        /// Result of the most recent voice started through PlayVoiceAndTrack; only this one is
        /// checked or stopped by the voice helpers.
        /// </summary>
        private PlaySoundResult lastSpokenVoice;

        /// <summary>
        /// Playlist OnStateSwitch plays once on entering a result state, after which it is reset to
        /// None.
        /// </summary>
        public Playlist PlaylistBuffer;

        /// <summary>
        /// Pending tweens of the fade cycle in ReserveForFadeOut: the first waits to dip the
        /// volume, the second waits to raise it again.
        /// </summary>
        private Tween fadeOutTimer;
        private Tween fadeInTimer;

        #region [Transition Variables]

        /// <summary>
        /// Sequence run by ChangePlaylistSilently; it stays non-null until its final step, which
        /// tells a new request that a transition is in progress.
        /// </summary>
        private Tween transitionTween;

        /// <summary>
        /// Playlist the running transition will start; later requests can replace it while the
        /// transition is still before its start step.
        /// </summary>
        private Playlist transitionTarget;

        /// <summary>
        /// The three flags all become true when a transition begins and are cleared one by one as
        /// it passes each phase: waiting covers the delay and fade-out, silent lasts until the new
        /// playlist starts, and end lasts until its fade-in finishes.
        /// </summary>
        private bool isTransitionWaiting;

        private bool isTransitionSilent;

        private bool isTransitionEnd;

        #endregion
        
        /// <summary>
        /// Last song and position per playlist name, written by SaveLatestPlaylistProgress and read
        /// when a playlist is resumed from its last point.
        /// </summary>
        private Dictionary<string, PlaylistRecord> recordForEachPlaylist = new Dictionary<string, PlaylistRecord>();

        /// <summary>
        /// Ambience group last started by ChangeAmbience, faded out when the next one comes in.
        /// </summary>
        private string currentAmbience;

        /// <summary>
        /// Same asset path that LoadSoundGroupData reads.
        /// </summary>
        public const string SOUND_DATA_PATH = "Assets/BundleResources/App/Data/SoundGroupData.bytes";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRegistered()
        {
            // Stored values are 1 for on and -1 for off; a missing key counts as on, and only an
            // exact 1 turns the setting on.
            var loadPlaylist = PlayerPrefs.GetInt("PlaylistEnabled", 1);
            var loadSfx = PlayerPrefs.GetInt("SfxEnabled", 1);

            TogglePlaylist(loadPlaylist == 1);
            ToggleSfxSounds(loadSfx == 1);
            
            // Starts the main menu music from the beginning, which also begins the periodic fade
            // cycle through PlayMenuPlaylist.
            PlayMenuPlaylist(Playlist.MainMenu, false);

            if (MasterAudio.Instance != null)
            {
                // Applies the inspector settings attached to the MasterAudio object once playback
                // state has been set up.
                var soundInspector = MasterAudio.Instance.gameObject.GetComponent<SoundInspector>();
                soundInspector.ApplySettings();
            }
        }

        /// <summary>
        /// Loads everything needed before patch bundles are available: the group repository, every
        /// creator prefab in the app sound bundle and the common dynamic groups, then marks every
        /// group existing at that point as essential.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitBeforeBundleLoad()
        {
            if (isIncludedBundleLoaded)
            {
                return;
            }

            // Set before the data load so the level is recorded even if the load fails and a later
            // retry follows.
            DownloadedBundleLevel = AssetBundleModule.BundleLevel.App;

            if (!LoadSoundGroupData())
            {
                return;
            }
            
            // The essential entry is added only when missing, so a retry after a partial run
            // keeps the entry that is already there.
            if (!dynamicCache.ContainsKey(FOR_ESSENTIAL))
                dynamicCache.Add(FOR_ESSENTIAL, new HashSet<string>());
            var assetBundleModule = GameSystem.FindModule<AssetBundleModule>();

            // Creator prefabs found in the app sound bundle are instantiated, their groups created
            // and then destroyed by LoadWithCreator; a missing list only logs a warning and
            // loading continues.
            var allAssetNames = assetBundleModule.GetAllAssetNames(
                "sounds/prefabs" + AssetBundleModule.APP_BUNDLE_SUFFIX, true);

            if (allAssetNames == null)
            {
                Debug.LogWarning("Unable to get sound asset names.");
            }
            else
            {
                for (var i = 0; i < allAssetNames.Length; i++)
                {
                    LoadWithCreator(allAssetNames[i], "sounds/prefabs/", out var _);
                }
            }
            
            // Common groups are recorded under the essential keyword; a false result stops here
            // and leaves the loaded flag unset.
            if (!LoadByBundleName(FOR_ESSENTIAL, "sounds/prefabs/dynamic/common"))
            {
                return;
            }

            // Every runtime group present now, including those made by the creators above, joins
            // the essential set, so UnLoadByKeyword will not delete any of them later.
            foreach (var soundName in MasterAudio.RuntimeSoundGroupNames)
            {
                dynamicCache[FOR_ESSENTIAL].Add(soundName);
            }

            isIncludedBundleLoaded = true;
        }
        
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Init()
        {
            // Voice setting is resolved before loading so the Voice bus is muted or unmuted first.
            var voiceEnabled = PlayerPrefs.GetInt("VoiceEnabled", 1);

            // When the Voice feature is not at Enable, a stored 0, which ToggleVoice writes only
            // while the feature is at Enable, becomes on again; a stored -1 still means off. When
            // the feature is at Enable, ToggleVoice(false) is called, and ToggleVoice itself mutes
            // the bus in that case.
            if (Melvezo.FeatureMatrix.Get("Voice") != Melvezo.FeatureOption.Enable)
            {
                if (voiceEnabled == 0)
                    voiceEnabled = 1;

                ToggleVoice(voiceEnabled == 1);
            }
            else
            {
                ToggleVoice(false);
            }

            // Bundle loading runs only until LoadAllSoundAssets completes once;
            // InitBeforeBundleLoad has its own guard as well.
            if (!isLoaded)
            {
                InitBeforeBundleLoad();
                LoadAllSoundAssets();
            }
        }

        /// <summary>
        /// Instantiates every creator in the patch sound bundle except voice assets, whose leader
        /// keys are only recorded so PreloadVoices can load them on demand.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoadAllSoundAssets(bool destroyAfter = true)
        {
            var assetBundleModule = GameSystem.FindModule<AssetBundleModule>();

            var allAssetNames = assetBundleModule.GetAllAssetNames(
                "sounds/prefabs" + AssetBundleModule.PATCH_BUNDLE_SUFFIX, true);

            if (allAssetNames == null)
            {
                Debug.LogWarning("Unable to get sound asset names.");
                return;
            }

            for (var i = 0; i < allAssetNames.Length; i++)
            {
                var assetName = allAssetNames[i];
                
                // Voice assets are matched by a lowercase prefix and are not instantiated here.
                if (assetName.StartsWith("voice"))
                {
                    // Voice_Leader_Language
                    var innerName = assetName.RemovePrefix("voice_");
                    // The leader key is the text between the voice prefix and the next underscore,
                    // so an asset named voice_leader_en records leader.
                    var splitIndex = innerName.IndexOf("_");
                    var leaderName = innerName.SubstringByIndex(0, splitIndex);
                    
                    leadersWithVoiceNames.Add(leaderName);
                    continue;
                }

                LoadWithCreator(assetName, destroyAfter);
            }

            isLoaded = true;
        }

        /// <summary>
        /// Shorthand that loads from the common sound prefab folder and discards the instantiated
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LoadWithCreator(string creatorName, bool destroyAfter = true)
        {
            return LoadWithCreator(creatorName, "sounds/prefabs/", out var _, destroyAfter);
        }

        /// <summary>
        /// Instantiates a creator prefab at the origin, lets its DynamicSoundGroupCreator register
        /// its groups and buses, and optionally destroys the instance; the out value points at that
        /// instance even after a destroy request.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool LoadWithCreator(string creatorName, string bundlePrefix, out GameObject creator, bool destroyAfter = true)
        {
            var creatorPrefab = BundleResources.Load<GameObject>(bundlePrefix + creatorName);

            if (creatorPrefab == null)
            {
                Debug.LogWarning($"{creatorName} load failed");
                creator = null;
                return false;
            }

            var newCreator = GameObject.Instantiate(creatorPrefab, Vector3.zero, Quaternion.identity);
            // Unity appends a clone suffix to instantiated names; restoring the prefab name lets
            // callers match creators by name, as LoadLeaderVoice and UnloadVoices do.
            newCreator.name = creatorPrefab.name;

            var dsgc = newCreator.GetComponent<DynamicSoundGroupCreator>();

            if (dsgc != null)
                dsgc.CreateItems();

            // Outside play mode the immediate form of destroy is used, since deferred destruction
            // in the editor does not run the same way.
            if (destroyAfter)
            {
                if (EditorApplicationAccess.IsEditing)
                    GameObject.DestroyImmediate(newCreator.gameObject);
                else
                    GameObject.Destroy(newCreator.gameObject);
            }

            creator = newCreator;
            return true;
        }

        /// <summary>
        /// Plays a group by name, first loading it under the urgent keyword if MasterAudio does not
        /// know it; returns null when the group still does not exist after that attempt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static PlaySoundResult PlaySoundGroup(string groupName, float volumePercentage = 1f, float? pitch = null,
            float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null,
            bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            // Exist check
            if (!MasterAudio.SoundGroupExists(groupName))
            {
                // Urgent Load
                var soundModule = GameSystem.FindModule<SoundModule>();

                // Groups loaded here stay until an UnLoadByKeyword call for FOR_URGENT, which
                // OnStateSwitch makes on several menu states.
                soundModule.LoadSoundGroups(FOR_URGENT, new[] { groupName });

                // Still failing?
                if (!MasterAudio.SoundGroupExists(groupName))
                {
                    return null;
                }
            }

            return MasterAudio.PlaySound(groupName, volumePercentage, pitch, delaySoundTime, variationName,
                timeToSchedulePlay, isChaining, isSingleSubscribedPlay);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasLeaderVoice(string leaderName)
        {
            // Null or empty names return false instead of reaching ToLower.
            if (leaderName.IsNullOrEmpty())
            {
                return false;
            }

            // Keys are stored lowercase from asset names, so the lookup is case-insensitive.
            var lowered = leaderName.ToLower();
            return leadersWithVoiceNames.Contains(lowered);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlaySoundResult PlayVoiceAndTrack(string soundGroupName, string variationName, float delay)
        {
            if (soundGroupName.IsNullOrEmpty())
            {
                return null;
            }

            // Voices bypass the urgent-load path; a group that is not loaded is handed straight to
            // MasterAudio.
            lastSpokenVoice = MasterAudio.PlaySound(soundGroupName, 1f, null, delay, variationName, null);

            return lastSpokenVoice;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsAnyVoicePlaying()
        {
            // Only the most recent voice is considered; an earlier voice still playing is not
            // seen.
            return lastSpokenVoice != null && lastSpokenVoice.ActingVariation.IsPlaying;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopLastVoice()
        {
            if (IsAnyVoicePlaying())
            {
                // Stops only the variation of the last tracked voice.
                lastSpokenVoice.ActingVariation.Stop(false);
            }
        }

        /// <summary>
        /// Loads the voice creator of each listed leader that has voice assets and keeps it alive
        /// across scene loads so its groups stay available.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PreloadVoices(List<string> leaderNames)
        {
            foreach (var leaderName in leaderNames)
            {
                // Names are mapped to their original leader name before lowercasing, so variants
                // share one voice set.
                var originalName = LeaderDataRepository.GetOriginalLeaderName(leaderName);
                var lowered = originalName.ToLower();

                if (!leadersWithVoiceNames.Contains(lowered))
                {
                    continue;
                }

                // Null comes back for voices already loaded, for a voice whose pending unload was
                // just cancelled, or for a failed load; none of these add a creator.
                var creator = LoadLeaderVoice(lowered);

                if (creator == null)
                {
                    continue;
                }

                loadedVoiceCreators.Add(creator);
                UnityEngine.Object.DontDestroyOnLoad(creator);
            }
        }

        /// <summary>
        /// Removes the groups of every preloaded voice creator: idle creators go at once, while
        /// creators with a group still sounding get a two-second fade and a deferred removal at 2.5
        /// seconds that a new preload can cancel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnloadVoices()
        {
            if (loadedVoiceCreators == null)
            {
                return;
            }

            foreach (var eachCreator in loadedVoiceCreators)
            {
                var mightHaveNoVoices = false;

                // Only the voice count is checked here; every group is still removed later by
                // RemoveItems.
                foreach (var groupName in eachCreator.NamesOfGroupToRemove())
                {
                    var group = MasterAudio.GrabGroup(groupName, false);

                    if (group == null)
                    {
                        continue;
                    }

                    if (group.ActiveVoices > 0)
                    {
                        mightHaveNoVoices = true;
                        // Fades the playing group to silence over two seconds, asking MasterAudio
                        // to stop it after the fade and reset its volume.
                        MasterAudio.FadeSoundGroupToVolume(group.name, 0f, 2f, null, true, true);
                    }
                }

                if (mightHaveNoVoices)
                {
                    var loweredName = eachCreator.name.ToLower();
                    // The lowercase name is the cancel token: LoadLeaderVoice removes it if the
                    // same voice is requested again, and the callback then leaves the creator
                    // loaded and in the list.
                    voiceUnloadReservedLower.Add(loweredName);
                    // The extra half second lets the two-second fade finish before the groups are
                    // removed.
                    DOVirtualEx.DelayedCallFix(2.5f, () =>
                    {
                        if (!voiceUnloadReservedLower.Contains(loweredName))
                        {
                            return;
                        }

                        voiceUnloadReservedLower.Remove(loweredName);
                        loadedVoiceCreators.Remove(eachCreator);

                        eachCreator.RemoveItems();

                        if (eachCreator.gameObject != null)
                        {
                            GameObject.Destroy(eachCreator.gameObject);
                        }
                    }, false);
                }
                else
                {
                    eachCreator.RemoveItems();

                    if (eachCreator.gameObject != null)
                    {
                        GameObject.Destroy(eachCreator.gameObject);
                    }
                }
            }

            // Afterwards the list holds only creators still waiting for a deferred removal; those
            // removed at once are dropped here.
            loadedVoiceCreators.RemoveAll(x => x.gameObject == null || !voiceUnloadReservedLower.Contains(x.name.ToLower()));
        }

        /// <summary>
        /// Builds the creator name for a leader's voice in the current language, handles cancelled
        /// unloads and duplicates, then instantiates the creator and keeps it by default.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DynamicSoundGroupCreator LoadLeaderVoice(string leaderName, bool destroyAfter = false)
        {
            var targetLanguage = LocalizationDataRepository.TargetLanguage;
            var builder = new StringBuilder();
            builder.Append("Voice_").Append(leaderName);

            // Each language listed uses the same suffix, so a leader key leader becomes
            // Voice_leader_EN; any other language throws.
            switch (targetLanguage)
            {
                case Language.English:
                case Language.Korean:
                case Language.Traditional_Chinese:
                case Language.Simplified_Chinese:
                case Language.Japanese:
                case Language.German:
                case Language.Spanish:
                case Language.French:
                case Language.Thai:
                case Language.Portuguese:
                {
                    builder.Append("_EN");
                    break;
                }

                default:
                    throw new ArgumentOutOfRangeException();
            }

            var searchingName = builder.ToString().ToLower();

            // Trying (pre)load again before unloading completed
            if (voiceUnloadReservedLower.Contains(searchingName))
            {
                voiceUnloadReservedLower.Remove(searchingName);
                return null;
            }

            // Already loaded
            if (loadedVoiceCreators.Exists(x => x.transform.name.ToLower().Equals(builder.ToString().ToLower())))
            {
                return null;
            }

            GameObject creator = null;

            // On failure the leader key is dropped, so later calls to PreloadVoices and
            // HasLeaderVoice treat the leader as having no voice.
            if (!LoadWithCreator(builder.ToString(), "sounds/prefabs/", out creator, destroyAfter))
            {
                leadersWithVoiceNames.Remove(leaderName);
                return null;
            }

            return creator.GetComponent<DynamicSoundGroupCreator>();
        }

        /// <summary>
        /// Loads every group named in the app form of a bundle under the given keyword, then the
        /// patch form too once the bundle module is fully ready; the result reflects only the last
        /// bundle looked up.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadByBundleName(string keyword, string bundleName)
        {
            var assetBundleModule = GameSystem.FindModule<AssetBundleModule>();

            var allAssetNames = assetBundleModule.GetAllAssetNames(bundleName + AssetBundleModule.APP_BUNDLE_SUFFIX, false);

            if (allAssetNames != null)
            {
                LoadSoundGroups(keyword, allAssetNames);
            }

            var assetBundleModule2 = GameSystem.FindModule<AssetBundleModule>();

            if (assetBundleModule2.CurrentStatus != AssetBundleModule.Status.ReadyFully)
            {
                // Before the module is fully ready only the app bundle counts: true when its names
                // were found.
                return allAssetNames != null;
            }

            // Example: app names found and the module fully ready, but no patch names, returns
            // false even though app groups were loaded.
            allAssetNames = assetBundleModule.GetAllAssetNames(bundleName + AssetBundleModule.PATCH_BUNDLE_SUFFIX, false);

            if (allAssetNames != null)
            {
                LoadSoundGroups(keyword, allAssetNames);
            }

            return allAssetNames != null;
        }

        /// <summary>
        /// Coroutine form of LoadSoundGroups that awaits each group prefab from its bundle; it must
        /// be run through a coroutine runner, and the groups appear only after all prefabs arrive,
        /// when CreateItems runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator LoadSoundGroupsAsync(string keyword, string[] groupNames)
        {
            // Each keyword gets one set on first use, later calls add to the same set.
            HashSet<string> cacheEntity;

            if (!dynamicCache.TryGetValue(keyword, out cacheEntity))
            {
                cacheEntity = new HashSet<string>();
                dynamicCache.Add(keyword, cacheEntity);
            }

            // The creator template comes from Resources and is cached on the module after the
            // first load.
            if (creatorPrefab == null)
            {
                creatorPrefab = Resources.Load<GameObject>("MasterAudio/DynamicSoundGroupCreator");
            }

            if (creatorPrefab == null)
            {
                Debug.LogError("DynamicSoundGroupCreator creation failed. Aborting...");
                yield break;
            }

            var creatorObject = GameObject.Instantiate(creatorPrefab);
            var creator = creatorObject.GetComponent<DynamicSoundGroupCreator>();

            // Items are created only by the explicit CreateItems call below, and the groups are
            // not removed on scene change.
            creator.createOnAwake = false;
            creator.removeGroupsOnSceneChange = false;
            creator.reUseMode = DynamicSoundGroupCreator.CreateItemsWhen.EveryEnable;

            // Clears items the template instance may already have registered before new child
            // groups are added.
            creator.RemoveItems();

            // Names of buses already on the creator, used to add each new bus only once.
            var busSet = new List<string>();

            foreach (var eachBus in creator.groupBuses)
            {
                busSet.Add(eachBus.busName);
            }

            foreach (var eachName in groupNames)
            {
                var loweredName = eachName.ToLower();

                // Lookup uses the lowercase name; names missing from the repository are skipped
                // with a warning.
                if (!SoundGroupRepository.ContainsKey(loweredName))
                {
                    Debug.LogWarning($"Cannot find {loweredName} in repository");
                    continue;
                }

                var groupData = SoundGroupRepository[loweredName];
                
                // Groups that already exist are skipped and are not added to this keyword's set,
                // so unloading the keyword leaves them alone.
                if (MasterAudio.SoundGroupExists(groupData.SoundGroupName))
                    continue;

                // The prefab path is the group's bundle name followed by the lowercase group name.
                var bundleInfo = Melvezo.WaitFor.Return<GameObject>(
                    BundleResources.LoadAsync<GameObject>(groupData.BundleName + "/" + loweredName));

                yield return bundleInfo;

                var groupPrefab = bundleInfo.Value;
                
                if (groupPrefab == null)
                {
                    Debug.LogWarning($"{loweredName} at bundle {groupData.BundleName} cannot be found.");
                    continue;
                }

                var group = GameObject.Instantiate(groupPrefab, creator.transform);
                // The child takes the repository's group name, which becomes the MasterAudio group
                // name when the creator builds its items.
                group.name = groupData.SoundGroupName;

                var dynamicGroup = group.GetComponent<DynamicSoundGroup>();
                dynamicGroup.busName = groupData.BusName;

                if (!busSet.Contains(dynamicGroup.busName))
                {
                    var bus = new GroupBus();
                    bus.busName = groupData.BusName;

                    creator.groupBuses.Add(bus);
                    busSet.Add(groupData.BusName);
                }

                // The bus index counts the creator's built-in bus options first: a bus at list
                // index 1 gets 1 plus HardCodedBusOptions.
                dynamicGroup.busIndex = creator.groupBuses.FindIndex(x => x.busName.Equals(groupData.BusName)) +
                                        DynamicSoundGroupCreator.HardCodedBusOptions;

                cacheEntity.Add(groupData.SoundGroupName);
            }

            // All collected groups are registered in one call before the temporary creator object
            // is destroyed.
            creator.CreateItems();
            GameObject.Destroy(creator.gameObject);
        }

        /// <summary>
        /// Synchronous form of LoadSoundGroupsAsync: makes a temporary creator from the Resources
        /// template, attaches a child for each requested group not yet loaded, registers them and
        /// records their names under the keyword.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadSoundGroups(string keyword, params string[] groupNames)
        {
            HashSet<string> cacheEntity;

            if (!dynamicCache.TryGetValue(keyword, out cacheEntity))
            {
                cacheEntity = new HashSet<string>();
                dynamicCache.Add(keyword, cacheEntity);
            }

            if (creatorPrefab == null)
            {
                creatorPrefab = Resources.Load<GameObject>("MasterAudio/DynamicSoundGroupCreator");
            }

            if (creatorPrefab == null)
            {
                Debug.LogError("DynamicSoundGroupCreator creation failed. Aborting...");
                return;
            }

            var creatorObject = GameObject.Instantiate(creatorPrefab);
            var creator = creatorObject.GetComponent<DynamicSoundGroupCreator>();

            creator.createOnAwake = false;
            creator.removeGroupsOnSceneChange = false;
            creator.reUseMode = DynamicSoundGroupCreator.CreateItemsWhen.EveryEnable;

            // Clears items the template instance may already have registered before new child
            // groups are added.
            creator.RemoveItems();

            var busSet = new List<string>();

            foreach (var eachBus in creator.groupBuses)
            {
                busSet.Add(eachBus.busName);
            }

            foreach (var eachName in groupNames)
            {
                var loweredName = eachName.ToLower();
                
                // Names are lowercased for the repository lookup; unknown names only log a
                // warning.
                if (!SoundGroupRepository.ContainsKey(loweredName))
                {
                    Debug.LogWarning($"Cannot find {loweredName} in repository");
                    continue;
                }

                var groupData = SoundGroupRepository[loweredName];

                // Already existing groups are skipped and not recorded under this keyword.
                if (MasterAudio.SoundGroupExists(groupData.SoundGroupName))
                    continue;

                var groupPrefab = BundleResources.Load<GameObject>(groupData.BundleName + "/" + loweredName);

                if (groupPrefab == null)
                {
                    Debug.LogWarning($"{loweredName} at bundle {groupData.BundleName} cannot be found.");
                    continue;
                }
                
                var group = GameObject.Instantiate(groupPrefab, creator.transform);
                group.name = groupData.SoundGroupName;

                var dynamicGroup = group.GetComponent<DynamicSoundGroup>();
                dynamicGroup.busName = groupData.BusName;

                if (!busSet.Contains(dynamicGroup.busName))
                {
                    var bus = new GroupBus();
                    bus.busName = groupData.BusName;

                    creator.groupBuses.Add(bus);
                    busSet.Add(groupData.BusName);
                }

                // The bus index is the position in the creator's bus list plus the count of
                // built-in bus options, so the first added bus gets index 0 plus
                // HardCodedBusOptions.
                dynamicGroup.busIndex = creator.groupBuses.FindIndex(x => x.busName.Equals(groupData.BusName)) +
                                        DynamicSoundGroupCreator.HardCodedBusOptions;

                cacheEntity.Add(groupData.SoundGroupName);
            }

            // Groups are created once for the whole batch; an empty batch still instantiates and
            // destroys one creator.
            creator.CreateItems();
            GameObject.Destroy(creator.gameObject);
        }
        
        /// <summary>
        /// Unloads the keyword's groups and also any groups loaded on demand.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnLoadByKeywordAndUrgent(string keyword)
        {
            UnLoadByKeyword(keyword);
            UnLoadByKeyword(FOR_URGENT);
        }
        
        /// <summary>
        /// Deletes every group recorded under the keyword that still exists and is not essential,
        /// then empties the set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UnLoadByKeyword(string keyword)
        {
            if (!dynamicCache.ContainsKey(keyword))
            {
                return;
            }

            var cacheEntity = dynamicCache[keyword];

            foreach (var eachName in cacheEntity)
            {
                // The essential set is indexed directly, so this expects InitBeforeBundleLoad to
                // have created it; a group recorded under both keywords survives.
                if (MasterAudio.SoundGroupExists(eachName) && !dynamicCache[FOR_ESSENTIAL].Contains(eachName))
                {
                    MasterAudio.DeleteSoundGroup(eachName);
                }
            }

            cacheEntity.Clear();
        }

        /// <summary>
        /// Maps a playlist enum to the MasterAudio playlist name; Alert and unlisted values give an
        /// empty string, which PlayInternal ignores.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ConvertPlaylistEnum(Playlist song)
        {
            switch (song)
            {
                case Playlist.MainMenu:
                {
                    // Main menu music comes from the seasonal module when it is registered, with
                    // the plain menu scene playlist as the fallback value passed to it.
                    var season = GameSystem.FindModule<SeasonalControlModule>();

                    if (season != null)
                    {
                        return season.GetSeasonPlaylist("MainMenuSoundtrack", "MainMenuScene");
                    }

                    else
                    {
                        return "MainMenuScene";
                    }
                }

                case Playlist.CombatDefault:
                    return "CombatTheme1";

                case Playlist.WorldMap:
                    return "WorldMapScene";

                case Playlist.OriginalComicsScene:
                    return "OriginalComicsScene";

                case Playlist.CampaignScene:
                    return "CampaignScene";

                case Playlist.Winning:
                    return "MyWinning";

                case Playlist.Losing:
                    return "MyEmergency";

                case Playlist.Victory:
                    return "DuelVictory";

                case Playlist.Defeat:
                    return "DuelDefeat";

                case Playlist.CardGeneration:
                    return "CardGeneration";

                case Playlist.CardUpgrade:
                    return "CardUpgrade";

                case Playlist.CardUpgradeWaitingLoop:
                    return "CardUpgradeWaitingLoop";

                case Playlist.DeckEditor:
                    return "DeckEditor";

                case Playlist.Shop:
                    return "Shop";

                case Playlist.RandomBoxIntro:
                    return "RandomBoxIntro";

                case Playlist.RandomBoxLoop:
                    return "RandomBoxLoop";

                case Playlist.RandomBoxWaitingLoop:
                    return "RandomBoxWaitingLoop";

                case Playlist.Alert:
                    return string.Empty;
            }

            return string.Empty;
        }
        /// <summary>
        /// Reacts to a state change in two passes: the first picks ambience and music for the new
        /// state, the second unloads on-demand groups and, on some states, voices; the duel state
        /// and unlisted states change no music.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OnStateSwitch(MVStateModule.State state)
        {
            var module = GameSystem.FindModule<SoundModule>();

            if (module == null)
            {
                return;
            }

            // Durations are read from the module instance because this method is static.
            var waitDuration = module.WaitDuration;
            var silentDuration = module.SilentDuration;
            var fadeDuration = module.FadeDuration;

            switch (state)
            {
                case MVStateModule.State.Duel:
                {
                    break;
                }

                case MVStateModule.State.Start:
                case MVStateModule.State.MainMenu:
                case MVStateModule.State.Matching:
                case MVStateModule.State.SpecialMission:
                case MVStateModule.State.Friend:
                case MVStateModule.State.Shop:
                case MVStateModule.State.Roguelike:
                case MVStateModule.State.SpecialMissionIntro:
                case MVStateModule.State.RankStandby:
                case MVStateModule.State.EventMode:
                case MVStateModule.State.Battle:
                case MVStateModule.State.Guild:
                case MVStateModule.State.Operation:
                case MVStateModule.State.Registration:
                case MVStateModule.State.ArenaPreparation:
                case MVStateModule.State.Decompose:
                case MVStateModule.State.CardBook:
                {
                    // Menu-like states share lobby ambience and move to the main menu music
                    // through the silent transition, which does nothing new if that music is
                    // already current.
                    ChangeAmbience("Amb_Lobby");
                    ChangePlaylistSilently(Playlist.MainMenu, waitDuration, silentDuration, fadeDuration);
                    break;
                }

                case MVStateModule.State.DeckEditor:
                {
                    ChangeAmbience("Amb_Lobby");
                    ChangePlaylistSilently(Playlist.DeckEditor, waitDuration, silentDuration, fadeDuration);
                    break;
                }

                case MVStateModule.State.Worldmap:
                case MVStateModule.State.CampaignComics:
                {
                    ChangeAmbience("Amb_Lobby");
                    // World map states switch music directly, without the silent transition.
                    PlayPlaylistSimple(Playlist.WorldMap);
                    break;
                }

                case MVStateModule.State.DuelResult:
                case MVStateModule.State.RankResult:
                {
                    ChangeAmbience("Amb_Lobby");

                    // A playlist left in the buffer plays once on the result screen and the buffer
                    // is cleared either way.
                    if (module.PlaylistBuffer != Playlist.None)
                    {
                        PlayPlaylistSimple(module.PlaylistBuffer);
                    }

                    module.PlaylistBuffer = Playlist.None;

                    break;
                }
            }

            // Second pass frees memory: urgent groups on several menu states, plus voices on these
            // four.
            switch (state)
            {
                case MVStateModule.State.MainMenu:
                case MVStateModule.State.Guild:
                case MVStateModule.State.Shop:
                case MVStateModule.State.Battle:
                {
                    module.UnLoadByKeyword(FOR_URGENT);
                    module.UnloadVoices();

                    break;
                }

                case MVStateModule.State.DeckEditor:
                {
                    module.UnLoadByKeyword(FOR_URGENT);

                    break;
                }
            }
        }

        /// <summary>
        /// Starts a playlist without forcing a restart and then stops the fade cycle at full
        /// volume; without the module it starts the playlist directly if MasterAudio knows it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayPlaylistSimple(Playlist playlist)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule != null)
            {
                var musicName = ConvertPlaylistEnum(playlist);
                // A playlist that is already playing keeps playing; PlayInternal only records it
                // as current.
                soundModule.PlayInternal(musicName, false, false, OverrideLoop.Default, false);
                    
                soundModule.KillFadeTimers();
            }
            else
            {                    
                var nextPlaylistName = ConvertPlaylistEnum(playlist);

                if (string.IsNullOrEmpty(nextPlaylistName))
                {
                    return;
                }

                if (MasterAudio.GrabPlaylist(nextPlaylistName, false) == null)
                {
                    return;
                }

                MasterAudio.StartPlaylist(nextPlaylistName);   
            }
        }

        /// <summary>
        /// Same as the enum overload but takes the MasterAudio playlist name directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayPlaylistSimple(string playlistName)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();
                
            if (soundModule != null)
            {
                soundModule.PlayInternal(playlistName, false, false, OverrideLoop.Default, false);
                soundModule.KillFadeTimers();
            }
            else
            {
                if (string.IsNullOrEmpty(playlistName))
                {
                    return;
                }

                if (MasterAudio.GrabPlaylist(playlistName, false) == null)
                {
                    return;
                }

                MasterAudio.StartPlaylist(playlistName);
            }
        }
        
        /// <summary>
        /// Starts a playlist with a one-time crossfade length by overriding the playlist's own
        /// settings around the start call and restoring them right after.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayPlaylistWithFadeOverride(Playlist song, float fadeDuration)
        {
            var obj = MasterAudio.GrabPlaylist(ConvertPlaylistEnum(song), false);

            if (obj == null)
            {
                return;
            }

            var crossfadeTimeMode = obj.crossfadeMode;
            var crossFadeTime = obj.crossFadeTime;

            obj.crossfadeMode = MasterAudio.Playlist.CrossfadeTimeMode.Override;
            obj.crossFadeTime = fadeDuration;

            PlayPlaylistSimple(song);

            obj.crossfadeMode = crossfadeTimeMode;
            obj.crossFadeTime = crossFadeTime;
        }

        /// <summary>
        /// Fades the music out, then saves the song position, puts playlist volume back to 1 for
        /// the next start and stops the playlist; without the module it stops at once with no fade
        /// or save.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StopPlaylist(float fadeOutTime = 2f)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule == null)
            {
                MasterAudio.StopPlaylist();
                return;
            }

            MasterAudio.OnlyPlaylistController.FadeToVolume(0f, fadeOutTime, () =>
            {
                soundModule.SaveLatestPlaylistProgress();
                MasterAudio.OnlyPlaylistController.PlaylistVolume = 1f;
                MasterAudio.StopPlaylist();
            });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PauseCurrentPlaylist()
        {
            MasterAudio.OnlyPlaylistController.PausePlaylist();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnPauseCurrentPlaylist()
        {
            MasterAudio.OnlyPlaylistController.UnpausePlaylist();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PauseAllPlaylists()
        {
            MasterAudio.PauseAllPlaylists();
        }
        
        /// <summary>
        /// Starts duel music by name and records what was actually chosen in DuelMainPlaylist,
        /// falling back to the combat default for an empty name, an unknown playlist, or a playlist
        /// with a missing clip.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayMainDuelPlaylist(string playlistName)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule == null)
            {
                return;
            }
            
            // Fade cycle and transition tweens are stopped first so duel music plays at full
            // volume.
            soundModule.KillFadeTimers();

            if (playlistName.IsNullOrEmpty())
            {
                Debug.LogWarning("Empty playlist name. Falling back to default playlist");

                var defaultPlaylistName = ConvertPlaylistEnum(Playlist.CombatDefault);

                soundModule.PlayInternal(defaultPlaylistName, false, true, OverrideLoop.Default, false);

                soundModule.DuelMainPlaylist = defaultPlaylistName;
                return;
            }

            // This name means a random pick between the numbered combat themes.
            if (playlistName.Equals("CombatThemeAll"))
            {
                PlayAnyMainDuelPlaylist();
                return;
            }

            var playlist = MasterAudio.GrabPlaylist(playlistName, false);

            if (playlist == null)
            {
                var nextPlaylistName = ConvertPlaylistEnum(Playlist.CombatDefault);

                soundModule.PlayInternal(nextPlaylistName, false, true, OverrideLoop.Default, false);

                soundModule.DuelMainPlaylist = nextPlaylistName;
                return;
            }

            // Any song without a clip makes the whole playlist fall back.
            if (playlist.MusicSettings.Exists(x => x.clip == null))
            {
                Debug.Log("Playlist fallback");

                var fallbackPlaylistName = ConvertPlaylistEnum(Playlist.CombatDefault);

                soundModule.PlayInternal(fallbackPlaylistName, false, false, OverrideLoop.Default, false);

                soundModule.DuelMainPlaylist = fallbackPlaylistName;
                return;
            }

            // Forced restart with a random first song, even if this playlist is already playing.
            soundModule.PlayInternal(playlistName, true, true, OverrideLoop.Default, false);

            soundModule.DuelMainPlaylist = playlistName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayAnyMainDuelPlaylist()
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule == null)
            {
                return;
            }

            // The integer form of Random.Range excludes its upper bound, so this yields 1 or 2,
            // giving CombatTheme1 or CombatTheme2.
            var nextPlaylistNo = UnityEngine.Random.Range(1, 3);
            var nextPlaylistName = "CombatTheme" + nextPlaylistNo;

            soundModule.PlayInternal(nextPlaylistName, true, true, OverrideLoop.Default, false);

            soundModule.DuelMainPlaylist = nextPlaylistName;
        }

        /// <summary>
        /// Switches duel music, resuming the target playlist at its saved song and position when
        /// one was recorded.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeDuelPlaylist(Playlist playlist)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule == null)
            {
                return;
            }

            var nextPlaylistName = ConvertPlaylistEnum(playlist);

            soundModule.PlayInternal(nextPlaylistName, false, false, OverrideLoop.Default, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeDuelPlaylist(string playlist)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule == null)
            {
                return;
            }

            soundModule.PlayInternal(playlist, false, false, OverrideLoop.Default, true);
        }

        /// <summary>
        /// Plays a menu playlist, remembers it as the menu music for the four menu playlists, and
        /// restarts the periodic fade cycle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayMenuPlaylist(Playlist playlist, bool playFromLastPoint)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule == null)
            {
                return;
            }

            var nextPlaylistName = ConvertPlaylistEnum(playlist);

            soundModule.PlayInternal(nextPlaylistName, false, false, OverrideLoop.Default, playFromLastPoint);

            switch (playlist)
            {
                case Playlist.DeckEditor:
                case Playlist.Shop:
                case Playlist.MainMenu:
                case Playlist.WorldMap:
                {
                    soundModule.MenuMainPlaylist = playlist;
                    break;
                }
            }

            // A pending dip is cancelled and rescheduled from now; otherwise the volume may be
            // dipped, so any pending rise is cancelled, the volume is restored over two seconds
            // and a new cycle is scheduled.
            if (soundModule.fadeOutTimer != null)
            {
                soundModule.fadeOutTimer.Kill();
                soundModule.ReserveForFadeOut();
            }
            else
            {
                soundModule.fadeInTimer.Kill();

                soundModule.fadeInTimer = null;
                MasterAudio.FadePlaylistToVolume(1f, 2f);
                soundModule.ReserveForFadeOut();
            }
        }

        /// <summary>
        /// Resumes the last remembered menu playlist, by default from where it stopped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReturnToMenuPlaylist(bool playFromLastPoint = true)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule == null)
            {
                return;
            }
            
            PlayMenuPlaylist(soundModule.MenuMainPlaylist, playFromLastPoint);
        }

        
        /// <summary>
        /// Switches MasterAudio's single playlist controller to the named playlist when it is not
        /// already playing it or a restart is forced, choosing between resume, random start and
        /// plain start, then applies the loop override.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlayInternal(string nextPlaylistName, bool forceRestart, bool playRandom, OverrideLoop overrideLoop, bool startFromLastPoint)
        {
            if (nextPlaylistName.IsNullOrEmpty())
            {
                return;
            }

            var playlist = MasterAudio.GrabPlaylist(nextPlaylistName, false);

            if (playlist == null)
            {
                Debug.LogWarning($"Cannot find playlist {nextPlaylistName}");
                return;
            }

            var isChangeNecessary = false;

            var name = MasterAudio.OnlyPlaylistController.PlaylistName;

            // Example: current Shop playing and next shop gives no change because names compare
            // case-insensitively; a paused or stopped controller always counts as a change.
            isChangeNecessary =
                !name.ToLower().Equals(nextPlaylistName.ToLower()) ||
                MasterAudio.OnlyPlaylistController.PlaylistState != PlaylistController.PlaylistStates.Playing;

            isChangeNecessary |= forceRestart;

            if (isChangeNecessary)
            {
                // Saves the outgoing playlist's position before it is replaced, which later
                // resumes depend on.
                SaveLatestPlaylistProgress();

                if (startFromLastPoint)
                {
                    if (recordForEachPlaylist.TryGetValue(nextPlaylistName, out var record))
                    {
                        // Resume needs the saved song to still be in the playlist; otherwise the
                        // playlist starts normally.
                        var musicSetting = playlist.MusicSettings.Find(x => x.songName.Equals(record.SongName));

                        if (musicSetting != null)
                        {
                            // The start mode is switched to a specific time only for this trigger
                            // and set back to beginning afterwards, so later ordinary plays of the
                            // song start at zero.
                            musicSetting.songStartTimeMode = MasterAudio.CustomSongStartTimeMode.SpecificTime;
                            musicSetting.customStartTime = record.LastTimeInSec;

                            MasterAudio.ChangePlaylistByName(nextPlaylistName, false);
                            MasterAudio.TriggerPlaylistClip(musicSetting.songName);

                            musicSetting.songStartTimeMode = MasterAudio.CustomSongStartTimeMode.Beginning;
                            musicSetting.customStartTime = record.LastTimeInSec;
                        }
                        else
                        {
                            MasterAudio.StartPlaylist(nextPlaylistName);
                        }
                    }
                    else
                    {
                        MasterAudio.StartPlaylist(nextPlaylistName);
                    }
                }
                else
                {
                    // Restarting the same playlist needs an explicit stop first.
                    if (name.ToLower().Equals(nextPlaylistName.ToLower()))
                    {
                        MasterAudio.StopPlaylist();
                    }

                    if (playRandom)
                    {
                        MasterAudio.ChangePlaylistByName(nextPlaylistName, false);
                        MasterAudio.OnlyPlaylistController.PlayRandomSong();
                    }
                    else
                    {
                        MasterAudio.StartPlaylist(nextPlaylistName);
                    }
                }
            }

            // Default leaves the active source's loop flag as it is.
            if (overrideLoop == OverrideLoop.Loop)
            {
                MasterAudio.OnlyPlaylistController.ActiveAudioSource.loop = true;
            }
            else if (overrideLoop == OverrideLoop.Single)
            {
                MasterAudio.OnlyPlaylistController.ActiveAudioSource.loop = false;
            }

            // Recorded even when no change was needed, so currentPlaylist always names the last
            // requested playlist.
            currentPlaylist = nextPlaylistName;
        }

        /// <summary>
        /// Schedules one dip of the music: after PlayingTime it fades to MinVolume over five
        /// seconds, and SilentTime after the dip begins it fades back to full and schedules the
        /// next dip. Example: PlayingTime 60 and SilentTime 20 dip at 60 s, rise at 80 s and dip
        /// again at 140 s. The cycle ends whenever the source is found not playing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReserveForFadeOut()
        {
            if (!MasterAudio.OnlyPlaylistController.CurrentPlaylistSource.isPlaying)
            {
                return;
            }

            // The timer field is cleared inside each callback, so a non-null value means that step
            // is still pending.
            fadeOutTimer = DOVirtualEx.DelayedCallFix(PlayingTime, () =>
            {
                fadeOutTimer = null;

                if (!MasterAudio.OnlyPlaylistController.CurrentPlaylistSource.isPlaying)
                {
                    return;
                }

                MasterAudio.FadePlaylistToVolume(MinVolume, 5f);

                fadeInTimer = DOVirtualEx.DelayedCallFix(SilentTime, () =>
                {
                    fadeInTimer = null;

                    if (!MasterAudio.OnlyPlaylistController.CurrentPlaylistSource.isPlaying)
                    {
                        return;
                    }

                    MasterAudio.FadePlaylistToVolume(1f, 5f);
                    ReserveForFadeOut();
                }, false);
            }, false);
        }

        /// <summary>
        /// Stops the fade cycle and any silent transition and brings all playlists back to full
        /// volume.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KillFadeTimers()
        {
            if (fadeOutTimer != null)
            {
                fadeOutTimer.Kill();
                fadeOutTimer = null;
            }
            else if (fadeInTimer != null)
            {
                fadeInTimer.Kill();
                fadeInTimer = null;

                MasterAudio.FadePlaylistToVolume(1f, 2f);
            }

            if (transitionTween != null && transitionTween.IsPlaying())
            {
                transitionTween.Kill();
                transitionTween = null;
            }

            MasterAudio.FadeAllPlaylistsToVolume(1f, 2f);
        }

        /// <summary>
        /// Stores the current song and playback time under the current playlist name, replacing any
        /// earlier record; nothing is stored when no clip is active.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveLatestPlaylistProgress()
        {
            var playlistName = MasterAudio.OnlyPlaylistController.PlaylistName;
            var latestPlaylistClip = MasterAudio.OnlyPlaylistController.CurrentPlaylistClip;

            if (latestPlaylistClip != null)
            {
                recordForEachPlaylist.AddOrUpdate(playlistName, new PlaylistRecord()
                {
                    SongName = latestPlaylistClip.name,
                    LastTimeInSec = MasterAudio.OnlyPlaylistController.ActiveAudioSource.time
                });
            }
        }

        /// <summary>
        /// Moves to another playlist through fade-out, silence and fade-in, or redirects a
        /// transition that is already running. Example with wait 1, fade 2, silence 1: fade-out
        /// starts at 1 s, waiting ends at 3 s, the new playlist starts at 4 s and the transition
        /// ends at 6 s.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangePlaylistSilently(Playlist nextPlaylist, float waitDuration, float silentDuration, float fadeInDuration)
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule == null)
            {
                Debug.LogError("Cannot find SoundModule.");
                return;
            }

            var nextPlaylistName = ConvertPlaylistEnum(nextPlaylist);
            soundModule.MenuMainPlaylist = nextPlaylist;

            if (soundModule.transitionTween != null)
            {
                // During the wait or fade-out, asking for the music that is still current cancels
                // the transition and fades back up; any other request only changes the target.
                if (soundModule.isTransitionWaiting)
                {
                    if (soundModule.currentPlaylist == nextPlaylistName)
                    {
                        soundModule.transitionTween.Kill();
                        soundModule.transitionTween = null;

                        MasterAudio.FadePlaylistToVolume(1f, fadeInDuration);
                    }
                    else
                    {
                        soundModule.transitionTarget = nextPlaylist;
                    }
                }
                else if (soundModule.isTransitionSilent)
                {
                    soundModule.transitionTarget = nextPlaylist;
                }
                else if (soundModule.isTransitionEnd)
                {
                    soundModule.transitionTween.Kill();
                    soundModule.transitionTween = null;

                    ChangePlaylistSilently(nextPlaylist, waitDuration, silentDuration, fadeInDuration);
                }
            }
            else
            {
                // No transition is needed when the music is already current; it is replayed from
                // its last point, which also restarts the fade cycle.
                if (soundModule.currentPlaylist == nextPlaylistName)
                {
                    PlayMenuPlaylist(nextPlaylist, true);
                }
                else
                {
                    soundModule.isTransitionWaiting = true;
                    soundModule.isTransitionSilent = true;
                    soundModule.isTransitionEnd = true;

                    soundModule.transitionTarget = nextPlaylist;

                    var transition = DOTween.Sequence();

                    transition.AppendDelayedCallback(waitDuration, () =>
                    {
                        MasterAudio.FadePlaylistToVolume(0f, fadeInDuration);
                    });

                    transition.AppendDelayedCallback(fadeInDuration, () =>
                    {
                        soundModule.isTransitionWaiting = false;
                    });

                    transition.AppendDelayedCallback(silentDuration, () =>
                    {
                        // Plays whatever target is set at this moment, so requests made during the
                        // earlier phases take effect here.
                        PlayMenuPlaylist(soundModule.transitionTarget, true);

                        MasterAudio.FadePlaylistToVolume(1f, fadeInDuration);

                        soundModule.isTransitionSilent = false;
                    });

                    transition.AppendDelayedCallback(fadeInDuration, () =>
                    {
                        soundModule.isTransitionEnd = false;
                        soundModule.transitionTween = null;
                    });

                    soundModule.transitionTween = transition;
                }
            }
        }

        #region Play

        /// <summary>
        /// Maps each UI sound type to its group name; the speaker argument is not used and unlisted
        /// types play nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayUISound(UISound soundType, object speaker = null)
        {
            switch (soundType)
            {
                case UISound.Buy:
                    PlaySoundGroup("UI_Shop_Buy");
                    break;

                case UISound.Cancel:
                    PlaySoundGroup("UI_Btn_Cancel");
                    break;

                case UISound.CheckboxDown:
                    PlaySoundGroup("UI_Btn_Checkbox_Down");
                    break;

                case UISound.CheckboxUp:
                    PlaySoundGroup("UI_Btn_Checkbox_Confirm");
                    break;

                case UISound.Click:
                    PlaySoundGroup("UI_Btn_Hit");
                    break;

                case UISound.Confirm:
                    PlaySoundGroup("UI_Btn_Confirm");
                    break;

                case UISound.Drag:
                    PlaySoundGroup("UI_Btn_Drag");
                    break;

                case UISound.MoneyCount:
                    PlaySoundGroup("UI_Shop_Count");
                    break;

                case UISound.Popup:
                    PlaySoundGroup("UI_Popup_Message");
                    break;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayToggleSound(bool isOn = true)
        {
            if (isOn)
            {
                PlaySoundGroup("UI_Btn_Checkbox_Confirm");
            }
            else
            {
                PlaySoundGroup("UI_Btn_Checkbox_Down");
            }
        }

        /// <summary>
        /// Plays the particle and particle-loop sounds of a SoundTag on the lane chosen from the
        /// object's x position; objects without a SoundTag play nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void PlayTagSound(GameObject gm)
        {
            var soundTag = gm.GetComponent<SoundTag>();

            if (soundTag != null)
            {
                var lane = CalculateLaneByPosition(gm.transform.position);
                soundTag.PlaySoundGroup(SoundType.Particle, lane);
                soundTag.PlaySoundGroup(SoundType.ParticleLoop, lane);
            }
        }

        #endregion

        /// <summary>
        /// Splits the x axis at -1 and 1, bounds belonging to the center: x -1.5 gives Left, x -1
        /// gives Center, x 1.2 gives Right.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MusicLane CalculateLaneByPosition(Vector3 position)
        {
            MusicLane lane = MusicLane.Center;

            if (position.x < -1)
            {
                lane = MusicLane.Left;
            }
            else if (position.x > 1)
            {
                lane = MusicLane.Right;
            }

            return lane;
        }

        /// <summary>
        /// Plays a group at a position chosen by lane without keeping the result, first loading it
        /// on demand if missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlaySoundByLaneAndForget(string soundGroupName, MusicLane lane = MusicLane.Center, float delay = 0f)
        {
            if (MasterAudio.SoundGroupExists(soundGroupName) == false)
            {
                LoadSoundGroups(FOR_URGENT, new[] { soundGroupName });
            }

            var group = MasterAudio.GrabGroup(soundGroupName, false);

            if (group == null)
            {
                Debug.LogWarning($"Cannot find sound group : {soundGroupName}");
                return;
            }

            // The blend settings are written to the group itself, so they remain for later plays
            // of that group by any caller.
            if (UseSpatialBlend)
            {
                group.spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceToCustom;
                group.spatialBlend = BlendRatio;

                switch (lane)
                {
                    case MusicLane.Center:
                    {
                        // In custom-blend mode lanes sit on the x axis at -0.5, 0 and 0.5.
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, new Vector3(0f, 0f, 0f), 1,
                            delaySoundTime: delay);
                        break;
                    }

                    case MusicLane.Left:
                    {
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, new Vector3(-0.5f, 0f, 0f), 1,
                            delaySoundTime: delay);
                        break;
                    }

                    case MusicLane.Right:
                    {
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, new Vector3(0.5f, 0f, 0f), 1,
                            delaySoundTime: delay);
                        break;
                    }
                }
            }
            else
            {
                // Full 3D mode places lanes on a unit circle: center straight ahead on z, right at
                // SpeakerAngle and left at its mirror across x. Example: angle 30 gives right
                // (0.5, 0, 0.866) and left (-0.5, 0, 0.866).
                group.spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceTo3D;
                group.spatialBlend = 1f;

                var angle = SpeakerAngle;

                var direction = AngleToVector(angle);
                var normalized = direction.normalized;
                var reflected = new Vector3(-normalized.x, 0f, normalized.z);

                switch (lane)
                {
                    case MusicLane.Center:
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, new Vector3(0f, 0f, 1f), 1,
                            delaySoundTime: delay);
                        break;
                    case MusicLane.Left:
                    {
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, reflected, 1, delaySoundTime: delay);
                        break;
                    }

                    case MusicLane.Right:
                    {
                        MasterAudio.PlaySound3DAtVector3AndForget(soundGroupName, normalized, 1, delaySoundTime: delay);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same placement as PlaySoundByLaneAndForget but returns MasterAudio's play result, or
        /// null when the group cannot be found even after an on-demand load.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlaySoundResult PlaySoundByLane(string soundGroupName, MusicLane lane = MusicLane.Center,
            float delay = 0f)
        {
            if (MasterAudio.SoundGroupExists(soundGroupName) == false)
            {
                LoadSoundGroups(FOR_URGENT, new[] { soundGroupName });
            }

            var group = MasterAudio.GrabGroup(soundGroupName);

            if (group == null)
            {
                Debug.LogWarning($"Cannot find sound group : {soundGroupName}");
                return null;
            }

            PlaySoundResult result = null;

            if (UseSpatialBlend)
            {
                group.spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceToCustom;
                group.spatialBlend = BlendRatio;

                switch (lane)
                {
                    case MusicLane.Center:
                    {
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, new Vector3(0f, 0f, 0f),
                            delaySoundTime: delay);
                        break;
                    }

                    case MusicLane.Left:
                    {
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, new Vector3(-0.5f, 0f, 0f),
                            delaySoundTime: delay);
                        break;
                    }

                    case MusicLane.Right:
                    {
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, new Vector3(0.5f, 0f, 0f),
                            delaySoundTime: delay);
                        break;
                    }
                }
            }
            else
            {
                group.spatialBlendType = MasterAudio.ItemSpatialBlendType.ForceTo3D;
                group.spatialBlend = 1f;

                var angle = SpeakerAngle;

                var direction = AngleToVector(angle);
                var normalized = direction.normalized;
                var reflected = new Vector3(-normalized.x, 0f, normalized.z);
                
                switch (lane)
                {
                    case MusicLane.Center:
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, new Vector3(0f, 0f, 1f),
                            delaySoundTime: delay);
                        break;
                    case MusicLane.Left:
                    {
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, reflected, delaySoundTime: delay);
                        break;
                    }

                    case MusicLane.Right:
                    {
                        result = MasterAudio.PlaySound3DAtVector3(soundGroupName, normalized, delaySoundTime: delay);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts degrees to a horizontal unit vector measured from +z toward +x: 0 gives (0, 0,
        /// 1) and 90 gives (1, 0, 0).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Vector3 AngleToVector(float angle)
        {
            var radians = Mathf.Deg2Rad * angle;

            return new Vector3(Mathf.Sin(radians), 0, Mathf.Cos(radians));
        }

        /// <summary>
        /// Switches the ambience loop to the given group with a two-second crossfade, unless the
        /// group is already sounding, is not loaded, or is listed in the repository under a bus
        /// other than Ambient.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ChangeAmbience(string soundGroupName)
        {
            var loadedData = default(SoundGroupData);

            // A group missing from the repository is not rejected; only a known group on another
            // bus is.
            if (SoundGroupRepository.TryGetValue(soundGroupName, out loadedData))
            {
                if (!loadedData.BusName.Equals("Ambient"))
                {
                    Debug.LogWarning("Given SoundGroup is not under Ambient bus");
                    return;
                }
            }

            var next = MasterAudio.GrabGroup(soundGroupName, false);

            if (next == null)
            {
                return;
            }

            var active = next.ActiveVoices;

            // An ambience with active voices is already playing, so requesting it again does not
            // restart it or fade it out.
            if (active > 0)
                return;

            var previousCode = string.Empty;

            var soundModule = GameSystem.FindModule<SoundModule>();

            if (soundModule != null)
            {
                // Without the module there is no previous ambience to fade out.
                previousCode = soundModule.currentAmbience;
                soundModule.currentAmbience = soundGroupName;
            }

            CrossFadeAmbience(previousCode, soundGroupName);
        }

        /// <summary>
        /// Fades the previous group to silence and stops it, then starts the next group at zero
        /// volume and fades it up to its original volume over the same time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CrossFadeAmbience(string previous, string next, float crossFadeTime = 2f)
        {
            if (!previous.IsNullOrEmpty())
            {
                if (MasterAudio.SoundGroupExists(previous))
                {
                    MasterAudio.FadeSoundGroupToVolume(previous, 0f, crossFadeTime, null, true, true);
                }
            }

            if (next.IsNullOrEmpty())
            {
                return;
            }

            PlaySoundGroup(next, 1f);

            var nextObject = MasterAudio.GrabGroup(next, false);

            if (nextObject == null)
            {
                return;
            }

            // Playback starts silent so the fade-in begins from zero rather than jumping to full
            // volume.
            nextObject.groupMasterVolume = 0f;

            MasterAudio.FadeSoundGroupToVolume(next, nextObject.OriginalVolume, crossFadeTime, null, false, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StopAllAmbience()
        {
            // Uses Bus for Ambient
            MasterAudio.StopBus("Ambient");
        }

        /// <summary>
        /// TimelineHandler 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Melvezo.Handler("PlaySoundGroup")]
        private void TimelineHandler(OnGraphStartMessage msg)
        {
            var rawValue = default(string);

            if (msg.Dictionary.TryGetValue<string>("SoundGroup", out rawValue, false))
            {
                SoundModule.PlaySoundGroup(rawValue);
            }
        }

        /// <summary>
        /// Timeline playlist sounds start a playlist directly when it exists, bypassing
        /// PlayInternal, so no position is saved and currentPlaylist is not updated; other types
        /// play a group after the message's delay.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Melvezo.Handler("PlayTimelineSound")]
        private void TimelineSoundHandler(OnSoundPlayableMessage msg)
        {
            if (msg.SType == SoundType.TimelinePlaylist)
            {
                if (MasterAudio.GrabPlaylist(msg.SoundGroupName, false) != null)
                {
                    MasterAudio.StartPlaylist(msg.SoundGroupName);
                }
            }
            else
            {
                PlaySoundGroup(msg.SoundGroupName, delaySoundTime: msg.Delay);
            }
        }

        #region Getters / Setters

        /// <summary>
        /// Each getter treats only a stored 1 as enabled, and a missing key as 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetVoiceEnabled()
        {
            return PlayerPrefs.GetInt("VoiceEnabled", 1) == 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetPlaylistEnabled()
        {
            return PlayerPrefs.GetInt("PlaylistEnabled", 1) == 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetSfxEnabled()
        {
            return PlayerPrefs.GetInt("SfxEnabled", 1) == 1;
        }

        /// <summary>
        /// Toggle Voice
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToggleVoice(bool isOn)
        {
            var voiceBus = MasterAudio.GrabBusByName("Voice");

            if (voiceBus == null)
            {
                Debug.LogError("Could not find Voice bus");
                return;
            }
            
            if (Melvezo.FeatureMatrix.Get("Voice") == Melvezo.FeatureOption.Enable)
            {
                MasterAudio.MuteBus(voiceBus.busName);
                PlayerPrefs.SetInt("VoiceEnabled", 0);
                PlayerPrefs.Save();

                return;
            }

            if (isOn)
            {
                MasterAudio.UnmuteBus(voiceBus.busName);
            }
            else
            {
                MasterAudio.MuteBus(voiceBus.busName);
            }

            // Off is stored as -1 rather than 0, which Init uses to tell a user choice apart from
            // the 0 written above.
            var status = isOn ? 1 : -1;

            PlayerPrefs.SetInt("VoiceEnabled", status);
            PlayerPrefs.Save();

            Debug.Log($"Voice settings saved as {isOn}");
        }

        /// <summary>
        /// Toggle BGM
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TogglePlaylist(bool isOn)
        {
            if (isOn)
            {
                MasterAudio.PlaylistsMuted = false;
            }
            else
            {
                MasterAudio.PlaylistsMuted = true;
            }

            // The stored value is read back from MasterAudio after the change rather than from the
            // argument.
            var status = MasterAudio.PlaylistsMuted ? -1 : 1;

            PlayerPrefs.SetInt("PlaylistEnabled", status);
            PlayerPrefs.Save();

            Debug.Log($"Playlist settings saved as {isOn}");
        }

        /// <summary>
        /// Mutes or unmutes every bus except Voice, so voice stays under its own setting, and saves
        /// 1 or -1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ToggleSfxSounds(bool isOn)
        {
            var allBuses = MasterAudio.GroupBuses;

            if (allBuses == null)
            {
                Debug.LogError("Could not find Sfx buses");
                return;
            }

            foreach (var eachBus in allBuses)
            {
                if (eachBus.busName.Equals("Voice"))
                {
                    continue;
                }

                if (isOn)
                {
                    MasterAudio.UnmuteBus(eachBus.busName);
                }
                else
                {
                    MasterAudio.MuteBus(eachBus.busName);
                }
            }

            var status = isOn ? 1 : -1;

            PlayerPrefs.SetInt("SfxEnabled", status);
            PlayerPrefs.Save();

            Debug.Log($"Sfx settings saved as {isOn}");
        }

        #endregion
    }
}
