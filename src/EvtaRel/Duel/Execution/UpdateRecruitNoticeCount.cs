/*
 * A narrower notice update for recruiting. When the count is zero it lifts only the recruit block
 * and the slot condition, leaving the move block and the wave alone, and the attached card is not
 * read. A nonzero count changes nothing.
 */
using UnityEngine;
using Slot = EvtaRel.Duel.Slot;
using SlotFlag = EvtaRel.Duel.SlotFlag;
using SlotCondition = EvtaRel.Duel.SlotCondition;

namespace EvtaRel.Duel.Execution
{
    class UpdateRecruitNoticeCount : UpdateNoticeCount
    {
        [Newtonsoft.Json.JsonConstructor]
        public UpdateRecruitNoticeCount(PlayerNo playerNo, SlotEnum slotEnum, int conditionID, int noticeCount, CardDesc card)
            : base(playerNo, slotEnum, conditionID, noticeCount, card, null)
        {
        }

        public override void Execute(Duel duel)
        {
            Slot slot;
            if (this.NoticeCount == 0)
            {
                slot = duel.Battlefield.GetSlot(this.SlotEnum);
                slot.Flags.Remove(SlotFlag.DisableRecruit);
                
                slot.RemoveSlotCondition(this.ConditionID);
            }
        }
    }
}
