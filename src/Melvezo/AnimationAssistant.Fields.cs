using System.Collections.Generic;
using UnityEngine;

namespace Melvezo
{
    /// <summary>
    /// Settings of the AnimationAssistant, its shared message objects and the parsed event caches.
    /// </summary>
    public partial class AnimationAssistant
    {
        public partial class EventBase
        {
            public AnimationEvent Event;
            public GameObject GameObj;
        }

        public partial class SoundHappened
        {
            public SoundEvent SoundEvent;
        }

        public partial class FXHappened
        {
            public FXEvent FxEvent;
        }

        /// <summary>
        /// A sound event string "Name.Filter1.Filter2..." parsed.
        /// </summary>
        public partial class SoundEvent
        {
            public string RawData;
            public string SoundName;
            public List<string> Filters;
        }

        /// <summary>
        /// An FX event string "Name.Child.Filter1..." parsed.
        /// </summary>
        public partial class FXEvent
        {
            public string RawData;
            public string FxName;
            public string Child;
            public List<string> Filters;
        }

        /// <summary>
        /// Play sound events here (MasterAudio) instead of dispatching them.
        /// </summary>
        public bool ProcessSoundEvent = true;
        public bool QuerySoundEvent;
        public bool LogSoundEvent;

        /// <summary>
        /// Play FX events here instead of only dispatching them.
        /// </summary>
        public bool ProcessFXEvent;
        public bool QueryFXEvent;
        public bool LogFXEvent;
        public bool DoNotDispatchProcessedFXEvent;

        /// <summary>
        /// Condition keys an event's filters must all be in to play.
        /// </summary>
        public Dictionary<string, string> Conditions = new Dictionary<string, string>();

        Transform tr;

        static Dictionary<string, SoundEvent> soundEvents;
        static Dictionary<string, FXEvent> fxEvents;

        static EventHappened eventHappenedMsg;
        static SoundHappened soundHappenedMsg;
        static SoundStopHappened soundStopHappenedMsg;
        static BGMHappened bgmHappenedMsg;
        static BGMStopHappened bgmStopHappenedMsg;
        static BGMNextHappened bgmNextHappenedMsg;
        static SoundQuery soundQuery;
        static FXHappened fxHappenedMsg;
        static FXQuery fxQuery;
    }
}
