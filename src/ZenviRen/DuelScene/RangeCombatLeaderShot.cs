/*
 * A range combat shot used for leaders that adds nothing to RangeCombatShotBase.
 */
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class RangeCombatLeaderShot : RangeCombatShotBase
    {
		public RangeCombatLeaderShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
		}

    }
}
