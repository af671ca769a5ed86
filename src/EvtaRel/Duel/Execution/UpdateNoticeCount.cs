/*
 * Applies a slot notice countdown update. When a card is attached, the slot is blocked for
 * recruiting and moving, and the condition id is recorded on the wave. When the count is zero,
 * both blocks and the slot condition are lifted and the id is dropped from the wave; if the
 * notice's player is not the local player, the wave is also flagged for a notice recruit turn and
 * the slot is noted. Both branches can run in one call.
 */
#pragma warning disable 0169

using UnityEngine;
using Slot = EvtaRel.Duel.Slot;
using SlotFlag = EvtaRel.Duel.SlotFlag;
using Melvezo;

namespace EvtaRel.Duel.Execution
{
    partial class UpdateNoticeCount : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            // A card paired with a zero count adds the flags and then removes them further down,
            // so the slot ends up unblocked.
            if (this.Card != null)
            {
                Slot slot = duel.Battlefield.GetSlot(this.SlotEnum);
                slot.Flags.AddIfNotExist(SlotFlag.DisableRecruit);
                slot.Flags.AddIfNotExist(SlotFlag.DisableMoveTo);

                if (duel.Wave != null)
                {
                    duel.Wave.SlotConditionID.AddIfNotExist(this.ConditionID);
                }
            }

            // Only a zero count releases the slot; a nonzero count with no card changes nothing.
            if (this.NoticeCount == 0)
            {
                Slot slot = duel.Battlefield.GetSlot(this.SlotEnum);
                slot.Flags.Remove(SlotFlag.DisableRecruit);
                slot.Flags.Remove(SlotFlag.DisableMoveTo);
                    
                slot.RemoveSlotCondition(this.ConditionID);
                if (duel.Wave != null)
                {
                    // Compared against duel.MyPlayerNo, so only notices of the other player set
                    // the recruit-turn flag and record the slot.
                    if (this.PlayerNo != duel.MyPlayerNo)
                    {
                        duel.Wave.IsNoticeRecruitTurn = true;
                        duel.Wave.NoticeSlotSet.AddIfNotExist(this.SlotEnum);
                    }

                    duel.Wave.SlotConditionID.Remove(this.ConditionID);
                }
            }
        }

        [Newtonsoft.Json.JsonProperty]
        public readonly SlotEnum SlotEnum;

        [Newtonsoft.Json.JsonProperty]
        public readonly int ConditionID;

        [Newtonsoft.Json.JsonProperty]
        public readonly int NoticeCount;

        [Newtonsoft.Json.JsonProperty]
        public readonly CardDesc Card;

        [Newtonsoft.Json.JsonProperty]
        public readonly PlayerNo PlayerNo;

        [Newtonsoft.Json.JsonProperty]
        public readonly RecruitOption Option;
        public UpdateNoticeCount(PlayerNo playerNo, SlotEnum slotEnum, int conditionID, int noticeCount = 0, CardDesc card = null, RecruitOption option = null) { this.PlayerNo = playerNo; this.SlotEnum = slotEnum; this.ConditionID = conditionID; this.NoticeCount = noticeCount; this.Card = card; this.Option = option; }
    }
}
