/*
 * Turns animation events on a GameObject into either direct MasterAudio sound and playlist calls
 * and effect handling, or messages delivered to receivers. Each Event_ handler optionally logs the
 * event. It then either processes the event itself or fills one of the static, reused message
 * objects and passes it to Dispatch. Sound and effect events carry a string parameter that is
 * split into a name plus extra segments, and each parse result is cached per raw string in static
 * dictionaries shared by every instance. When a query flag is set, the name is first mapped
 * through a query object using the instance's Conditions; otherwise every filter segment must be a
 * key in Conditions before anything plays.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Melvezo
{
    [AddComponentMenu("SUF/Assistant/AnimationAssistant")]
    public partial class AnimationAssistant : UnityAssistantBase
    {
        public partial class EventBase : MessageBase
        {
        }

        public class EventHappened : EventBase
        {
        }

        public partial class SoundHappened : EventBase
        {
        }

        public class SoundStopHappened : EventBase
        {
        }

        /// <summary>
        /// Reused query object: HandleSound sets Input to the parsed sound name and Conditions to
        /// the instance's Conditions, and reads Output only when Query() returns true.
        /// </summary>
        public class SoundQuery : QueryBase
        {
            public string Input;
            public Dictionary<string, string> Conditions;
            public string Output;
        }

        public class BGMHappened : EventBase
        {
        }

        public class BGMStopHappened : EventBase
        {
        }

        public class BGMNextHappened : EventBase
        {
        }

        public partial class FXHappened : EventBase
        {
        }

        /// <summary>
        /// Reused the same way as SoundQuery, but by HandleFX with the parsed effect name.
        /// </summary>
        public class FXQuery : QueryBase
        {
            public string Input;
            public Dictionary<string, string> Conditions;
            public string Output;
        }

        public partial class SoundEvent
        {
            public SoundEvent()
            {
                Filters = new List<string>();
            }
        }

        public partial class FXEvent
        {
            public FXEvent()
            {
                Filters = new List<string>();
            }
        }

        /// <summary>
        /// Forwards the object's Transform, so both overloads end in the same generic call on a
        /// Component.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetReceiver(GameObject obj, object receiver)
        {
            return SetReceiver<AnimationAssistant>(obj.transform, receiver);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool SetReceiver(Component compo, object receiver)
        {
            return SetReceiver<AnimationAssistant>(compo, receiver);
        }

        /// <summary>
        /// Creates the parse caches and the message and query objects once per type. All instances
        /// share and overwrite them, so a message's contents are only meaningful during its
        /// Dispatch call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static AnimationAssistant()
        {
            soundEvents = new Dictionary<string, SoundEvent>();
            fxEvents = new Dictionary<string, FXEvent>();

            eventHappenedMsg = new EventHappened();
            soundHappenedMsg = new SoundHappened();
            soundStopHappenedMsg = new SoundStopHappened();
            bgmHappenedMsg = new BGMHappened();
            bgmStopHappenedMsg = new BGMStopHappened();
            bgmNextHappenedMsg = new BGMNextHappened();
            soundQuery = new SoundQuery();

            fxHappenedMsg = new FXHappened();
            fxQuery = new FXQuery();
        }

        /// <summary>
        /// Caches the transform whose position HandleSound plays sounds at, so sound handling
        /// relies on Start having run first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Start()
        {
            base.Start();
            tr = transform;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Event_General(AnimationEvent e)
        {
            Dispatch(eventHappenedMsg, e);
        }

        /// <summary>
        /// With ProcessSoundEvent set, the sound is handled here and no message goes out; otherwise
        /// the parsed event is attached to the shared message and dispatched instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Event_Sound(AnimationEvent e)
        {
            if (LogSoundEvent)
                LogEvent(e);

            var soundEvent = ParseSoundEvent(e);
            if (soundEvent == null)
                return;

            if (ProcessSoundEvent)
                HandleSound(e, soundEvent);
            else
            {
                soundHappenedMsg.SoundEvent = soundEvent;
                Dispatch(soundHappenedMsg, e);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Event_SoundStop(AnimationEvent e)
        {
            if (LogSoundEvent)
                LogEvent(e);

            if (ProcessSoundEvent)
                HandleSoundStop(e);
            else
                Dispatch(soundStopHappenedMsg, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Event_BGM(AnimationEvent e)
        {
            if (LogSoundEvent)
                LogEvent(e);

            if (ProcessSoundEvent)
                HandleBGM(e);
            else
                Dispatch(bgmHappenedMsg, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Event_BGMStop(AnimationEvent e)
        {
            if (LogSoundEvent)
                LogEvent(e);

            if (ProcessSoundEvent)
                HandleBGMStop(e);
            else
                Dispatch(bgmStopHappenedMsg, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Event_BGMNext(AnimationEvent e)
        {
            if (LogSoundEvent)
                LogEvent(e);

            if (ProcessSoundEvent)
                HandleBGMNext(e);
            else
                Dispatch(bgmNextHappenedMsg, e);
        }

        /// <summary>
        /// Unlike the sound handlers, a processed effect is still dispatched unless
        /// DoNotDispatchProcessedFXEvent is also set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void Event_FX(AnimationEvent e)
        {
            if (LogFXEvent)
                LogEvent(e);

            var fxEvent = ParseFXEvent(e);
            if (fxEvent == null)
                return;

            if (ProcessFXEvent)
            {
                HandleFX(e, fxEvent);

                if (DoNotDispatchProcessedFXEvent)
                    return;
            }

            fxHappenedMsg.FxEvent = fxEvent;
            Dispatch(fxHappenedMsg, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Dispatch(EventBase baseEvent, AnimationEvent e)
        {
            // The shared message is filled only for this Deliver call and cleared afterwards, so
            // it keeps no reference to the event or GameObject between calls.
            baseEvent.Event = e;
            baseEvent.GameObj = gameObject;
            Deliver(baseEvent);

            baseEvent.Event = null;
            baseEvent.GameObj = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void LogEvent(AnimationEvent e)
        {
            // Legacy Animation events expose an AnimationState, while Animator events expose a
            // state hash and clip info; each branch reads only the fields that fit the system that
            // fired the event.
            if (e.isFiredByLegacy)
            {
                Debug.Log("AnimationAssistant(" + name + "): "
                          + e.animationState.name + e.stringParameter + " / " + e.floatParameter + " / " + e.intParameter + " / " + e.animationState.clip.name + " / " + e.time);
            }
            else
            {
                Debug.Log("AnimationAssistant(" + name + "): "
                          + e.animatorStateInfo.fullPathHash + e.stringParameter + " / " + e.floatParameter + " / " + e.intParameter + " / " + e.animatorClipInfo.clip.name + " / " + e.time);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        SoundEvent ParseSoundEvent(AnimationEvent e)
        {
            string rawData = e.stringParameter;
            // Parsing happens once per distinct raw string; later events with the same string get
            // the cached SoundEvent, including its filter list.
            var soundEvent = soundEvents.GetOrDefault(rawData);
            if (soundEvent == null)
            {
                soundEvent = new SoundEvent();
                soundEvent.RawData = rawData;

                // Example: a string that splits into the segments Step, Run and Wet yields
                // SoundName Step and Filters Run and Wet.
                string[] datas = rawData.Split(Separator.DOT_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
                // A string that yields no segments, such as an empty one, logs an error and is
                // cached with a ParseError name, so it is not parsed or logged again.
                if (datas.Length < 1)
                {
                    Debug.LogError("AnimationAssistant.ParseSoundEvent(): Parse Error: " + name + " / " + rawData);
                    soundEvent.SoundName = "ParseError: " + rawData;
                }
                else
                {
                    soundEvent.SoundName = datas[0];

                    for (int i = 1; i < datas.Length; ++i)
                    {
                        string d = datas[i];
                        soundEvent.Filters.Add(d);
                    }
                }

                soundEvents.Add(soundEvent.RawData, soundEvent);
            }

            return soundEvent;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleSound(AnimationEvent e, SoundEvent soundEvent)
        {
            // In query mode the filters are ignored. A successful query plays Output, or nothing
            // when Output is empty, and a failed query plays the unmapped name.
            if (QuerySoundEvent)
            {
                soundQuery.Input = soundEvent.SoundName;
                soundQuery.Conditions = Conditions;
                if (soundQuery.Query())
                {
                    if (!soundQuery.Output.IsNullOrEmpty())
                        MasterAudio.PlaySound3DAtVector3(soundQuery.Output, tr.position);
                }
                else
                    MasterAudio.PlaySound3DAtVector3(soundQuery.Input, tr.position);

                return;
            }

            // Apply all filters
            if (!ContainAllFilters(Conditions, soundEvent.Filters))
                return;

            // Reached only when every filter segment is a key of Conditions; an event with no
            // filters always plays.
            MasterAudio.PlaySound3DAtVector3(soundEvent.SoundName, tr.position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleSoundStop(AnimationEvent e)
        {
            // Uses the raw string parameter without parsing, so it must name the sound group
            // exactly, with no filter segments.
            MasterAudio.StopAllOfSound(e.stringParameter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleBGM(AnimationEvent e)
        {
            MasterAudio.StartPlaylist(e.stringParameter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleBGMStop(AnimationEvent e)
        {
            // Ignores the event's parameters and calls StopPlaylist with no playlist name.
            MasterAudio.StopPlaylist();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleBGMNext(AnimationEvent e)
        {
            // Also ignores the event's parameters.
            MasterAudio.TriggerNextPlaylistClip();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void HandleFX(AnimationEvent e, FXEvent fxEvent)
        {
            // Same query rules as HandleSound, but the chosen name goes to PlayFX together with
            // the parsed FXEvent.
            if (QueryFXEvent)
            {
                fxQuery.Input = fxEvent.FxName;
                fxQuery.Conditions = Conditions;
                if (fxQuery.Query())
                {
                    if (!fxQuery.Output.IsNullOrEmpty())
                        PlayFX(fxQuery.Output, fxEvent);
                }
                else
                    PlayFX(fxQuery.Input, fxEvent);

                return;
            }

            // Apply all filters
            if (!ContainAllFilters(Conditions, fxEvent.Filters))
                return;

            PlayFX(fxEvent.FxName, fxEvent);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PlayFX(string fxName, FXEvent fxEvent)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        FXEvent ParseFXEvent(AnimationEvent e)
        {
            string rawData = e.stringParameter;
            var fxEvent = fxEvents.GetOrDefault(rawData);
            if (fxEvent == null)
            {
                fxEvent = new FXEvent();
                fxEvent.RawData = rawData;

                // The segment layout differs from sounds: the first segment is FxName, the second
                // (if any) is Child, and the rest are filters.
                string[] datas = rawData.Split(Separator.DOT_SEPARATORS, StringSplitOptions.RemoveEmptyEntries);
                if (datas.Length < 1)
                {
                    Debug.LogError("AnimationAssistant.ParseFXEvent(): Parse Error: " + name + " / " + rawData);
                    fxEvent.FxName = "ParseError: " + rawData;
                }
                else
                {
                    // Example: segments Hit, Hand and Heavy give FxName Hit, Child Hand and
                    // Filters Heavy; a single segment leaves Child unset and Filters empty.
                    fxEvent.FxName = datas[0];

                    if (2 <= datas.Length)
                    {
                        fxEvent.Child = datas[1];
                    }

                    for (int i = 2; i < datas.Length; ++i)
                    {
                        string d = datas[i];
                        fxEvent.Filters.Add(d);
                    }
                }

                fxEvents.Add(fxEvent.RawData, fxEvent);
            }

            return fxEvent;
        }

        /// <summary>
        /// Checks only that each filter is present as a key in conditions, not its value; an empty
        /// filter list returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool ContainAllFilters(Dictionary<string, string> conditions, List<string> list)
        {
            for (int i = 0; i < list.Count; ++i)
            {
                string filter = list[i];
                if (!conditions.ContainsKey(filter))
                    return false;
            }

            return true;
        }
    }
}
