/*
 * When the object is created, a canvas group waits one second, fades in over one second, holds,
 * then fades out over one second. When the sequence completes it starts the duel through
 * DuelModule. isShowed is always false in Awake, so the fade sequence always plays, and the object
 * destroys itself eight seconds after Awake.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.UI
{
    public partial class DisclaimerSpecialMission : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        private bool isShowed;
        void Awake()
        {
            var seq = DOTween.Sequence();
            canvasGroup.alpha = 0f;
            if (!isShowed)
            {
                seq.Append(canvasGroup.DOFade(1f, 1f));
                seq.AppendIntervalFix(3);
                seq.Append(canvasGroup.DOFade(0f, 1f));
                seq.PrependInterval(1);
                seq.Play();
                isShowed = true;
            }
            seq.OnComplete(() =>
            {
                var manager = GameSystem.FindModule<DuelModule>();
                manager.StartDuel();
            });

            Destroy(gameObject, 8);
        }
    }
}
