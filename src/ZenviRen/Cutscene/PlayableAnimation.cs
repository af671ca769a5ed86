/*
 * Plays one AnimationClip on the required Animator through a PlayableGraph instead of an Animator
 * controller. Awake builds the graph and clears the controller. Play switches the graph to manual
 * updates, and Update then evaluates it each frame by deltaTime times timeScale while IsPlaying is
 * true. A LingeredUpdate timer of clip length, advanced by the same scaled time, runs the
 * completion callback. Pause and Resume set the scale to 0 or 1, and Skip moves the graph and the
 * timer to the clip's end.
 */
namespace ZenviRen.Cutscene
{
    using System;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.Playables;
    using UnityEngine.Animations;

    [RequireComponent(typeof(Animator))]
    public partial class PlayableAnimation : MonoBehaviour
    {
        private void Awake()
        {
            playableGraph = PlayableGraph.Create();
            // The graph starts in GameTime mode. Play switches it to Manual, so after that only
            // explicit Evaluate calls move it.
            playableGraph.SetTimeUpdateMode(DirectorUpdateMode.GameTime);

            var animator = base.gameObject.GetComponent<Animator>();

            var playableOutput = AnimationPlayableOutput.Create(playableGraph, "Animation", animator);
            {
                var playableClip = AnimationClipPlayable.Create(playableGraph, clip);

                playableOutput.SetSourcePlayable(playableClip);
            }

            // With no controller assigned, the Animator's pose comes only from this graph's
            // output.
            animator.runtimeAnimatorController = null;
        }

        private void OnDestroy()
        {
            playableGraph.Destroy();
        }

        private void Update()
        {
            if (IsPlaying)
            {
                playableGraph.Evaluate(Time.deltaTime * timeScale);
            }

            if (whenComplete != null)
            {
                whenComplete.Update(Time.deltaTime * timeScale);
            }
        }

        /// <summary>
        /// 실행 중인 애니메이션이 있거나 ReadOnly 상태인 경우에는 호출하지 않도록 합니다.
        /// </summary>
        public void Play(Action onComplete = null)
        {
            // Each call replaces any earlier timer without running its callback. For a looping
            // clip the callback fires after one clip length and IsPlaying stays true.
            whenComplete = new LingeredUpdate(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }

                    whenComplete = null;

                    if (!IsLoop)
                    {
                        IsPlaying = false;
                    }
                },
                clip.length, ClockType.UnityFrameTime);

            playableGraph.SetTimeUpdateMode(DirectorUpdateMode.Manual);
            playableGraph.Play();

            IsPlaying = true;
        }

        ///<summary>
        /// 애니메이션이 실행되고 있었는지 확인합니다.
        /// 파라미터로 받아서 안쪽에서 동작시킨 것이 아닌 이유는 Timeline Track에서 특별한 곳 없이 사용하기 위해 분리했기 때문입니다.
        /// </summary>
        public bool IsPlaying { get; private set; }

        public bool IsLoop
        {
            get
            {
                return clip && clip.isLooping;
            }
        }

        public void Pause()
        {
            timeScale = 0.0f;
        }

        public void Resume()
        {
            timeScale = 1.0f;
        }

        // 애니메이션 건너 뛸 때 작동하도록 합니다.
        public void Skip()
        {
            if (!IsLoop)
            {
                if (whenComplete != null)
                {
                    // For a non-looping clip that has a pending timer, the graph and the timer
                    // both advance by the full clip length, which runs onComplete. A looping clip
                    // only stops.
                    playableGraph.Evaluate(clip.length);

                    whenComplete.Update(clip.length);
                }
            }

            IsPlaying = false;
        }

        /// <summary>
        /// Advances the graph by the given time, whatever IsPlaying or timeScale are, for callers
        /// that drive it from outside.
        /// </summary>
        public void Evaluate(float deltaTime)
        {
            playableGraph.Evaluate(deltaTime);
        }
    }
}
