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
    }
}
