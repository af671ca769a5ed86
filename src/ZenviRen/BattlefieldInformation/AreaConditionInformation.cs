#nullable enable

namespace ZenviRen.BattlefieldInformation
{
    using System;
    using System.Collections.Generic;
    using EvtaRel;
    using EvtaRel.Duel;

    /// <summary>
    /// Read-only snapshot of one area condition on the battlefield.
    /// </summary>
    public class AreaConditionInformation
    {
        /// <summary>
        /// 조건 유형
        /// </summary>
        public readonly string Type;

        /// <summary>
        /// 발생원 카드 ID
        /// </summary>
        public readonly int SourceCardId;

        /// <summary>
        /// 조건
        /// </summary>
        public readonly int ConditionId;

        /// <summary>
        /// 조건 적용 구역
        /// </summary>
        public readonly List<SlotEnum> Area;

        /// <summary>
        /// 조건 지속 시간
        /// </summary>
        public readonly int? Duration;

        /// <summary>
        /// 경과 한 턴 수
        /// </summary>
        public readonly int ElapsedTurn;

        public AreaConditionInformation(AreaCondition condition)
        {
            Type = condition.GetType().Name;
            SourceCardId = condition.SourceCardId;
            ConditionId = condition.ConditionId;
            Area = new List<SlotEnum>(condition.Area);
            Duration = condition.Duration;
            ElapsedTurn = condition.ElapsedTurn;
        }
    }
}
