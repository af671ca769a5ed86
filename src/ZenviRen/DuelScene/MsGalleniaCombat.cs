/*
 * A melee combat shot with no members beyond a constructor that forwards to MeleeCombatShotBase.
 */
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class MsGalleniaCombat : MeleeCombatShotBase
	{
		public MsGalleniaCombat(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
		}

	}
}
