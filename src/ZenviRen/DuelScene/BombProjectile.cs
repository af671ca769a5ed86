/*
 * Lobs a projectile along a straight line plus a vertical parabola that peaks halfway, driven by a
 * 0-to-1 tween that uses the data's Easing curve. It reports arrival before despawning.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public class BombProjectile : BaseProjectile
    {
        public BombProjectile(Data.ProjectileType type) : base(type)
        {

        }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            while (true)
            {
                var floatDict = ProjectileData.FloatData;

                obj.transform.position = fromPosition;

                var toVector = toPosition - fromPosition;

                // A Height of about zero means half the travel distance: a 10-unit throw peaks 5
                // units up at t 0.5, where -4t(t-1) equals 1.
                var height = !Melvezo.FloatExtMethod.Approximately(floatDict["Height"], 0.0f) ? floatDict["Height"] : toVector.magnitude / 2;
                var upVector = Vector3.up * height;

                Action<float> action = (t) =>
                {
                    var pos = (fromPosition) + (toVector) * t;
                    var currentMul = -4 * t * (t - 1);
                    pos += upVector * currentMul;

                    // Looks at the new point before moving there, so the object faces its
                    // direction of travel.
                    obj.transform.LookAt(pos);
                    obj.transform.position = pos;
                };

                var tween = IxmeZa.DOTweenEx.ToFloat(0.0f, 1.0f, duration, action)
                    .SetEase(ProjectileData.EaseData["Easing"])
                    .OnComplete(() =>
                    {
                        onArrive?.Invoke();
                        Despawn();
                    });
                break;
            }
        }
    }
}
