/*
 * Clip asset for PauseTrack. It builds a PauseBehaviour ScriptPlayable from the serialized
 * template, initializes it with the owning GameObject and returns it.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

namespace ZenviRen.Timeline
{
    public class PausePlayable : PlayableAsset, ITimelineClipAsset
    {
        /// <summary>
        /// Template whose PauseTiming is set per clip.
        /// </summary>
        public PauseBehaviour Behaviour = new PauseBehaviour();

        public ClipCaps clipCaps
        {
            get { return ClipCaps.None; }
        }

        public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
        {
            var playable = ScriptPlayable<PauseBehaviour>.Create(graph,Behaviour);
            var behaviour = playable.GetBehaviour();
            
            behaviour.Initialize(go);

            return playable;
        }
    }
}
