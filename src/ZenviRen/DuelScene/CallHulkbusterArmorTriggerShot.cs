using System.Runtime.CompilerServices;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class CallHulkbusterArmorTriggerMessage:TriggerPresentationMessageBase {
        public string OriginName;
        public string TargetName;
    }
    /// <summary>
    /// Its message carries the origin and target names.
    /// </summary>
    public class CallHulkbusterArmorTriggerShot:TriggerShotBase
    {
        /// <summary>
        /// The armor call on the card in from (names before and after the transform).
        /// </summary>
        public CallHulkbusterArmorTriggerShot(EvtaRel.Duel.Duel duel, ZenviRen.Data.TriggerPresentationData trigger, Slot from, EvtaRel.Duel.Execution.TransformCharacter transformCharacter) : base(trigger)
        {
            messages.Add(duration, new TriggerStartEffect { From = from, Trigger = trigger });
            messages.Add(duration, new CallHulkbusterArmorTriggerMessage
            {
                Trigger = trigger, From = from,
                OriginName = duel.FindCardDesc(transformCharacter.TargetCharacterId).Name,
                TargetName = duel.FindCardDesc(transformCharacter.TransformCardId).Name,
            });
            duration += trigger.Duration;
        }
    }
}
