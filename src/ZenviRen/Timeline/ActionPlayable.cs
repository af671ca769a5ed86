/*
 * Clip asset for ActionTrack. Each graph build creates an ActionBehaviour ScriptPlayable from the
 * serialized Behaviour template, initializes it with the owning GameObject and returns it.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    public class ActionPlayable : PlayableAsset, ITimelineClipAsset
    {
        /// <summary>
        /// Serialized template that holds the ActionName for this clip.
        /// </summary>
        public ActionBehaviour Behaviour = new ActionBehaviour();

        public ClipCaps clipCaps
        {
            get { return ClipCaps.None; }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<ActionBehaviour>.Create(graph, Behaviour);

            var director = playable.GetBehaviour();
            director.Initialize(go);

            return playable;
        }
    }
}
