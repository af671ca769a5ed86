/*
 * Eases a named float on a track bound to a Graphic across the length of the clip. It attaches a
 * SetPropertyGraphic modifier on first use, then each frame writes Lerp(StartValue, EndValue,
 * eased progress).
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Playables;
using Melvezo;

namespace ZenviRen.Timeline
{
    [Serializable]
    public partial class SetPropertyBehaviour : PlayableBehaviour
    {
        public string PropertyName;
        public float StartValue;
        public float EndValue;
        public Melvezo.Easing.Equation EasingEquation;

        /// <summary>
        /// Cached per behaviour once it has been fetched or added on the bound Graphic.
        /// </summary>
        private SetPropertyGraphic modifier;

		public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            var graphic = playerData as Graphic;

            // If the binding is not a Graphic, the loop is skipped. On the first pass the modifier
            // is fetched and the loop continues; the pass that has the modifier writes the value
            // and breaks.
            while (graphic != null)
            {
                if (modifier == null)
                {
                    modifier = graphic.GetOrAddComponent<SetPropertyGraphic>();
                    continue;
                }

                // Progress is time divided by duration; for example, 0.5 s into a 2 s clip gives
                // 0.25 before easing.
                float easedTime
                    = Melvezo.Easing.Select(EasingEquation).Invoke((float)(playable.GetTime() / playable.GetDuration()));

                modifier.SetFloat(PropertyName, Mathf.Lerp(StartValue, EndValue, easedTime));
                break;
            }
        }
    }
}
