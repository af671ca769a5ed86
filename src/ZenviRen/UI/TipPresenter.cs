/*
 * Cycles random tip sentences in a Text. Each time it is enabled, it hides the text, waits
 * StartWaitingDuration, then every TipPresentationInterval fades out, swaps in a sentence from the
 * random picker, and fades back in. Awake resolves the text component and builds the picker.
 * isInitialized stays false if no Text is found, which makes OnEnable and OnDisable do nothing.
 * OnDisable kills both the pending delay and any running fade, so re-enabling starts the cycle
 * fresh.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// 미니 팁 연출을 담당하는 프리젠터입니다.
    /// </summary>
    public partial class TipPresenter : MonoBehaviour
    {
        /// <summary>
        /// This holds the running fade-out, swap and fade-in, kept so a new cycle or OnDisable can
        /// cut it short.
        /// </summary>
        private Sequence crossFadeSequence;
        /// <summary>
        /// This holds the delay before the next cycle, replaced on every reschedule so
        /// StopPresentation can always cancel the pending one.
        /// </summary>
        private Sequence currentPresentationSequence;
        private bool isInitialized;
        [SerializeField] private float StartWaitingDuration;
        private Text TargetTextComponent;
        [SerializeField] private float TipPresentationInterval;
        private TipSentenceKeys tipSentenceKeys;
        private TipSentenceRandomPicker tipSentencePicker;
        [SerializeField] private float FadeDuration;
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
        {
            Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void OnEnable()
        {
            if (isInitialized)
            {
                // Starting at alpha 0 makes the first cycle's fade-out instant, so the first
                // sentence simply fades in.
                TargetTextComponent.color = TargetTextComponent.color.OverrideAlpha(0);
                currentPresentationSequence = DOVirtualEx.DelayedCallFix(StartWaitingDuration, () =>
                {
                    PlayPresentation(TipPresentationInterval);
                });
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDisable()
        {
            if (isInitialized)
            {
                StopPresentation();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void Initialize()
        {
            // If no text is assigned, the first Text among this object and its children is used.
            // If there is none, the object is deactivated and initialization ends unfinished.
            if (TargetTextComponent == null)
            {
                Debug.LogWarning(gameObject.name + " : TargetTextComponent가 설정되지 않았습니다. 자식 오브젝트를 탐색합니다.");
                TargetTextComponent = GetComponentInChildren<Text>();
                if (TargetTextComponent == null)
                {
                    Debug.LogWarning(gameObject.name + " : 적절한 Text 컴포넌트를 찾지 못했습니다. 오브젝트를 숨깁니다.");
                    gameObject.SetActive(false);
                    return;
                }
            }

            tipSentenceKeys = new TipSentenceKeys();
            tipSentencePicker = new TipSentenceRandomPicker(tipSentenceKeys);

            isInitialized = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void SetRandomTipSentence()
        {
            string tipSentence = tipSentencePicker.GetRandomTipSentence();
            TargetTextComponent.text = tipSentence;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void PlayPresentation(float loopInterval)
        {
            CrossFadeAndSetNextTipSentence();

            // The method reschedules itself, forming a loop that lasts until StopPresentation
            // kills the stored delay. For example, with interval 5 and FadeDuration 0.5, a new
            // sentence appears every 5 seconds after a 1-second cross-fade.
            currentPresentationSequence = DOVirtualEx.DelayedCallFix(loopInterval, () =>
            {
                PlayPresentation(loopInterval);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void StopPresentation()
        {
            if (currentPresentationSequence != null)
            {
                currentPresentationSequence.Kill();
            }
            if (crossFadeSequence != null)
            {
                crossFadeSequence.Kill();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void CrossFadeAndSetNextTipSentence()
        {
            // When the interval is shorter than two fade durations, the unfinished fade is cut off
            // and the new one starts from the current alpha.
            if (crossFadeSequence != null)
            {
                crossFadeSequence.Kill();
            }

            crossFadeSequence = DOTween.Sequence();
            crossFadeSequence.Append(TargetTextComponent.DOFade(0f, FadeDuration));
            // The sentence changes only after alpha reaches 0, so the swap itself is never
            // visible.
            crossFadeSequence.AppendCallbackFix(() =>
            {
                SetRandomTipSentence();
            });
            crossFadeSequence.Append(TargetTextComponent.DOFade(1f, FadeDuration));
        }
    }
}
