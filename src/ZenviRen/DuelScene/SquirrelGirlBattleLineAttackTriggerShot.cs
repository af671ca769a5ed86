using ZenviRen.Data;
using ZenviRen.Presentation;
using EvtaRel.Duel;
using EvtaRel.Duel.Component;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Declares no members of its own.
	/// </summary>
	public class SquirrelGirlBattleLineAttackTriggerShot : TriggerShotBase
	{
	}
}
