/*
 * A gray script-type track whose only clip type is SectionPlayable.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackColor(0.5f, 0.5f, 0.5f)]
    [TrackClipType(typeof(SectionPlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class SectionTrack : TrackAsset
    {
    }
}
