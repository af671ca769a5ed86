/*
 * A melee combat shot that adds nothing to MeleeCombatShotBase. SurturCombatShot builds on it.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class SlashCombatShot : MeleeCombatShotBase
	{
		public SlashCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
		}

	}
}
