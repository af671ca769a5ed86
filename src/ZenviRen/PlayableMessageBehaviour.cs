/*
 * Timeline behaviour that, on its first processed frame while Active, dispatches an
 * OnGraphStartMessage under EventName carrying the clip duration and dictionary. It then clears
 * Active so the event fires once.
 */
using ZenviRen.Timeline;
using Melvezo;
using UnityEngine;
using UnityEngine.Playables;

namespace ZenviRen
{
    [System.Serializable]
    public class PlayableMessageBehaviour : TimelineScriptObject
    {
        public string EventName;


        [SerializeField]
        public SerializableDictionary Dictionary;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            do
            {
                if (Active == false) break;

                // An empty EventName is logged, but the message is still dispatched.
                if (EventName.IsNullOrEmpty())
                {
                    Debug.LogError("EventName이 설정되지 않았습니다.");
                }

                GameSystem.Dispatcher.Dispatch(null,
                    new OnGraphStartMessage()
                    {
                        Duration = (float) playable.GetDuration(),
                        Dictionary = Dictionary,
                    },
                    EventName);
            } while (false);

            Active = false;
        }
    }
}
