/*
 * Queues one message that applies a floor effect to a list of slots.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using System.Collections.Generic;

namespace ZenviRen.DuelScene
{
    class SetSlotEffectShot : PresentationShotBase
    {
        public SetSlotEffectShot(List<SlotEnum> slotEnums, SlotFloorEffect slotFloorEffect)
        {
            // The list reference is stored, not copied, so any later change the caller makes shows
            // in the message.
            messages.Add(duration, new SetSlotEffectMessage()
            {
                TargetSlots = slotEnums,
                FloorEffect = slotFloorEffect
            });
        }
    }
}
