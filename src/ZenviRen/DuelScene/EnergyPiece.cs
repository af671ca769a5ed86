/*
 * Moves a pooled effect object from a start point to a target along a randomly tilted arc, then
 * runs the arrival callback and despawns it. MakePath first builds a bulge vector from tuning
 * values in ProjectileData. It then drives the object's position with a 0-to-1 float tween, whose
 * ease also comes from ProjectileData.
 */
using System;
using DG.Tweening;
using ZenviRen.Presentation;
using UnityEngine;
using UnityEngine.Rendering;
using IxmeZa;
using Random = UnityEngine.Random;
using ZenviRen.Data;
using Melvezo;

namespace ZenviRen.DuelScene
{
    class EnergyPiece : BaseProjectile
    {
        public EnergyPiece(ProjectileType type) : base(type) { }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            var originPosition = fromPosition;
            var data = ProjectileData.FloatData;
            var easeData = ProjectileData.EaseData;

            Vector3 toVector = toPosition - fromPosition;
            Vector3 normalVector = toVector.normalized;
            Vector3 perpendicularVector = -1 * normalVector;
            Vector3 perpendicularUpper = Vector3.Lerp(perpendicularVector, Vector3.up, data["LerpConstant"]);
            float lengthSign = data["PieceLength"] * Random.Range(data["PieceLengthMin"], data["PieceLengthMax"]);
            float rotatedValue = Random.Range(0, 360f);
            // The bulge vector is perpendicularUpper spun a random 0 to 360 degrees about the
            // perpendicularVector axis and scaled by lengthSign, so each piece leaves toward a
            // different side.
            Vector3 realVector = Quaternion.AngleAxis(rotatedValue, perpendicularVector) * perpendicularUpper * lengthSign;

            obj.GetOrAddComponent<SortingGroup>().sortingOrder = 1;

            obj.transform.position = fromPosition;
            Action<float> action = (t) => {
                // 4t(1-t) is 0 at both ends and 1 at t=0.5, so the path starts at fromPosition and
                // ends exactly at toPosition. At the midpoint the object sits a quarter of the way
                // along toVector plus the full bulge.
                var p1 = originPosition + (4 * t * (1-t)) * realVector + t * t * toVector;
                obj.transform.position = p1;
            };
            var tweener = IxmeZa.DOTweenEx.ToFloat(0, 1, duration, action);
            tweener.OnComplete(() => {
                onArrive?.Invoke();
                Despawn();
            });
            tweener.SetEase(easeData["PieceEasing"]);
        }
    }
}
