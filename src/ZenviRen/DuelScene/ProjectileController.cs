/*
 * Controls a pooled projectile effect. CompleteAction hides the OnArriveOff objects at once, then
 * after DespawnDelay seconds turns them back on and returns the effect to EffectPrefabPool. The
 * objects are re-enabled before the despawn so the pooled instance is complete for its next use.
 * SetActiveTrailObjects switches the Trail objects separately.
 */
using System.Runtime.CompilerServices;
using DG.Tweening;
using IxmeZa;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    [DisallowMultipleComponent]
    public partial class ProjectileController : MonoBehaviour
    {
        public float DespawnDelay = 1f;
        public GameObject[] OnArriveOff = new GameObject[0];
        public GameObject[] Trail = new GameObject[0];

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompleteAction()
        {
            // The two callbacks run in order in one sequence. The first fires at once, and the
            // second fires after DespawnDelay.
            Sequence sequence = DOTween.Sequence();
            DOTweenEx.AppendCallbackFix(sequence, new TweenCallback(() =>
            {
                SetActiveOnArriveObjects(false);
            }));
            DOTweenEx.AppendDelayedCallback(sequence, DespawnDelay, new TweenCallback(() =>
            {
                SetActiveOnArriveObjects(true);
                EffectPrefabPool.Despawn(base.gameObject, true);
            }));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetActiveOnArriveObjects(bool active)
        {
            foreach (GameObject item in OnArriveOff)
            {
                item.SetActive(active);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetActiveTrailObjects(bool active)
        {
            foreach (GameObject item in Trail)
            {
                item.SetActive(active);
            }
        }
    }
}
