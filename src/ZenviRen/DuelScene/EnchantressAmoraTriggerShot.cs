/*
 * Builds the EnchantressAmora trigger shot: the start effect and a message with the card
 * transforms and board are queued together.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Presentation;
using UnityEngine;
using EvtaRel;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
    public class EnchantressAmoraTriggerShot : TriggerShotBase
    {
        public EnchantressAmoraTriggerShot(
            TriggerPresentationData trigger,
            Slot from,
            List<Transform> cardList,
            BattlefieldBoard battlefieldBoard)
        {

            var timings = trigger.TriggerTiming;

            this.messages.Add(this.duration, new TriggerStartEffect() { From = from, Trigger = trigger });
            this.messages.Add(this.duration, new EnchantressAmoraTriggerMessage() { From = from, Trigger = trigger, TargetCards = cardList,BattlefieldBoard = battlefieldBoard});
            // Only CardDiscardStartTime counts toward the length; the effect adds no further time
            // here.
            duration += timings["CardDiscardStartTime"];
        }
    }
}
