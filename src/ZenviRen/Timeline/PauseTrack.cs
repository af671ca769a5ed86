/*
 * A yellow-tinted script-type track that accepts only PausePlayable clips.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackColor(1f, 0.79f, 0f)]
    [TrackClipType(typeof(PausePlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class PauseTrack : TrackAsset
    {
    }
}
