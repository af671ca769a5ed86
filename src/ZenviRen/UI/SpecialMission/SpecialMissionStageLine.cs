/*
 * Switches a connector line between its On and Off child objects, and fades the On line in for the
 * unlock animation. Awake starts with Off shown. ReadyToAddStage must be called before AddLine so
 * the On image starts fully transparent over a visible Off line.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;

namespace ZenviRen.UI.SpecialMission
{
    partial class SpecialMissionStageLine : MonoBehaviour
    {
        private Transform lineHorizontal_Off;
        private Transform lineHorizontal_On;
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Awake()
        {
            lineHorizontal_On = transform.FindChildByName("LineHorizontal_On");
            lineHorizontal_Off = transform.FindChildByName("LineHorizontal_Off");

            lineHorizontal_On.SetActive(false);
            lineHorizontal_Off.SetActive(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetToggle(bool value)
        {
            lineHorizontal_On.SetActive(value);
            lineHorizontal_Off.SetActive(!value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadyToAddStage()
        {
            lineHorizontal_Off.SetActive(true);
            // White at alpha 0 hides the On image while leaving it fully white once faded in.
            gameObject.FindChildByName<Image>("LineHorizontal_On").color = new Color(1f, 1f, 1f, 0f);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Tween AddLine()
        {
            var sequence = DOTween.Sequence();
            sequence
                .Join(gameObject.FindChildByName<Image>("LineHorizontal_On").DOFade(1f, 1f).SetEase(Ease.Linear))
                .OnComplete(() =>
                {
                    lineHorizontal_Off.SetActive(false);
                });
            return sequence;
        }
    }
}
