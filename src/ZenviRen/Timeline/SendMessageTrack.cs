/*
 * A light-blue script-type track that accepts only SendMessagePlayable clips, each of which
 * dispatches its event once.
 */
using UnityEngine;
using UnityEngine.Timeline;

namespace ZenviRen.Timeline
{
    [TrackColor(0.7f, 0.92f, 0.97f)]
    [TrackClipType(typeof(SendMessagePlayable))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class SendMessageTrack : TrackAsset
    {
    }
}
