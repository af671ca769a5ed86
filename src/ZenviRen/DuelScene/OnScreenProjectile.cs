/*
 * Draws a projectile on a UI canvas instead of in world space. MakePath only logs a notice and
 * returns the object to EffectPrefabPool, so callers must cast to this type and use Fire. Fire
 * converts both world points into canvas coordinates and bends the straight line sideways by a
 * clamped, randomly scaled arc. It shrinks that arc until the curve stays within the canvas width,
 * then tweens the object along it.
 */
using System;
using DG.Tweening;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;
using UnityEngine.Rendering;
using IxmeZa;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;
using Melvezo;

namespace ZenviRen.DuelScene
{
    class OnScreenProjectile : BaseProjectile
    {
        public OnScreenProjectile(ProjectileType type) : base(type) { }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            Debug.Log("OnScreenProjectile은 해당 타입으로 캐스팅하여 사용해야 합니다.");
            EffectPrefabPool.Despawn(obj, true);
        }

        public void Fire(Canvas canvas, Vector3 fromPosition, Vector3 toPosition, Action onArrive, bool? isLeftSide = null, float? magnitude = null)
        {
            RectTransform rect = canvas.GetComponent<RectTransform>();
            var easeData = ProjectileData.EaseData;

            var obj = GameObject;
            obj.transform.SetParent(canvas.transform);
            obj.transform.localScale = Vector3.one;
            SetTrailRendererStartPosition(obj, fromPosition);
            obj.GetOrAddComponent<SortingGroup>().sortingOrder = 19;

            var cam = canvas.worldCamera;
            var fromPos = cam.WorldToCanvasPosition(rect, fromPosition);
            var toPos = cam.WorldToCanvasPosition(rect, toPosition);

            var toVector = toPos - fromPos;
            if (isLeftSide == null)
            {
                // With no side given, the bend side follows the direction: true when the target
                // lies to the right of the start.
                isLeftSide = toPos.x > fromPos.x;
            }
            var orthogonalUnit = toVector.Rotate(isLeftSide.Value ? 90 : -90).normalized;
            // The bend length is 300 times distance/300, clamped to 0.6 to 1: points 120 units
            // apart give 180, 240 apart give 240, and 600 or more give 300.
            var orthogonalVector = orthogonalUnit * 300 * Mathf.Min(Mathf.Max(Vector2.Distance(toPos, fromPos) / 300f, 0.6f), 1f);
            obj.transform.localPosition = fromPos;

            var size = magnitude == null ? Random.Range(0.5f, 2f) : magnitude.Value;
            size = CheckBoundaries(size, fromPos, toPos, ref orthogonalVector, canvas);

            Action<float> action = (t) => {
                // t(1-t) peaks at 0.25, so the widest bend is a quarter of orthogonalVector times
                // size.
                var p1 = fromPos + toVector * t + t * (1-t) * orthogonalVector * size;
                obj.transform.localPosition = p1;
            };

            var duration = ProjectileData.Duration;
            var tweener = IxmeZa.DOTweenEx.ToFloat(0, 1, duration, action);

            tweener.SetEase(easeData["PieceEase"]);
            // Fire's callback is invoked on arrival, then the object despawns.
            tweener.OnComplete(() => { onArrive?.Invoke(); Despawn(); });
        }

        /// <summary>
        /// Samples the curve in steps of 0.1 and requires each point's |x| to be under half the
        /// canvas width. On the first miss it retries with range times 0.75, for example 2, then
        /// 1.5, then 1.125. From depth 6 on, each call resets range to 1 and flips ortho, which
        /// also flips the caller's vector. Past depth 10, the passed range is returned without a
        /// check.
        /// </summary>
        private float CheckBoundaries(float range, Vector2 from, Vector2 to, ref Vector2 ortho, Canvas canvas, int depth = 0)
        {
            const float checkpoint = 0.1f;
            const float ratio = 0.75f;
            const int recursiveLimit = 10;
            const int boundaryLimit = 5;

            if (depth > recursiveLimit)
            {
                return range;
            }
            if (depth > boundaryLimit)
            {
                range = 1.0f;
                ortho = -ortho;
            }

            bool isInsideBoundary = true;
            var absRange = range;
            for (var i = 0f; i <= 1.0f; i += checkpoint)
            {
                var point = i;
                var result = from + (to - from) * point + point * (1-point) * ortho * absRange;
                isInsideBoundary = Mathf.Abs(result.x) < canvas.GetComponent<RectTransform>().sizeDelta.x / 2;
                if (!isInsideBoundary) break;
            }

            return isInsideBoundary ? absRange
                : CheckBoundaries(range * ratio, from, to, ref ortho, canvas, ++depth);
        }
    }
}
