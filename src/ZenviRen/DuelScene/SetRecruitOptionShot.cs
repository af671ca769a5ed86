/*
 * Queues one message that carries the slot, the recruit option and the character flag exactly as
 * passed. The constructor does not change duration.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
    class SetRecruitOptionShot : PresentationShotBase
    {
        public SetRecruitOptionShot(SlotEnum slotEnum_, EvtaRel.Duel.RecruitOption option_, bool isCharacter_)
        {
            messages.Add(duration, new SetRecruitOptionMessage()
            {
                EnumSlot = slotEnum_,
                Option = option_,
                isCharacter = isCharacter_
            });
        }
    }
}
