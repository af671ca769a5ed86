/*
 * Clip asset for SendMessageTrack. It builds a SendMessageBehaviour ScriptPlayable from the
 * serialized Behaviour template, initializes it with the owning GameObject and returns it.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class SendMessagePlayable : PlayableAsset, ITimelineClipAsset
    {       
        /// <summary>
        /// Template that holds the EventName this clip dispatches.
        /// </summary>
        public SendMessageBehaviour Behaviour = new SendMessageBehaviour();

        public ClipCaps clipCaps
        {
            get { return ClipCaps.None; }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<SendMessageBehaviour>.Create(graph, Behaviour);

            var director = playable.GetBehaviour();
            director.Initialize(go);

            return playable;
        }
    }
}
