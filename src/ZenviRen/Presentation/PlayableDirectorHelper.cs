/*
 * Wraps the sibling PlayableDirector, keeping its own play/pause state and elapsed real time, and
 * signals completion from Update rather than from the director. Initialize runs from Awake or the
 * first Duration read. It reads the asset's outputs into named section ranges (from SectionTrack
 * clips) and a list of the other bindings, caches bound GameObjects and their ParticleSystems,
 * clears child Animator controllers, plays and pauses the director once, and computes duration.
 * Update counts down a DelayedPlay delay and adds to passedTime while playing. When passedTime
 * reaches duration it runs the ActionPool actions and onComplete once. JumpTime, section tweens
 * and Skip move the position directly, and binding changes mark the object cache for a rebuild on
 * the next GetObjects call.
 */
using DG.Tweening;
using Melvezo;
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Timeline;
using UnityEngine;
using UnityEngine.Playables;

// UNT0008 Null propagation 오퍼레이터를 쓸 경우 파괴된 오브젝트가 null을 반환하지 않는 것을 해결해줌
#pragma warning disable UNT0008 

namespace ZenviRen.Presentation
{
    /// <summary>
    /// 주어진 PlayableDirector를 좀 더 쉽게 다루기 위한 부가적인 클래스
    /// </summary>
    [RequireComponent(typeof(PlayableDirector))]
    [DisallowMultipleComponent]
    public partial class PlayableDirectorHelper : MonoBehaviour, IHolderable
    {
        /// <summary>
        /// There is no stopped or finished state: a stopped or finished timeline still reads as
        /// Paused, and completion is tracked separately in isComplete.
        /// </summary>
        private enum DirectorHelperState { Paused, Playing }

        /// <summary>
        /// Actions that ActionBehaviour clips call by name while the timeline plays.
        /// </summary>
        public readonly ActionTrackDictionary ActionPool = new ActionTrackDictionary();

        private PlayableDirector director_;
        private DirectorHelperState helperState;
        private bool isInitialized;
        /// <summary>
        /// Set by Update when passedTime reaches duration, or by Skip; while true, Update does
        /// nothing until Reset clears it.
        /// </summary>
        private bool isComplete;
        /// <summary>
        /// True from DelayedPlay until Update has counted delay down to zero and started playback.
        /// </summary>
        private bool isWaiting;
        private bool updateRefProcess;
        /// <summary>
        /// Ratio of timeline speed to real time; duration and passedTime are kept in real seconds,
        /// so a 10 s asset at scale 2 gives duration 5.
        /// </summary>
        private float timeScale = 1f;
        private float duration;
        /// <summary>
        /// Real seconds spent playing, compared against duration in Update.
        /// </summary>
        private float passedTime;
        /// <summary>
        /// Timeline seconds; reads go through Delay, which clamps negatives to 0 and writes the
        /// clamp back.
        /// </summary>
        private float delay;
        private Action onComplete;
        private Tween tween;
        /// <summary>
        /// Null until the first GetTracks call; holds every output except section tracks, and its
        /// order defines the indices used by SetGenericBinding(int, ...).
        /// </summary>
        private List<PlayableBinding> cachedOutputs;
        private readonly List<GameObject> cachedGameObjects = new List<GameObject>();
        private readonly List<ParticleSystem> cachedParticles = new List<ParticleSystem>();
        private readonly List<TimelineScriptObject> timelineScriptObjects = new List<TimelineScriptObject>();
        /// <summary>
        /// Section name mapped to (start, end) in timeline seconds.
        /// </summary>
        private readonly Dictionary<string, KeyValuePair<float, float>> sections = new Dictionary<string, KeyValuePair<float, float>>();

        public float Duration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reading Duration before Awake initializes on demand; if Initialize returns
                // early, the field keeps its previous value, 0 on a fresh component.
                if (!isInitialized)
                {
                    Initialize();
                }
                
