/*
 * Straight, constant-speed flight: the object stays hidden until its tween begins, may land at a
 * randomly jittered point near the target, and despawns after the arrival callback.
 */
using System;
using DG.Tweening;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

namespace ZenviRen.DuelScene
{
    public class KnifeProjectile : BaseProjectile
    {
        /// <summary>
        /// Defaults to true. It is read only when MakePath builds a path, so SetRandomOffset
        /// affects later shots, not one already in flight.
        /// </summary>
        private bool setRandomOffset = true;
        public KnifeProjectile(ProjectileType type) : base(type) { }

        public void SetRandomOffset(bool active)
        {
            setRandomOffset = active;
        }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            obj.SetActive(false);
            if (setRandomOffset)
            {
                // The offset applies to x and y only, each drawn uniformly within plus or minus
                // its configured value; with RandomOffsetX at 0.5, the landing x moves by up to
                // 0.5 either way.
                toPosition += new Vector3(Random.Range(-ProjectileData.FloatData["RandomOffsetX"], ProjectileData.FloatData["RandomOffsetX"]),
                                          Random.Range(-ProjectileData.FloatData["RandomOffsetY"], ProjectileData.FloatData["RandomOffsetY"]), 0);
            }

            obj.transform.position = fromPosition;
            var tweener = obj.transform.DOMove(toPosition, duration);
            tweener.SetEase(Ease.Linear);
            tweener.OnStart(() => {
                obj.SetActive(true);
            });
            tweener.OnPlay(() => {
                // toPosition already includes the offset here, so the blade faces the point where
                // it will actually land.
                obj.transform.LookAt(toPosition);
                obj.SetActive(true);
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
