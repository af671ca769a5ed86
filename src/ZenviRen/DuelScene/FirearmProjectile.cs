/*
 * Flies the object in a straight line at constant speed from start to target while it faces the
 * target, then runs the arrival callback and despawns it; the tween is registered with Holder.
 */
using System;
using ZenviRen.Data;
using ZenviRen.Presentation;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.Rendering;

namespace ZenviRen.DuelScene
{
    public class FirearmProjectile : BaseProjectile
    {
        public FirearmProjectile(ProjectileType type) : base(type) { }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            obj.GetOrAddComponent<SortingGroup>().sortingOrder = 4;
            obj.transform.position = fromPosition;
            // The aim is set once, before moving; on a straight path this heading stays valid for
            // the whole flight.
            obj.transform.LookAt(toPosition);
            var tweener = obj.transform.DOMove(toPosition, duration);
            tweener.SetEase(Ease.Linear);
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
