/*
 * Marks the current wave as ended if one exists, and otherwise does nothing. The stored wave
 * number and winner flag are not read by Execute.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	public class EndWave : ExecutionBase
	{
		[JsonProperty]
		public readonly Wave.Number WaveNumber;
		[JsonProperty]
		public readonly bool IsWinner;
		public EndWave(Wave.Number waveNumber, bool isWinner) { this.WaveNumber = waveNumber; this.IsWinner = isWinner; }

		public override void Execute(Duel duel)
		{
			if (duel.Wave != null)
			{
				duel.Wave.IsEndWave = true;
			}
		}
	}
}
