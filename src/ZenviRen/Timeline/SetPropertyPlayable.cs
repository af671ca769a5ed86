/*
 * Timeline clip asset that reports no clip capabilities (no blending, looping, extrapolation or
 * speed change). On graph build it creates a script playable from its serialized behaviour and
 * ignores the owner object.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;


namespace ZenviRen.Timeline
{
    public class SetPropertyPlayable : PlayableAsset, ITimelineClipAsset
    {
        public SetPropertyBehaviour Behaviour = new SetPropertyBehaviour();

        public ClipCaps clipCaps => ClipCaps.None;

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<SetPropertyBehaviour>.Create(graph, Behaviour);

            return playable;
        }
    }
}
