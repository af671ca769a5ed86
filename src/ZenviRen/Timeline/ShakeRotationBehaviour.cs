/*
 * Rotation-only variant. On first entry with a GameObject binding, it starts one rotation shake
 * lasting the clip duration, using the Strength, Vibrato, Randomness and IsFadeOut fields of the
 * ShakeRotationPlayable asset. The shake targets the Camera if one exists and the transform
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Playables;
using Sequence = DG.Tweening.Sequence;
using DG.Tweening;

namespace ZenviRen.Timeline
{
    public class ShakeRotationBehaviour : GeneratedAnimationBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            // The base ProcessFrame runs first. This method then returns early when there is no
            // binding or after the first entry.
            base.ProcessFrame(playable, info, playerData);

            if (playerData == null)
                return;

            if (IsEntered)
                return;

            IsEntered = true;

            var data = PlayableData as ShakeRotationPlayable;

            if (data == null)
                return;

            //ex) camera mesh
            var targetGameobject = playerData as GameObject;

            if (targetGameobject == null)
            {
                Debug.Log(playerData.GetType());
                return;
            }

            // A Camera component uses its own DOShakeRotation overload; other objects shake their
            // transform.
            var camera = targetGameobject.GetComponent<Camera>();
            if (camera != null)
            {
                camera.DOShakeRotation(
                    (float)playable.GetDuration(),
                    data.Strength,
                    data.Vibrato,
                    data.Randomness,
                    data.IsFadeOut);
            }
            else
            {
                targetGameobject.transform.DOShakeRotation(
                    (float)playable.GetDuration(),
                    data.Strength,
                    data.Vibrato,
                    data.Randomness,
                    data.IsFadeOut);
            }

        }
    }
}
