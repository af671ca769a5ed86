/*
 * A red-tinted script-type track whose clips may be any of the three listed shake playable asset
 * types.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackColor(1f, 0.35f, 0.37f)]
    [TrackClipType(typeof(ShakeAnimationPlayable))]
    [TrackClipType(typeof(global::ShakeRotationPlayable))]
    [TrackClipType(typeof(global::ZenviRen.Timeline.ShakePosRotPlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class GeneratedAnimationTrack : TrackAsset
    {
    }
}
