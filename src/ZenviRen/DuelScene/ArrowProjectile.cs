/*
 * Flies a projectile from start to end along a straight line lifted by a parabolic arc. A linear
 * 0-to-1 float tween drives a callback that places and orients the object each frame. The object
 * stays hidden until it has moved more than one unit from the start, and only then is it shown and
 * its particle system played once. When the tween completes, the object is despawned through the
 * base class before the arrival callback runs.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class ArrowProjectile : BaseProjectile
    {
        public ArrowProjectile(Data.ProjectileType type) : base(type)
        {

        }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            obj.SetActive(false);
            var preMoveVector = (toPosition - fromPosition).normalized * 1.0f;
            var toVector = toPosition - fromPosition;
            // Arc height scales with the z distance: a flight from z 0 to z 16 gives a peak of 2,
            // reached at t 0.5 where 4(t - t²) equals 1.
            var peak = Mathf.Abs(fromPosition.z - toPosition.z) / 8;
            var first = true;
            Action<float> action = (t) =>
            {
                Vector3 newVec;

                while (true)
                {
                    var moveVec = toVector * t;
                    newVec = fromPosition + moveVec;
                    var heightMagnitude = peak * 4 * (t - (t * t));
                    newVec = newVec.OverrideY(newVec.y + heightMagnitude);

                    if (preMoveVector.magnitude < moveVec.magnitude && first)
                    {
                        obj.SetActive(true);
                        ParticleSystem particle = obj.GetComponent<ParticleSystem>();
                        particle.Play();
                        first = false;
                    }
                    break;
                }

                obj.transform.LookAt(newVec);
                obj.transform.position = newVec;
            };

            var tween = IxmeZa.DOTweenEx.ToFloat(0.0f, 1.0f, duration, action).SetEase(Ease.Linear).OnComplete(() =>
            {
                Despawn();
                onArrive?.Invoke();
            });

            ZenviRen.Presentation.Holder.Add(tween);
        }
    }
}
