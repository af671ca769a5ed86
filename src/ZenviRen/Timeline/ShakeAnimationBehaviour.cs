/*
 * Starts one DOTween position shake the first time the clip processes a frame with a GameObject
 * binding. The shake lasts the clip duration and takes its settings from the
 * ShakeAnimationPlayable asset. Objects with a RectTransform shake their anchored position; all
 * others shake their transform position.
 */
using UnityEngine;
using UnityEngine.Playables;
using Sequence = DG.Tweening.Sequence;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.Timeline
{
    public class ShakeAnimationBehaviour : GeneratedAnimationBehaviour
    {
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            base.ProcessFrame(playable, info, playerData);

            if (playerData == null)
                return;

            // Only the first frame after entering starts a tween; later frames return here until
            // graph stop resets IsEntered.
            if (IsEntered)
                return;

            // The flag is set before the data and type checks, so a failed check is not retried
            // until Reset runs.
            IsEntered = true;

            var data = PlayableData as ShakeAnimationPlayable;

            if (data == null)
                return;


            //ex) camera mesh
            var targetGameobject = playerData as GameObject;

            if (targetGameobject == null)
            {
                Debug.Log(playerData.GetType());
                return;
            }

            //ex) image
            var rectTransform = targetGameobject.GetComponent<RectTransform>();
            // Objects with a RectTransform shake their anchored position instead of their
            // transform.
            if (rectTransform != null)
            {
                rectTransform.DOShakeAnchorPos(
                    (float)playable.GetDuration(),
                    data.Strength,
                    data.Vibrato,
                    data.Randomness,
                    data.IsSnapping,
                    data.IsFadeOut);
            }
            else
            {
                targetGameobject.transform.DOShakePosition(
                    (float)playable.GetDuration(),
                    data.Strength,
                    data.Vibrato,
                    data.Randomness,
                    data.IsSnapping,
                    data.IsFadeOut);
            }
        }
    }
}
