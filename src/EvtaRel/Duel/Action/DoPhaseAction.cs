/*
 * Action that is valid only on the acting player's own turn and only in the phase given at
 * construction. Processing it yields no executions, so the phase stays where it is.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
	public class DoPhaseAction : DuelActionBase
	{
		private readonly Phase phase;

		public DoPhaseAction( PlayerNo playerNo, Phase phase) : base(playerNo)
		{
			this.phase = phase;
		}

		public override bool Validate( Duel duel )
		{
			// 내 턴이랑 다른지?
			if (duel.TurnSide != this.playerNo)
			{
				return false;
			}

			// 액션을 사용할 수 있는 페이즈냐?
			if (duel.Phase != this.phase)
			{
				return false;
			}

			return true;
		}

		public override List<IExecution> Process( Duel duel)
		{
			// 기본적으로 페이즈는 넘어가지 않는다.
			return new List<IExecution>();
		}
	}
 }
