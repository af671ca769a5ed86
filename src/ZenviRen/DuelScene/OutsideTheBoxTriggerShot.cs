using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// This is not a trigger message subclass, so it declares its own Trigger field next to
    /// IsOpponent and MsgText.
    /// </summary>
    public class OutsideTheBoxTriggerMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
        public bool IsOpponent;
        public string MsgText;
    }

    public class OutsideTheBoxTriggerShot : TriggerShotBase
    {
        /// <summary>
        /// The trigger's text (the card name) on the side of the player who used it.
        /// </summary>
        public OutsideTheBoxTriggerShot(ZenviRen.Data.TriggerPresentationData trigger, string triggerName, bool isOpponent) : base(trigger)
        {
            messages.Add(duration, new OutsideTheBoxTriggerMessage { Trigger = trigger, IsOpponent = isOpponent, MsgText = triggerName });
            duration += trigger.Duration;
        }
    }

    /// <summary>
    /// The card variant carries only the trigger.
    /// </summary>
    public class OutsideTheBoxTriggerCardMessage : PresentationMessageBase
    {
        public TriggerPresentationData Trigger;
    }

    public class OutsideTheBoxTriggerCardShot : TriggerShotBase
    {
        /// <summary>
        /// The card variant on the local hand card; handCard and the executions are not read.
        /// </summary>
        public OutsideTheBoxTriggerCardShot(ZenviRen.Data.TriggerPresentationData trigger, GameObject handCard, EvtaRel.Duel.Execution.TriggerExecution execution, EvtaRel.Duel.Duel duel) : base(trigger)
        {
            messages.Add(duration, new OutsideTheBoxTriggerCardMessage { Trigger = trigger });
            duration += trigger.Duration;
        }
    }
}
