/*
 * A combat shot built on DefaultMeleeCombat rather than MeleeCombatShotBase, and it adds nothing
 * further.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class ClawCombatShot : DefaultMeleeCombat
	{
		public ClawCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
		}

	}
}