                return duration;
            }
        }
        
        public bool IsPlaying
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => helperState == DirectorHelperState.Playing;
        }

        public bool IsPaused
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => helperState == DirectorHelperState.Paused;
        }
        
        private PlayableDirector director
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (director_ == null)
                {
                    director_ = GetComponent<PlayableDirector>();
                }

                return director_;
            }
        }
        
        private float Delay
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // ClampMin
                if (delay < 0)
                {
                    delay = 0;
                }

                return delay;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => delay = value;
        }

        public bool RefreshCachedObjectsLater
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get => updateRefProcess;
            [MethodImpl(MethodImplOptions.NoInlining)]
            set => updateRefProcess = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            if (director == null) return;

            // Makes repeat calls no-ops, so Awake and the Duration getter together initialize
            // once; a failed asset check leaves isInitialized false, so a later call retries.
            if (isInitialized) return;

            isComplete = false;
            timeScale = 1f;

            // 테스트할 준비가 되어있지 않으면 종료
            if (!AssetNotNullTest()) return;
            
            // Order matters: GetTracks fills cachedOutputs and sections before GetObjects reads
            // their bindings, and GetObjects fills cachedParticles before AddParticlesToHolder
            // registers them.
            GetTracks();
            GetObjects();
            SetAnimatorsNull();
            AddParticlesToHolder();

            // Leaves the director paused at its current time with helperState Paused, so nothing
            // advances until Play or DelayedPlay.
            Play();
            Pause();
            
            // timeScale was reset to 1 above, so this is the asset duration; SetTimeScale
            // recomputes it later.
            duration = (float)director.duration / timeScale;
            RefreshCachedObjectsLater = false;
            director.timeUpdateMode = DirectorUpdateMode.GameTime;
            
            isInitialized = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool AssetNotNullTest()
        {
            if (director == null)
            {
                Debug.LogException(new DirectorAssetsNullException(
                    $"{gameObject.name}은 Playable Director를 가지지 않습니다."));
                return false;
            }
            if (director.playableAsset == null)
            {
                Debug.LogException(new DirectorAssetsNullException($"{gameObject.name}의 Playable Asset가 null입니다. 에셋 링크가 끊긴 것 같습니다."));
                return false;
            }
            
            return true;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetAnimatorsNull()
        {
            // Animator null 설정 때문에 초기화 시간이 길어질 수 있음
            foreach (Transform child in transform)
            {
                // Searches each direct child and its descendants, inactive ones included; an
                // Animator on this GameObject itself is not touched.
                var childAnimators = child.GetComponentsInChildren<Animator>(true);
                foreach (var animator in childAnimators)
                {
                    animator.SetActive(false);
                    animator.runtimeAnimatorController = null;
                    animator.SetActive(true);
                }
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<PlayableBinding> GetTracks()
        {
            if (cachedOutputs == null)
            {
                cachedOutputs = new List<PlayableBinding>();

                foreach (var track in director.playableAsset.outputs)
                {
                    // 트랙이 구간 트랙일 경우에만...
                    if (track.sourceObject is SectionTrack sTrack)
                    {
                        foreach (var clip in sTrack.GetClips())
                        {
                            // A later section clip with the same displayName replaces the earlier one.
                            sections[clip.displayName] =
                                new KeyValuePair<float, float>((float)clip.start, (float)clip.end);
                        }
                    }
                    else
                    {
                        cachedOutputs.Add(track);
                    }
                }
            }

            return cachedOutputs;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<GameObject> GetObjects()
        {
            // Only bindings that are GameObjects are cached; component bindings fail the as cast
            // and are skipped.
            Action<PlayableBinding> cacheTrackObject = (PlayableBinding track) =>
            {
                var plrObject = director.GetGenericBinding(track.sourceObject) as GameObject;
                if (plrObject != null)
                {
                    cachedGameObjects.Add(plrObject);
                    var particle = plrObject.GetComponent<ParticleSystem>();
                    if (particle != null)
                    {
                        cachedParticles.Add(particle);
                    }
                }
            };
                
            // If no track binds a GameObject the list stays empty, so every call rescans the
            // tracks.
            if (RefreshCachedObjectsLater || cachedGameObjects.Count == 0)
            {
                cachedGameObjects.Clear();
                
                var tracks = GetTracks();
                foreach (var track in tracks)
                {
                    cacheTrackObject.Invoke(track);
                }

                RefreshCachedObjectsLater = false;
            }

            return cachedGameObjects;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddParticlesToHolder()
        {
            // Paired with RemoveParticlesFromHolder in OnDestroy, which walks the same list.
            foreach (var it in cachedParticles)
            {
                Holder.Add(it);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RemoveParticlesFromHolder()
        {
            foreach (var it in cachedParticles)
            {
                Holder.Remove(it);
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDestroy()
        {
            timelineScriptObjects.Clear();
            RemoveParticlesFromHolder();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetOnComplete(Action onTimelineComplete)
        {
            // Replaces the whole callback chain built by AddOnComplete.
            onComplete = onTimelineComplete;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddOnComplete(Action onTimelineCOmplete)
        {
            if (onComplete == null)
            {
                SetOnComplete(onTimelineCOmplete);
            }
            else
            {
                var formerOnComplete = onComplete;
                // Chains in call order: AddOnComplete(A) then AddOnComplete(B) runs A, then B.
                onComplete = () =>
                {
                    formerOnComplete();
                    onTimelineCOmplete();
                };
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Pause()
        {
            if (director == null) return;
            
            director.Pause();
            helperState = DirectorHelperState.Paused;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Resume()
        {
            // Does not clear isComplete, so after completion Update stays idle until Reset.
            Play();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DelayedPlay(float time)
        {
            // Playback starts from Update once delay falls to 0; it counts down by deltaTime *
            // timeScale, so a delay of 1 at scale 2 takes about 0.5 s of frame time.
            isWaiting = true;
            Delay = time;
            Pause();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Play()
        {
            if (director == null) return;
            
            director.Play();
            helperState = DirectorHelperState.Playing;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Reset()
        {
            if (director == null) return;

            // isWaiting is left as is, so a pending DelayedPlay, now with Delay 0, starts playback
            // on the next Update; Stop clears isWaiting first to prevent that.
            Pause();
            isComplete = false;
            passedTime = 0;
            // Every registered TimelineScriptObject is switched back to active.
            SetActiveTimelineObject(true);
            
            Delay = 0;
            director.time = 0;
        }
        
        /// <summary>
        /// Stops the timeline: a pending delayed play is dropped and the time goes back to 0,
        /// paused.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Stop()
        {
            isWaiting = false;
            Reset();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Evaluate()
        {
            if (director == null) return;
            
            director.Evaluate();
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Skip(bool doOnCompleteAction = true)
        {
            if (director == null) return;
            
            // Marks completion and fires the callback at once; unlike the completion path in
            // Update, the ActionPool actions are not run and helperState is not changed.
            director.time = director.duration;
            Delay = 0;
            isComplete = true;
            if (onComplete != null && doOnCompleteAction)
            {
                onComplete();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlaySection(string sectionName, TweenCallback onComplete_ = null)
        {
            // The dictionary indexer throws KeyNotFoundException for an unknown section name.
            var kvp = sections[sectionName];

            if (tween != null)
            {
                // Only one section tween drives the time at a time; a new PlaySection cancels the
                // previous one.
                tween.Kill();
            }

            float t = kvp.Key;
            // Moves t from start to end over end - start seconds, calling JumpTime on each step; a
            // section from 2 to 5 becomes a 3 s tween that jumps from 2 to 5.
            tween = DOTween.To(
                () => t, (t_) =>
                {
                    t = t_;
                    JumpTime(t_);
                }, kvp.Value, kvp.Value - kvp.Key);
            tween.SetEase(Ease.Linear);
            if (onComplete_ != null)
            {
                tween.OnComplete(onComplete_);
            }

            Holder.Add(tween);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void JumpSectionTime(string sectionName, float t)
        {
            var kvp = sections[sectionName];

            // t is a 0–1 fraction of the section: a section from 2 to 6 with t = 0.25 jumps to 3.
            JumpTime(Mathf.Lerp(kvp.Key, kvp.Value, Mathf.Clamp(t, 0f, 1f)));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetTimeScale(float scale)
        {
            // duration is rebuilt from the asset and passedTime is converted from the previous
            // scale, so repeated calls do not compound. Delay stays in timeline time. A scale of 0
            // gives infinities.
            duration = (float)director.duration / scale;
            passedTime = passedTime * timeScale / scale;

            // Time.timeScale = scale를 설정하면 타임라인이 느려지는 문제
            timeScale = scale;

            // Before the graph exists only the stored values change; the new scale reaches the
            // graph on a later call.
            if (!director.playableGraph.IsValid()) return;
            
            var graph = director.playableGraph;
            // Speed is set on the graph's first root playable.
            var rootPlayable = graph.GetRootPlayable(0);
            if (rootPlayable.IsValid())
            {
                rootPlayable.SetSpeed(scale);
            }
        }   

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void JumpTime(float seconds)
        {
            // scale을 고려한 1 * s초 위치에 타임라인을 놓음
            float timeSeconds = seconds - Delay;
            
            // 바로 끝나게
            if (timeSeconds >= director.duration)
            {
                // Skip marks completion and fires onComplete, but the lines below still run and
                // place the director at timeSeconds.
                Skip();
            }
            
            // Converted to real seconds to match duration: timeline time 4 at scale 2 gives
            // passedTime 2.
            passedTime = timeSeconds / timeScale;
            director.time = timeSeconds;
            director.Evaluate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsComplete() => isComplete;

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Update()
        {
            // 타임라인이 다 끝났을 경우 return
            if (isComplete)
            {
                return;
            }

            if (isWaiting)
            {
                // 딜레이 있는 경우 기다려줌
                Delay -= Time.deltaTime * timeScale;
                // The setter has already stored the decremented value; the field is read directly,
                // so a negative result also ends the wait.
                if (delay <= 0)
                {
                    isWaiting = false;
                    Play();
                }

                // Returning here means passedTime starts growing on the next frame, after Play has
                // run.
                return;
            }

            if (IsPlaying)
            {
                // Time.deltaTime
                passedTime += Time.deltaTime;
            }
            else
            {
                return;
            }
            
            // 타임라인이 다 끝났는지 체크
            if (passedTime >= duration)
            {
                isComplete = true;

                foreach (var it in ActionPool.GetNotCalledActions())
                {
                    // Each action returned by GetNotCalledActions is invoked with this frame's
                    // deltaTime, and then ClearCalledActionList runs.
                    it(Time.deltaTime);
                }
                
                ActionPool.ClearCalledActionList();

                // Fires once per run, since isComplete stops later Updates until Reset.
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        /// <summary>
        /// 이 스크립트에서 트랙의 인덱스를 보려면 캐시된 아웃풋 순으로 결정됨
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGenericBinding(int trackNumber, GameObject targetObject)
        {
            // The index counts only non-section outputs: asset outputs [Section, Anim, Audio] make
            // index 0 the Anim track.
            var tracks = GetTracks();
            
            if (trackNumber < 0 || tracks.Count <= trackNumber)
            {
                Debug.LogError("트랙 인덱스가 유효하지 않습니다");
                return;
            }

            if (targetObject != null)
            {
                targetObject.GetOrAddComponent<Animator>();
            }

            director.SetGenericBinding(tracks[trackNumber].sourceObject, targetObject);
            // The cache is not rebuilt here; the next GetObjects call rescans the tracks.
            RefreshCachedObjectsLater = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetGenericBinding(string trackName, GameObject targetObject)
        {
            foreach (var it in GetTracks())
            {
                // Only the first track with a matching stream name is rebound.
                if (it.streamName == trackName)
                {
                    if (targetObject != null)
                    {
                        targetObject.GetOrAddComponent<Animator>();
                    }
                    director.SetGenericBinding(it.sourceObject, targetObject);
                    RefreshCachedObjectsLater = true;
            
                    return;
                }
            }
            
            Debug.LogError("트랙 이름이 유효하지 않습니다");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReplaceGenericBinding(string oldName, string newName)
        {
            Transform child = director.transform.FindChildByName(newName);
            
            if (child == null)
            {
                Debug.LogWarning($"{newName}가 Timeline의 오브젝트 밑에 없습니다. 기존 상태를 유지합니다.");
                return;
            }

            var newTarget = child.gameObject;
            // The replacement is activated before it is bound, even if it was inactive under the
            // hierarchy.
            newTarget.SetActive(true);
            newTarget.GetOrAddComponent<Animator>();
            var tracks = GetTracks();
            var objects = GetObjects();
            int length = tracks.Count;
            for (int i = 0; i < length; ++i)
            {
                // The binding is read from each track itself, so tracks without a GameObject
                // binding are skipped.
                var bound = director.GetGenericBinding(tracks[i].sourceObject) as GameObject;
                if (bound != null && bound.name == oldName)
                {
                    director.SetGenericBinding(tracks[i].sourceObject, newTarget);
                    // Every track bound to an object with the old name is moved to newTarget, and
                    // that object is destroyed.
                    Destroy(bound);
                }
            }
            RefreshCachedObjectsLater = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddTimelineObject(TimelineScriptObject obj)
        {
            // No duplicate check; an object added twice is toggled twice by
            // SetActiveTimelineObject.
            timelineScriptObjects.Add(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetActiveTimelineObject(bool active)
        {
            foreach (var obj in timelineScriptObjects)
            {
                obj.Active = active;
            }
        }
    }
}
