/*
 * Surrender action that is valid for any player at any time. Its only execution is an EndDuel
 * naming the opposite player and stamped with the current UTC time.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
	public class DuelActionGiveUpDuel : DuelActionBase
	{
		public DuelActionGiveUpDuel( PlayerNo playerNo ) : base(playerNo)
		{
		}

		public override bool Validate( Duel duel )
		{
			return true;
		}

		public override List<IExecution> Process( Duel duel)
		{
			var executions = new List<IExecution>();

			var otherPlayerNo = this.playerNo.GetOppositePlayerNo();
			executions.Add(new EndDuel(otherPlayerNo, DateTime.UtcNow, true, false));

			return executions;
		}
	}
 }
