/*
 * Starts a combined position and rotation shake once per entry. Both shakes last the clip duration
 * and use the Pos and Rot fields of the ShakePosRotPlayable asset. Position shakes the anchored
 * position on RectTransforms and the transform otherwise. Rotation shakes the Camera component
 * when one exists and the transform otherwise.
 */
using UnityEngine;
using UnityEngine.Playables;
using Sequence = DG.Tweening.Sequence;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.Timeline
{
    public class ShakePosRotBehaviour : GeneratedAnimationBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            base.ProcessFrame(playable, info, playerData);

            if (playerData == null)
                return;

            // Prevents the tweens from restarting on every frame; IsEntered is cleared only
            // through Reset.
            if (IsEntered)
                return;

            IsEntered = true;

            var data = PlayableData as ShakePosRotPlayable;

            if (data == null)
                return;


            //ex) camera mesh
            var targetGameobject = playerData as GameObject;

            // Bindings that are not GameObjects log their type and start no tween.
            if (targetGameobject == null)
            {
                Debug.Log(playerData.GetType());
                return;
            }


            //ex) image
            float duration = (float)playable.GetDuration();

            var rectTransform = targetGameobject.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                rectTransform.DOShakeAnchorPos(
                    duration,
                    data.PosStrength,
                    data.PosVibrato,
                    data.PosRandomness,
                    data.IsPosSnapping,
                    data.IsPosFadeOut);
            }
            else
            {
                targetGameobject.transform.DOShakePosition(
                    duration,
                    data.PosStrength,
                    data.PosVibrato,
                    data.PosRandomness,
                    data.IsPosSnapping,
                    data.IsPosFadeOut);
            }

            // Rotation is chosen separately from the position branch. A Camera object therefore
            // gets its position shaken on the transform and its rotation shaken through the
            // Camera.
            var camera = targetGameobject.GetComponent<Camera>();
            if (camera != null)
            {
                camera.DOShakeRotation(
                    duration,
                    data.RotStrength,
                    data.RotVibrato,
                    data.RotRandomness,
                    data.IsRotFadeOut);
            }
            else
            {
                targetGameobject.transform.DOShakeRotation(
                    duration,
                    data.RotStrength,
                    data.RotVibrato,
                    data.RotRandomness,
                    data.IsRotFadeOut);
            }

        }
    }
}
