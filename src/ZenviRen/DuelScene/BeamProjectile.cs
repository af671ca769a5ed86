/*
 * Shoots a beam that starts at the source, faces the target and moves there in two eased stages
 * within one sequence, drawn at sorting order 4 through a SortingGroup. The Func1Ratio value sets
 * how the duration is split between the two stages, and arrival is reported when the first stage
 * ends. Despawn is scheduled on its own timer so that trails and particles can finish.
 */
using DG.Tweening;
using Melvezo;
using IxmeZa;
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace ZenviRen.DuelScene
{
    public class BeamProjectile : BaseProjectile
    {
        public BeamProjectile(Data.ProjectileType type) : base(type)
        {

        }

        protected override void MakePath(GameObject obj, Vector3 fromPosition, Vector3 toPosition, Action onArrive, float duration)
        {
            while (true)
            {
                var beamTransform = obj.transform;
                var from = fromPosition;
                var to = toPosition;

                var sort = obj.GetOrAddComponent<SortingGroup>();
                sort.sortingOrder = 4;

                beamTransform.position = from;
                beamTransform.LookAt(to);

                var seq = DOTween.Sequence();
                var ease1 = ProjectileData.EaseData["EaseFunc1"];
                var ease2 = ProjectileData.EaseData["EaseFunc2"];
                
                // With a duration of 1 and a ratio of 0.3, the first stage takes 0.3 seconds and
                // the second takes 0.7.
                var func1Ratio = ProjectileData.FloatData["Func1Ratio"];
                var remainingRatio = 1.0f - func1Ratio;

                var firstMove = beamTransform
                    .DOMove(to, duration * func1Ratio)
                    .SetEase(ease1);

                var secondMove = beamTransform
                    .DOMove(to, duration * remainingRatio)
                    .SetEase(ease2);

                firstMove.OnComplete(() =>
                {
                    onArrive?.Invoke();
                });

                seq.Append(firstMove);
                seq.Append(secondMove);

                ZenviRen.Presentation.Holder.Add(seq);
                break;
            }

            var delay = 0.0f;
            var trailRenderers = obj.GetComponentsInChildren<TrailRenderer>();
            foreach (var trail in trailRenderers)
                delay += trail.time;

            var totalDuration = CommonTools.EffectTool.GetTotalDuration(obj);
            // Waits for the longer of the effect's total duration and the path time plus the
            // lifetime of each active trail; a duration of 1 with two 0.2 trails gives 1.4, unless
            // the effect lasts longer.
            var defaultValue = Mathf.Max(totalDuration, duration + delay);
            DOVirtualEx.DelayedCallFix(defaultValue, () => Despawn());
        }
    }
}
