using ZenviRen;
using ZenviRen.Presentation;
using static ZenviRen.Presentation.Transition;
using static ZenviRen.Data.DB;
using DG.Tweening;
using System;
using Melvezo;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityEngine.Video;
using DG.Tweening.Core;
using CientMV.Cutscene;

namespace ZenviRen.Cutscene
{
    public partial class ComicsPage : MonoBehaviour
    {
        public bool IsPlaying { get; private set; }
        public bool UseTouchToNext => useTouchToNext;
        public bool UseTouchTracking => useTouchTracking;
        public bool IsStopSkip => isStopSkip;
        public bool IsShowUI => isShowUI;

        /// <summary>
        /// A page's own transition type wins when forceUsePageTransition is set; otherwise the
        /// global setting, if enabled, overrides it.
        /// </summary>
        public Presentation.Transition.EffectType TransitionType => forceUsePageTransition ? transitionType :
            GlobalComicsPageProperties.UseGlobalTransitionType ? GlobalComicsPageProperties.GlobalTransitionType :
                                                                transitionType;

        /// <summary>
        /// Zoom mode needs at least one cut, since ZoomCut indexes cuts directly.
        /// </summary>
        public bool IsZoomable => cuts.Count > 0;

        public void Initialize()
        {
            // Legacy pages rewind every child animation to time zero so the first frame shows
            // before Play; completedAnimCount is reset so playback restarts from the first
            // animation.
            if (isLegacy)
            {
                completedAnimCount = 0;
                var animationElements = transform.GetComponentsInChildren<PlayableAnimation>();
                foreach (var i in animationElements)
                {
                    i.Evaluate(0f);
                    animations.Add(i);
                }
            }
            else
            {
                var playableDirector = gameObject.GetComponent<PlayableDirector>();
                if (playableDirector != null)
                {
                    helper = gameObject.GetOrAddComponent<PlayableDirectorHelper>();
                    helper.Evaluate();
                }
            }

            // Cuts are appended without clearing, so calling Initialize twice would list each cut
            // twice.
            foreach (var i in gameObject.GetComponentsInChildren<ComicsCut>())
            {
                cuts.Add(i);
            }
        }

        public void PreparePlay(bool zoomMode)
        {
            IsPlaying = false;
            // The stored mode is false for pages without cuts, but the branch below tests the raw
            // argument, so all cuts still fade out in that case.
            this.zoomMode = IsZoomable && zoomMode;
            if (zoomMode)
            {
                currentCutIndex = 0;
                foreach (var cut in cuts)
                {
                    cut.FadeOut();
                }
            }
            else
            {
                foreach (var cut in cuts)
                {
                    cut.FadeIn();
                }
            }
        }

        public void SetTransitionType(Presentation.Transition.EffectType transitionType)
        {
            this.transitionType = transitionType;
        }

        public void Play(Action onComplete_ = null, Action onCutShowedInZoomMode = null)
        {
            // A second Play while one is running is ignored, so the first completion callback is
            // kept.
            if (IsPlaying)
                return;

            IsPlaying = true;
            onComplete = onComplete_;
            onCutShowed = onCutShowedInZoomMode;

            if (zoomMode)
            {
                if (isLegacy)
                {
                    foreach (var i in animations)
                    {
                        i.Play(null);
                    }
                    ZoomCut();
                }
                else if (helper != null)
                {
                    // After the timeline ends, a 0.1 second empty sequence delays the first zoom
                    // by one short beat.
                    helper.SetOnComplete(() =>
                    {
                        var sequence = DOTween.Sequence();
                        sequence.SetDelay(0.1f);
                        sequence.OnComplete(ZoomCut);
                    });
                    helper.Play();
                }

                // Skip runs right after starting playback, so animations jump to their end state
                // and the panels are then revealed one cut at a time by zooming.
                Skip();
                return;
            }

            if (isLegacy)
            {
                // If every legacy animation already finished, for example on a replay, the page
                // completes at once instead of indexing past the list.
                if (animations.Count == 0 || completedAnimCount == animations.Count)
                {
                    OnPagePlayComplete();
                }
                else
                {
                    // Legacy animations run one after another; each completion starts the next
                    // through OnPerAnimComplete.
                    animations[completedAnimCount].Play(OnPerAnimComplete);
                }
            }
            else if (helper != null)
            {
                if (helper.IsComplete())
                {
                    OnPagePlayComplete();
                }
                else
                {
                    helper.SetOnComplete(OnPagePlayComplete);
                    helper.Play();
                }
            }
            else
            {
                OnPagePlayComplete();
            }
        }

