/*
 * Sends a particle-system effect to the target along a quadratic Bezier curve with a random bend,
 * optionally turning it to face its direction of travel. The effect stays hidden and stopped until
 * its tween starts playing. A 0-to-1 float tween then moves it each frame, and on completion the
 * arrival callback runs and the object despawns.
 */
using System;
using DG.Tweening;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;
using IxmeZa;
using Random = UnityEngine.Random;

namespace ZenviRen.DuelScene
{
    public class MissileProjectile : BaseProjectile
    {
        /// <summary>
        /// Read inside the per-frame callback, so a change through SetLookAtNewPosition also
        /// affects a flight already in progress.
        /// </summary>
        private bool activeLookAt;
        public MissileProjectile(ProjectileType type) : base(type)
        {
            activeLookAt = true;
        }
        public void SetLookAtNewPosition(bool active)
        {
            activeLookAt = active;
        }
        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            var missile = obj.GetComponent<ParticleSystem>();
            missile.transform.position = fromPosition;
            missile.gameObject.SetActive(false);
            missile.Stop();
            Vector3 fromVector = toPosition - fromPosition;

            const float radiusBegin = 0.1f;
            const float radiusEnd = 0.3f;
            const float angleBegin = -45f;
            const float angleEnd = 45f;
            // The control point sits 10 to 30 percent of the travel distance away, for example 1
            // to 3 units on a 10-unit shot. Its direction tilts up to 45 degrees either side of
            // straight up, about the z axis.
            float v0VecLength = fromVector.magnitude * Random.Range(radiusBegin, radiusEnd);
            Vector3 v0VecDirection = Quaternion.Euler(0, 0, Random.Range(angleBegin, angleEnd)) * Vector3.up;

            var v0 = fromPosition;
            var v1 = fromPosition + (v0VecDirection * v0VecLength);
            var v2 = toPosition;

            Action<float> action = (t) => {
                var result = (1-t) * (1-t) * v0 + 2 * (1-t) * t * v1 + t * t * v2;
                if (activeLookAt)
                {
                    // Looking at the new point before moving there points the effect along its
                    // current heading.
                    missile.transform.LookAt(result);
                }
                missile.transform.position = result;
            };

            var tweener = IxmeZa.DOTweenEx.ToFloat(0, 1, duration, action);

            tweener.SetEase(Ease.Linear);

            tweener.OnPlay(() => {
                    missile.gameObject.SetActive(true);
                    missile.Play();
            });

            tweener.OnComplete(() => {
                if (onArrive != null)
                {
                    onArrive();
                }
                Despawn();
            });

            Holder.Add(tweener);
        }

    }
}
