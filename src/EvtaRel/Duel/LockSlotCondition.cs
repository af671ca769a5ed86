/*
 * Locks a slot and blocks moves into it while the condition lasts. On add, it sets the LockedSlot
 * and DisableMoveTo flags and registers its id with UpdateSlotLock. On remove, it clears both
 * flags and unregisters the id. Add and remove each queue a trigger first, then the two flag
 * changes, then the lock update. Recovery only re-registers the id.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public class LockSlotCondition : SlotCondition
    {
        /// <summary>
        /// The duration is kept here as well as in the base so that Clone can rebuild an instance
        /// with the same length.
        /// </summary>
        private readonly int duration;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LockSlotCondition(int sourceId, int conditionId, int duration) : base(sourceId, conditionId, duration, ConditionType.Normal)
        {
            this.duration = duration;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessAddCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Add));
            // Lock属性の付与
            executions.Add(new SetSlotFlag(slotEnum, SlotFlag.LockedSlot, true));
            // 移動処理を無効化
            executions.Add(new SetSlotFlag(slotEnum, SlotFlag.DisableMoveTo, true));
            // 時限付与されている複数のLockConditionの整合性を取る ※重複管理
            executions.Add(new UpdateSlotLock(slotEnum, this.ConditionId, true));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessRemoveCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            // The trigger uses the Remove status, so listeners can tell unlocking apart from
            // locking.
            executions.Add(ConditionFactory.CreateConditionTriggerExecution(duel, this.SourceId, this.ConditionId, slotEnum, ConditionStatus.Remove));
            // Lock属性の解除
            executions.Add(new SetSlotFlag(slotEnum, SlotFlag.LockedSlot, false));
            // 移動処理を無効から有効化
            executions.Add(new SetSlotFlag(slotEnum, SlotFlag.DisableMoveTo, false));
            // 時限付与されている複数のLockConditionの整合性を取る ※重複管理
            executions.Add(new UpdateSlotLock(slotEnum, this.ConditionId, false));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IExecution> ProcessRecoverCondition(Duel duel, SlotEnum slotEnum)
        {
            var executions = new List<IExecution>();
            // Recovery emits no trigger and does not set the slot flags again. It only
            // re-registers this condition id with UpdateSlotLock.
            executions.Add(new UpdateSlotLock(slotEnum, this.ConditionId, true));
            return executions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override object Clone()
        {
            // Only ElapsedTurn is copied onto the clone. ProcessTurn keeps whatever the base
            // constructor gives it.
            var clone = new LockSlotCondition(this.SourceId, this.ConditionId, this.duration);
            clone.ElapsedTurn = this.ElapsedTurn;
            return clone;
        }
    }
}
