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
    /// Empty shot type; its message carries the origin and target names.
    /// </summary>
    public class CallHulkbusterArmorTriggerShot:TriggerShotBase {
        
    }
}
