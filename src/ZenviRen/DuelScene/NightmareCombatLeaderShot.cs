/*
 * A range leader shot that schedules no projectile message of its own and reports its hit at
 * HitStartTime.
 */
using UnityEngine;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class NightmareCombatLeaderShot : RangeCombatShotBase
    {
        public NightmareCombatLeaderShot(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

	    /// <summary>
	    /// The empty override stops the shot from adding any projectile message, whatever the base
	    /// would pass in.
	    /// </summary>
	    protected override void CreateProjectileMessage(float startTime, string pivotName)
	    {
	    }

	    /// <summary>
	    /// The hit moment is the HitStartTime entry, because no projectile flight time feeds into
	    /// it.
	    /// </summary>
	    public override float GetHitTiming()
	    {
		    return Data.Timing["HitStartTime"];
	    }
    }
}
