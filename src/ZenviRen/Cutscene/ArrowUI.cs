/*
 * Builds a child canvas that fills its parent and holds one instantiated arrow prefab, then shows
 * and hides that arrow with DOTween animations. Showing stretches the arrow from zero width to the
 * distance between two points while it fades in, then starts an endless flash that is stored in
 * ActiveTweenPool under the arrow's hash. Hiding kills that flash, fades the arrow out and
 * deactivates it. A shared arrowCount pairs show and hide calls. Each accepted call raises the
 * cutscene controller's playing shot count, and its own tween lowers it again on completion.
 */
using UnityEngine;
using Melvezo;
using IxmeZa;
using ZenviRen.Sound;
using DG.Tweening;
using static ZenviRen.Data.DB;
using ZenviRen.Cutscene;

namespace ZenviRen.Cutscene
{
    public partial class ArrowUI : MonoBehaviour
    {
        // 화살표의 원래 길이
        public float originalArrowLength { get; private set; }

        /// <summary>
        /// Runs Initialize here so the canvas and arrow exist before any show or hide call.
        /// </summary>
        void Awake()
        {
            Initialize();
        }

        protected void Initialize()
        {
            // 화살표 UI를 포함하고 있을 Canvas 셋팅
            GameObject canvasObj = new GameObject("ArrowCanvas");
            arrowCanvas = canvasObj.GetOrAddComponent<Canvas>();
            arrowCanvas.transform.SetParent(transform);

            RectTransform rectTransform = arrowCanvas.GetOrAddComponent<RectTransform>();
            rectTransform.localPosition = Vector3.zero;             // 좌표 초기화
            rectTransform.localRotation = Quaternion.identity;      // 회전 초기화
            rectTransform.localScale = Vector3.one;                 // 크기 초기화
            // Anchors from 0 to 1 with zero offsets make the canvas cover its parent's whole rect.
            rectTransform.anchorMin = Vector2.zero;
            rectTransform.anchorMax = Vector2.one;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            
            arrowCanvas.overrideSorting = true;

            arrowCanvas.GetOrAddComponent<CanvasRenderer>();    // 캔버스에 UI를 표시해줄 렌더러

            // Show adds one and hide subtracts one, so the count tracks unmatched calls.
            arrowCount = 0;

            // 타격 화살표
            RectTransform prefab = BundleResources.Load<RectTransform>("Prefabs/UI/Arrow_Tutorial");
            // Instantiated under this object, kept inactive, then moved under the new canvas.
            targetingArrow = Instantiate(prefab, transform);
            targetingArrow.SetActive(false);
            targetingArrow.SetParent(arrowCanvas.transform);
            Vector2 size = targetingArrow.sizeDelta;
            // Reads the prefab width before any show call, because show resets the width to zero.
            originalArrowLength = size.x;
        }

        /// <summary>
        /// 화살표가 목표 위치를 가리키도록 표시합니다
        /// </summary>
        /// <param name="fromPosition">화살표 출발 좌표</param>
        /// <param name="toPosition">화살표 목표 좌표</param>
        /// <param name="overrideSorting">켄버스에 정렬 순서 개체별 설정을 무시할지 설정</param>
        public void ShowTargetingArrow(Vector3 fromPosition, Vector3 toPosition, bool overrideSorting)
        {
            // The count is raised before the check, so an earlier unpaired hide uses up this call:
            // hide at 0 gives -1 and returns, the next show gives 0 and returns, and the following
            // show gives 1 and runs.
            arrowCount++;
            if (arrowCount <= 0)
            {
                UnityEngine.Debug.Log("ShowTargetingArrow is Unpaired : " + arrowCount);
                return;
            }

            float fadeInDuration = CutsceneDataRepository.PresentationData.TargetingArrowFadeInDuration;
            float arrowStretchDuration = CutsceneDataRepository.PresentationData.TargetingArrowStretchDuration;
            Ease arrowStretchEase = CutsceneDataRepository.PresentationData.TargetingArrowStrechEase;

            float FLASH_DURATION = CutsceneDataRepository.PresentationData.TargetingArrowFlashDuration;
            Ease FLASH_EASE = CutsceneDataRepository.PresentationData.TargetingArrowFlashEase;

            // Lowered only when the stretch sequence below completes.
            CutsceneController.IncreasePlayingShotCount();

            // ====== 화살표 생성 및 설정 시작 ======
            // 화살표 길이 0에서 이끝 시작
            targetingArrow.sizeDelta = new Vector3(0, targetingArrow.sizeDelta.y);
            targetingArrow.localPosition = fromPosition;
            // 화살표를 toPosition쪽 방향으로 회전
            Vector3 deltaPosition = toPosition - fromPosition;
            // Rotates the arrow's width axis, local +x, onto the direction toward the target.
            targetingArrow.localRotation = Quaternion.FromToRotation(Vector3.right, deltaPosition.normalized);
            // 화살표 UI 크기 초기화
            targetingArrow.localScale = Vector3.one;

            // Draws the arrow above the other children of the canvas.
            targetingArrow.SetAsLastSibling();

            // 화살표를 활성화
            targetingArrow.SetActive(true);

            CanvasGroup canvasGroup = targetingArrow.GetOrAddComponent<CanvasGroup>();
            canvasGroup.alpha = 0.0f;       // 화살표 투명도 0으로 설정

            // 화살표 생성 tween 삽입
            float width = deltaPosition.magnitude;
            Sequence arrowTweener = DOTween.Sequence();
            arrowTweener.Append(targetingArrow.DOSizeDelta(new Vector2(width, targetingArrow.sizeDelta.y), arrowStretchDuration, false).SetEase(arrowStretchEase));
            arrowTweener.OnComplete(() =>
            {
                CutsceneController.DecreasePlayingShotCount();

                // Yoyos alpha between its current value and 0.5 forever, so hide must kill it
                // through the pool key.
                Tweener flashTweener = canvasGroup.DOFade(0.5f, FLASH_DURATION).SetEase(FLASH_EASE).SetLoops(-1, LoopType.Yoyo);
                ActiveTweenPool.Instance.Add(targetingArrow.GetHashCode(), flashTweener);
            });

            // 화살표 사운드 체크!
            global::ZenviRen.Sound.SoundModule.PlaySoundGroup("UI_Tutorial_Guide");
            

            // This fade runs separately from the sequence, so its duration does not affect when
            // the shot count drops.
            canvasGroup.DOFade(1.0f, fadeInDuration);

            // ====== 화살표 생성 및 설정 끝 ======

            arrowCanvas.overrideSorting = overrideSorting;
        }

        public void HideTargetingArrow()
        {
            arrowCount--;
            if (arrowCount < 0)
            {
                UnityEngine.Debug.Log("HideTargetingArrow is Unpaired : " + arrowCount);
                return;
            }

            float fadeOutDuration = CutsceneDataRepository.PresentationData.TargetingArrowFadeOutDuration;

            CutsceneController.IncreasePlayingShotCount();

            // Stops the looping flash so it no longer changes alpha while the fade-out runs.
            ActiveTweenPool.Instance.Kill(targetingArrow.GetHashCode(), false);

            // 화살표 제거 시작 tween 생성
            Tweener fadeOutTweener = targetingArrow.GetOrAddComponent<CanvasGroup>().DOFade(0.0f, fadeOutDuration);
            fadeOutTweener.OnComplete(() =>
            {
                // 화살표 제거 도착시 UI 비활성화
                targetingArrow.SetActive(false);

                // Balances the increase made earlier in this call.
                CutsceneController.DecreasePlayingShotCount();
            });
        }
    }
}
