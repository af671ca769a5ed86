/*
 * Timeline track with no code of its own: its attributes give its colour, allow only
 * SetPropertyPlayable clips, and bind it to a UI Graphic.
 */
using ZenviRen.Timeline;
using UnityEngine;
using UnityEngine.Timeline;


namespace ZenviRen.Timeline
{
    [TrackColor(1, 0.2f, 1)]
    [TrackClipType(typeof(SetPropertyPlayable))]
    [TrackBindingType(typeof(UnityEngine.UI.Graphic))]
    [TrackMediaType(TimelineAsset.MediaType.Script)]
    public class SetPropertyTrack : TrackAsset
    {
    }
}
