/*
 * Timeline clip asset that builds a PlayableMessageBehaviour playable from its template for each
 * graph.
 */
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.Timeline;
using ZenviRen.Presentation;
using Melvezo;

namespace ZenviRen
{
    [System.Serializable]
    public class PlayableMessageClip : PlayableAsset, ITimelineClipAsset
    {
        public ClipCaps clipCaps { get; private set; }

        public PlayableMessageBehaviour template = new PlayableMessageBehaviour();

        public override Playable CreatePlayable(PlayableGraph graph, GameObject owner)
        {
            // ScriptPlayable.Create copies the template, so each playable gets its own behaviour.
            // That behaviour is armed and registered with the owner's director helper, which is
            // added if absent.
            var playable = ScriptPlayable<PlayableMessageBehaviour>.Create(graph, template);
            var behaviour = playable.GetBehaviour();
            behaviour.Director = owner.GetComponent<PlayableDirector>();
            behaviour.Active = true;

            var helper = owner.GetOrAddComponent<PlayableDirectorHelper>();
            helper.AddTimelineObject(behaviour);

            return playable;
        }
    }
}
