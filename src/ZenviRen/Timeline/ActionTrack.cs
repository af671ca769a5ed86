/*
 * A red-tinted script-type timeline track that accepts only ActionPlayable clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackColor(1f, 0.35f, 0.37f)]
    [TrackClipType(typeof(ActionPlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class ActionTrack : TrackAsset
    {
    }
}
