using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel.Execution;
using UnityEngine;

namespace ZenviRen.DuelScene {
    public class TransformCharacterTriggerMessage:PresentationMessageBase {
        public Slot From;

        public CardDesc CardDesc;
        public int Attack;
        public int Hp;
    }
    
    /// <summary>
    /// Its message carries the new card desc, attack and hp.
    /// </summary>
    public class TransformCharacterTriggerShot:PresentationShotBase {
        /// <summary>
        /// The character in the slot becomes the new card, shown with its modified attack and hp.
        /// </summary>
        public TransformCharacterTriggerShot(Slot from, CardDesc cardDesc, int attack, int modifiedAttack, int hp, int modifiedHp) {
            messages.Add(duration, new TransformCharacterTriggerMessage { From = from, CardDesc = cardDesc, Attack = modifiedAttack, Hp = modifiedHp });
        }
    }
}
