/*
 * A range leader shot that fires two projectiles, from the left and then the right pivot, at the
 * defender's centre.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class YellowJacketCombatLeaderShot : RangeCombatShotBase
    {
		public YellowJacketCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
			: base(data, attacker, defender)
		{
		}

        /// <summary>
        /// The pivotName argument is ignored because each shot names its own pivot prefab.
        /// </summary>
        protected override void CreateProjectileMessage(float fireTiming, string pivotName)
        {
		    messages.Add(fireTiming, new FireCombatProjectileMessage{Attacker = Attacker, TargetPosition = Defender.GetCenterPosition(), ProjectileData = Data.ProjectileData, Pivot = Data.Prefab["LeftPivot"]});
		    // The second shot is offset by SecondShootDelay. For example, a fireTiming of 1.0 and
		    // a delay of 0.2 fire the right shot at 1.2. A delay of zero puts both shots at the
		    // same time.
		    messages.Add(fireTiming + Data.Timing["SecondShootDelay"], new FireCombatProjectileMessage{Attacker = Attacker, TargetPosition = Defender.GetCenterPosition(), ProjectileData = Data.ProjectileData, Pivot = Data.Prefab["RightPivot"]});
        }
    }
}
