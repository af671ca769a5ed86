/*
 * Debug holder that pairs an action with a Base64 duel string. Execute is empty, so running it
 * does nothing to the duel.
 */
using EvtaRel.Duel.Action;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
	/// <summary>
	/// デバッグ用の情報
	/// 確認したい任意のActionとDuelを渡して使用
	/// </summary>
	class DebugInfoExecution : ExecutionBase
	{
		[JsonProperty] public readonly IDuelAction Action;
		[JsonProperty] public readonly string Base64DuelString;

		public override void Execute(Duel duel)
		{
		}
	}
}
