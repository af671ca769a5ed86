/*
 * Counts a notice value down and recruits a stored card into the slot once the count runs out.
 * Adding the condition records ElapsedTurn as ProcessTurn. Each end-turn begin phase after
 * ElapsedTurn advances updates ProcessTurn. On the owning player's turn, it also publishes the
 * remaining count and recruits when that count reaches zero or below. The recruit's executions are
 * produced immediately and appended to the same list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Action;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public partial class NoticeSlotCondition : SlotCondition
    {
        private readonly CardDesc card;
        private readonly RecruitOption option;
        private readonly int noticeValue;
        private readonly PlayerNo playerNo;
        public NoticeSlotCondition(int sourceId, int conditionId, int noticeValue, CardDesc card, RecruitOption option, PlayerNo playerNo) : base(sourceId, conditionId, null) { this.noticeValue = noticeValue; this.card = card; this.option = option; this.playerNo = playerNo; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Add));
            executions.Add(new SetSlotConditionProcessTurn(slotEnum, this.ConditionId, this.ElapsedTurn));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessEndTurnBeginPhase(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            if (this.ProcessTurn.HasValue && this.ProcessTurn.Value < this.ElapsedTurn)
            {
                executions.Add(new SetSlotConditionProcessTurn(slotEnum, this.ConditionId, this.ElapsedTurn));
                // When the duel has a wave numbered 0 and both ElapsedTurn and WaveTurn are 0,
                // only the ProcessTurn update is returned.
                if (duel.Wave != null && duel.Wave.No == 0 && this.ElapsedTurn == 0 && duel.WaveTurn == 0) return executions;
                // 召喚を実行する時のプレイヤーのnoticeCountだけ減らす
                if (duel.TurnSide == this.playerNo)
                {
                    // Integer division means ElapsedTurn 4 or 5 both give 2. With noticeValue 3,
                    // the count reaches 1 at turn 4 and 0 at turn 6.
                    int updateCountFromDamage = this.ElapsedTurn / 2; // 2ターンで1カウント
                    int remainingNoticeCount = this.noticeValue - updateCountFromDamage;
                    // The count sent is recomputed from noticeValue each time, not decremented
                    // from a previous value.
                    executions.Add(new UpdateNoticeCount(this.playerNo, slotEnum, this.ConditionId, remainingNoticeCount, null, null));
                    // Any value at or below zero triggers the recruit, so a negative count also
                    // qualifies.
                    if (remainingNoticeCount <= 0)
                    {
                        // 召喚
                        var recruitAction = new DuelActionRecruitCharacterScript(this.playerNo, slotEnum, this.card.Name, true, this.option, false, 1);
                        // The recruit action runs against the current duel state right away, and
                        // its executions follow the count update.
                        executions.AddRange(recruitAction.Process(duel));
                    }
                }
            }
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            NoticeSlotCondition clone = new NoticeSlotCondition(this.SourceId, this.ConditionId, this.noticeValue, this.card, this.option, this.playerNo);
            clone.ElapsedTurn = this.ElapsedTurn;
            // Copying ElapsedTurn and ProcessTurn lets the clone resume the countdown at the same
            // point.
            clone.ProcessTurn = this.ProcessTurn;
            return clone;
        }
    }
}
