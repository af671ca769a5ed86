using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Declares no members of its own.
	/// </summary>
	public class SquirrelGirlBattleLineAttackTriggerShot : TriggerShotBase
	{
	}
}
