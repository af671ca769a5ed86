using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class SpiderManPunkBlockAttackTriggerMessage:TriggerPresentationMessageBase {
        
    }
    /// <summary>
    /// Empty shot type with no messages of its own.
    /// </summary>
    public class SpiderManPunkBlockAttackTriggerShot:TriggerShotBase {
        
    }
}
