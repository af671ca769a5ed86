/*
 * Wraps DOTween for a delayed call on its own sequence and for local move, rotate and scale tweens
 * on a Transform.
 */
using UnityEngine;
using DG.Tweening;

namespace IxmeZa
{
    public static class DOVirtualEx
    {
        public static Sequence DelayedCallFix(float delay, TweenCallback action, bool ignoreTimeScale = false)
        {
            Sequence s = DOTween.Sequence();

            s.AppendDelayedCallback(delay,action);
            // With ignoreTimeScale set, the delay runs on unscaled time, so it still elapses when
            // Time.timeScale is 0.
            s.SetUpdate(UpdateType.Normal, ignoreTimeScale);
            return s;
        }

        public static Tweener TweenLocalPosition(Transform target, Vector3 endValue, float duration)
        {
            return target.DOLocalMove(endValue, duration);
        }

        public static Tweener TweenLocalRotation(Transform target, Vector3 endValue, float duration)
        {
            return target.DOLocalRotate(endValue, duration);
        }

        public static Tweener TweenLocalScale(Transform target, Vector3 endValue, float duration)
        {
            return target.DOScale(endValue, duration);
        }
    }
}