        public void Pause()
        {
            if (isLegacy)
            {
                foreach (var i in animations)
                {
                    if (i.IsPlaying)
                    {
                        i.Pause();
                    }
                }
            }
            else if (helper != null)
            {
                helper.Pause();
            }
        }

        public void Resume()
        {
            if (isLegacy)
            {
                foreach (var i in animations)
                {
                    //애니메이션을 Resume하면, 애니메이션이 이미 끝난 경우 1프레임 렌더링이 발생함.
                    //Play하진 않았더라도, 결과화면등에서 바로 일시정지하는 경우 애니메이션이 재생된후 일시정지될 수 있음.
                    //따라서, 동작중인 애니메이션에 대해서만 일시정지 후 재생함. 
                    if (i.IsPlaying)
                    {
                        i.Resume();
                    }
                }
            }
            else if (helper != null)
            {
                helper.Resume();
            }
        }

        public void OnNext()
        {
            if (!zoomMode)
            {
                Skip();
            }
            else
            {
                // The index is not bounded here; calling OnNext after the last cut throws when
                // ZoomCut indexes cuts.
                currentCutIndex++;
                ZoomCut();
            }
        }

        private void ZoomCut()
        {
            foreach (var cut in cuts)
            {
                cut.FadeOut();
            }
            cuts[currentCutIndex].FadeIn();
            var targetCut = cuts[currentCutIndex];

            var mainCamera = GameObjectEx.Find<Camera>("Root/ComicsCamera");
            var comicsPresentationData = PresentationDataRepository.Data.ComicsPresentationData;
            var sequence = DOTween.Sequence();

            // Picks the larger half-extent so the whole cut fits. With aspect 2, width 10 and
            // height 4, width gives 2.5 and height 2, so the size is 2.5.
            var orthographicSize = Mathf.Max(targetCut.Width / mainCamera.aspect / 2, targetCut.Height / 2);
            sequence.Append(mainCamera.DOOrthoSize(orthographicSize, comicsPresentationData.ZoomDuration).SetEase(comicsPresentationData.ScaleZoomEase));
            sequence.Join(mainCamera.transform.DOMove(targetCut.Position, comicsPresentationData.ZoomDuration).SetEase(comicsPresentationData.MoveEase));
            sequence.OnComplete(() =>
            {
                // Every cut but the last reports through onCutShowed and waits for OnNext; the
                // last one finishes the page.
                if (currentCutIndex != cuts.Count - 1)
                {
                    if (onCutShowed != null)
                    {
                        onCutShowed();
                    }
                }
                else
                {
                    OnPagePlayComplete();
                }
            });
        }

        /// <summary>
        /// 중단 or Skip 버튼을 눌렀을 때
        /// </summary>
        public void Skip()
        {
            if (isLegacy)
            {
                foreach (var i in animations)
                {
                    i.Skip();
                }
            }
            else if (helper != null)
            {
                helper.Skip(true);
            }
        }

        /// <summary>
        /// 하나의 애니메이션 재생이 끝났을 때
        /// </summary>
        private void OnPerAnimComplete()
        {
            completedAnimCount++;
            if (completedAnimCount == animations.Count)
            {
                OnPagePlayComplete();
            }
            else
            {
                animations[completedAnimCount].Play(OnPerAnimComplete);
            }
        }

        /// <summary>
        /// 한 페이지의 재생이 끝나면
        /// </summary>
        private void OnPagePlayComplete()
        {
            // The callback is cleared before IsPlaying drops, so it runs at most once per Play; a
            // callback that calls Play again is refused while IsPlaying is still true.
            if (onComplete != null)
            {
                onComplete();
                onComplete = null;
            }
            IsPlaying = false;
        }
    }
}
