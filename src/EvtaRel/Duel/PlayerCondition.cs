using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
	/// <summary>
	/// 플레이어 컨디션
	/// </summary>
	public abstract class PlayerCondition : System.ICloneable
	{
        /// <summary>
        /// 근원지 id
        /// </summary>
        public int SourceId { get; private set; }

        /// <summary>
        /// ID
        /// </summary>
        public int ConditionId { get; private set; }

        /// <summary>
        /// 유효 시간
        /// </summary>
        public int? Duration { get; private set; }

        /// <summary>
        /// 경과 시간
        /// </summary>
        public int ElapsedTurn { get; set; }

		/// <summary>
		/// Subclasses return a copy so a condition can be duplicated without sharing its mutable
		/// ElapsedTurn between holders.
		/// </summary>
		public abstract object Clone();

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected PlayerCondition(int sourceId, int conditionId, int? duration)
		{
			this.SourceId = sourceId;
            this.ConditionId = conditionId;
            // A null Duration means the condition has no turn limit.
            this.Duration = duration;
		}

        /// <summary>
        /// 컨디션을 설정하려 할 때 수행되는 함수
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual List<IExecution> ProcessAddCondition(Duel duel, Player player)
		{
			// Default adds no side actions; subclasses override to return the actions that run
			// when the condition is set.
			return new List<IExecution>();
		}

        /// <summary>
        /// 턴 종료 시 수행되는 함수
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual List<IExecution> ProcessEndTurnBeginPhase(Duel duel, Player player)
		{
			// Returns a new empty list on each call, so callers may append to the result.
			return new List<IExecution>();
		}

        /// <summary>
        /// 컨디션을 해제하려 할 때 수행하는 함수
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public virtual List<IExecution> ProcessRemoveCondition(Duel duel, Player player)
		{
			// Default removal triggers nothing; override to return the actions that undo this
			// condition's effect.
			return new List<IExecution>();
		}

	}
}
