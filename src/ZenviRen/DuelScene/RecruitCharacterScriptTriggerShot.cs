using EvtaRel;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// A recruit inside a trigger presentation, with the appear data the trigger gives; kura
    /// plays the appear sound. The shot lasts delayPerSec.
    /// </summary>
    public class RecruitCharacterScriptTriggerShot : RecruitCharacterScriptShotBase
    {
        public RecruitCharacterScriptTriggerShot(EvtaRel.Duel.Duel duel, SlotEnum slotEnum, CardDesc card, CharacterAppear trigger, bool kura, float delayPerSec = 0f)
            : base(duel, slotEnum, card)
        {
            AddRecruitMessages(trigger, kura);
            duration += delayPerSec;
        }
    };
}
