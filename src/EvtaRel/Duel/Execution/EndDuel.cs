/*
 * Ends the duel by passing the winner, the end time and the force-lose flag to
 * DuelCalculator.EndDuel.
 */
using Newtonsoft.Json;
using System;

namespace EvtaRel.Duel.Execution
{

	/// <summary>
	/// 決闘を終えるExecution.
	/// </summary>
	class EndDuel : ExecutionBase
	{
		/// <summary>
		/// 勝利プレイヤー.
		/// </summary>
		[JsonProperty] public readonly PlayerNo Winner;

		/// <summary>
		/// 決闘終了時間.
		/// </summary>
		[JsonProperty] public readonly DateTime DuelEndTime;

		[JsonProperty] public readonly bool IsConcede;

		[JsonProperty] public readonly bool IsForceLose;
	    /// <summary>
	    /// hasToQuit fills IsConcede and endByTimeout fills IsForceLose. IsConcede is only stored;
	    /// Execute does not pass it on.
	    /// </summary>
	    public EndDuel(PlayerNo winner, DateTime duelEndTime, bool hasToQuit, bool endByTimeout = false) { this.Winner = winner; this.DuelEndTime = duelEndTime; this.IsConcede = hasToQuit; this.IsForceLose = endByTimeout; }

		public override void Execute(Duel duel)
		{
			DuelCalculator.EndDuel(duel, Winner, DuelEndTime, IsForceLose);
		}
	}
}
