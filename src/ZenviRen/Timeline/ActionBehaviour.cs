/*
 * A timeline clip behaviour that, once per activation, looks up ActionName in Helper.ActionPool
 * and calls the entry with the clip duration in seconds. It logs a message when the name is
 * missing.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    [Serializable]
    public class ActionBehaviour : TimelineScriptObject
    {
        public string ActionName;
         
        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if(Active)
            {
                if(Helper)
                {
                    if(Helper.ActionPool.ContainsKey(ActionName))
                    {
                        Helper.ActionPool[ActionName](
                            (float)playable.GetDuration());
                    }
                    else
                    {
                        Debug.Log($"Helper.ActionPool에 {ActionName}가 없습니다.");
                    }

                    // Active is cleared even when the lookup fails, so a missing name is logged
                    // once rather than on every frame.
                    Active = false;
                }
            }
        }
    }
}
