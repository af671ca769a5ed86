/*
 * Provides a Timeline track whose clips send sound requests through the dispatcher. When the graph
 * is built, the clip asset creates a SoundPlayable from its template, initializes it with the
 * owner, and preloads the entries of Timeline type through SoundModule. While Active, processing a
 * frame sends one OnSoundPlayableMessage per entry on the "PlayTimelineSound" channel. It then
 * clears Active, so later frames send nothing until Active is set again. Lane is never set here,
 * so every message keeps its Center default.
 */
using UnityEngine;
using UnityEngine.Timeline;
using System;
using System.Collections.Generic;

using Melvezo;

using ZenviRen.Data;
using static ZenviRen.Data.DB;

namespace ZenviRen.Sound
{
    [Serializable]
    public class SoundTagInfo
    {
        public SoundType SType;
        public string SoundGroupName;
        public float Delay;
    }

    [Serializable]
    public class SoundPlayable : ZenviRen.Timeline.TimelineScriptObject
    {
        public List<SoundTagInfo> SoundGroupInfo = new List<SoundTagInfo>();

        public void ProcessFrame(UnityEngine.Playables.Playable playable, UnityEngine.Playables.FrameData info)
        {
            // A single frame sends every entry at once; the Delay of each entry travels in the
            // message rather than being waited out here.
            if(Active == true)
            {
                foreach(var soundInfo in SoundGroupInfo)
                {
                    var placeMessage = new OnSoundPlayableMessage()
                    {
                        SoundGroupName = soundInfo.SoundGroupName,
                        Delay = soundInfo.Delay,
                        SType = soundInfo.SType
                    };
                    GameSystem.Dispatcher.Dispatch(null, placeMessage, "PlayTimelineSound");
                }
                // Clearing the flag after the loop makes a clip fire only once.
                Active = false;
            }
        }

        public void PreloadTimelineSoundGroup()
        {
            var soundModule = GameSystem.FindModule<SoundModule>();

            // Without a registered SoundModule, no preloading happens, but ProcessFrame still
            // dispatches the messages.
            if (soundModule == null)
                return;

            List<string> sms = new List<string>();
            foreach(var soundInfo in SoundGroupInfo)
            {
                // Only Timeline-type groups are preloaded; entries of other types are still
                // dispatched in ProcessFrame without being preloaded.
                if(soundInfo.SType == SoundType.Timeline)
                {
                    sms.Add(soundInfo.SoundGroupName);
                }
            }
            soundModule.LoadSoundGroups("UsedUrgently", sms.ToArray());
        }
    }

    [Serializable]
    public class SoundPlayableClip : UnityEngine.Playables.PlayableAsset, ITimelineClipAsset
    {
        public SoundPlayable template = new SoundPlayable();

        public ClipCaps clipCaps
        {
            get { return ClipCaps.None; }
        }

        public override UnityEngine.Playables.Playable CreatePlayable(UnityEngine.Playables.PlayableGraph graph, GameObject owner)
        {
            var playable = UnityEngine.Playables.ScriptPlayable<SoundPlayable>.Create(graph, template);
            var behaviour = playable.GetBehaviour();

            // Initialize runs before preloading, on the behaviour that the graph uses.
            behaviour.Initialize(owner);
            behaviour.PreloadTimelineSoundGroup();

            return playable;
        }
    }

    [TrackColor(0.7f, 0.92f, 0.97f)]
    [TrackClipType(typeof(SoundPlayableClip))]
    [TrackMediaType(TimelineAsset.MediaType.Video)]
    public class SoundPlayableTrack : TrackAsset 
    {
    }
}
