/*
 * Base type for a condition that covers an area of board slots and reacts to duel events. Each
 * Process method is a hook that returns a list of executions for the caller to run. Every hook
 * here returns an empty list, so a plain instance does nothing except answer IsInside from its
 * Area list. Subclasses override the hooks they need. The JSON attributes let the fields
 * round-trip through Newtonsoft.Json, with slot names written as strings.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel
{
    public class AreaCondition : ICloneable
    {
        [JsonProperty] public readonly int SourceCardId;

        [JsonProperty] public readonly int ConditionId;

        /// <summary>
        /// ItemConverterType makes each SlotEnum in the list serialize as its name rather than its
        /// number.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public readonly List<SlotEnum> Area;

        [JsonProperty]
        public readonly int? Duration;

        /// <summary>
        /// Starts at 0 in the constructor; Clone carries the current value over to the copy.
        /// </summary>
        public int ElapsedTurn { get; set; }

        [JsonProperty]
        public List<int> EffectCardList { get; set; }

        [JsonConstructor]
        public AreaCondition(int sourceCardId, int conditionId, List<SlotEnum> area, int? duration)
        {
            this.SourceCardId = sourceCardId;
            this.ConditionId = conditionId;
            this.Area = area;
            this.Duration = duration;
            this.ElapsedTurn = 0;
            this.EffectCardList = new List<int>();
        }

        /// <summary>
        /// コンディションのステータス追加処理
        /// </summary>
        /// <returns>処理リスト</returns>
        public virtual List<IExecution> ProcessAddCondition(Duel duel)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// キャラクターの移動処理
        /// </summary>
        public virtual List<IExecution> ProcessCharacterMove(Duel duel, int targetId, SlotEnum afterSlotEnum)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// キャラクター配置処理
        /// </summary>
        /// <returns>処理内容</returns>
        public virtual List<IExecution> ProcessCharacterEnter(Duel duel, int targetId)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// キャラクター退場処理
        /// </summary>
        /// <returns>処理内容</returns>
        public virtual List<IExecution> ProcessCharacterLeave(Duel duel, int targetId)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// 毎ターン開始時の処理
        /// </summary>
        /// <returns>処理内容</returns>
        public virtual List<IExecution> ProcessTurnBeginPhase(Duel duel)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// 指定したスロットは範囲内か
        /// </summary>
        public virtual bool IsInside(Duel duel, Slot sourceSlot, Slot slot, int targetCardId)
        {
            // Only the target slot's SlotEnum is checked against Area; the duel, the source slot
            // and the card id are ignored here, though overrides use them.
            return Area.Contains(slot.SlotEnum);
        }

        /// <summary>
        /// コンディションのステータス解除処理
        /// </summary>
        /// <returns>処理リスト</returns>
        public virtual List<IExecution> ProcessRemoveCondition(Duel duel)
        {
            return new List<IExecution>();
        }

        /// <summary>
        /// コンディションの発動条件解除処理
        /// </summary>
        /// <returns>処理リスト</returns>
        public virtual List<IExecution> ProcessRemoveTriggerCondition(Duel duel)
        {
            return new List<IExecution>();
        }

        public virtual object Clone()
        {
            // The copy receives the same Area list reference, so original and copy share it, and
            // the constructor gives the copy a new empty EffectCardList; only ElapsedTurn is
            // carried over beyond the constructor arguments.
            AreaCondition newCondition = new AreaCondition(SourceCardId, ConditionId, Area, Duration);
            newCondition.ElapsedTurn = ElapsedTurn;
            return newCondition;
        }
    }
}
