/*
 * Queues one message that swaps a character between two slots.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class SwapCharacterShot : PresentationShotBase
    {
        public SwapCharacterShot(int startCardId, int endCardId, SlotEnum startSlotEnum, SlotEnum endSlotEnum)
        {
            // The start card id goes into CardID and the end card id into EndCardId. The two slots
            // follow the same start/end order.
            messages.Add(duration, new SwapCharacterMessage()
            {
                CardID = startCardId,
                EndCardId = endCardId,
                StartSlotEnum = startSlotEnum,
                EndSlotEnum = endSlotEnum
            });
        }
    }
}
