/*
 * Clip behaviour that pauses through Helper, either at once when the clip is first processed or by
 * passing Helper's Pause and the clip duration to DOVirtualEx.DelayedCallFix. It acts only while
 * Director is set, and clearing Active makes it act once per activation.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using DG.Tweening;
using IxmeZa;

namespace ZenviRen.Timeline
{
    [Serializable]
    public class PauseBehaviour : TimelineScriptObject
    {
        public enum PauseTimingEnum
        {
            OnStart,
            OnEnd,
        }

        /// <summary>
        /// Set per clip. OnEnd takes the clip length from the frame this behaviour first processes.
        /// </summary>
        public PauseTimingEnum PauseTiming;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if(Director)
            {
                if(Active)
                {
                    var pauseTiming = PauseTiming;

                    if(pauseTiming == PauseTimingEnum.OnStart)
                    {
                        Helper.Pause();
                    }
                    else if(pauseTiming == PauseTimingEnum.OnEnd)
                    {
                        float duration = (float)playable.GetDuration();
                        var directorHelper = Helper;
                        
                        DOVirtualEx.DelayedCallFix(duration, directorHelper.Pause, false);
                    }

                    // Active is cleared for either timing, so the pause is requested only once.
                    Active = false;
                }
            }
        }
    }
}
