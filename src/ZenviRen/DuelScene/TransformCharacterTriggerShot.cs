using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class TransformCharacterTriggerMessage:PresentationMessageBase {
        public CardDesc CardDesc;
        public int Attack;
        public int Hp;
    }
    
    /// <summary>
    /// Empty shot; its message carries the new card desc, attack and hp.
    /// </summary>
    public class TransformCharacterTriggerShot:PresentationShotBase {
        
    }
}
