/*
 * Clip behaviour that acts on its first processed frame while Director is set. It dispatches a new
 * OnGraphStartMessage carrying EventName, then clears Active so the message is sent only once.
 */
using System;
using UnityEngine;
using UnityEngine.Playables;
using IxmeZa;

namespace ZenviRen.Timeline
{
    [Serializable]
    public class SendMessageBehaviour : TimelineScriptObject
    {
        public string EventName;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            if(Active)
            {
                if(Director)
                {
                    new OnGraphStartMessage().Dispatch(EventName);

                    Active = false;
                }
            }
        }
    }
}
