/*
 * A range leader shot that schedules a hit prefab on the defender when it is built, and a web
 * message from its projectile step.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class SpiderWebCombatLeaderShot : RangeCombatShotBase
    {
		public SpiderWebCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
		{
			// The Hit prefab plays on the defender at HitStartTime, the same moment GetHitTiming
			// reports.
			messages.Add(data.Timing["HitStartTime"], new PlayTriggerPrefabMessage{Target = defender, Prefab = data.Prefab["Hit"]});
		}

		/// <summary>
		/// The parameter named duration is used as the schedule time. The message aims at the
		/// defender's centre, and pivotName is ignored.
		/// </summary>
		protected override void CreateProjectileMessage(float duration, string pivotName)
		{
			messages.Add(duration, new SpiderWebCombatLeaderMessage { Attacker = Attacker, TargetPosition = Defender.GetCenterPosition(), Data = Data });
		}

        /// <summary>
        /// The hit is read from HitStartTime, matching the prefab scheduled in the constructor.
        /// </summary>
        public override float GetHitTiming()
		{
			return Data.Timing["HitStartTime"];
		}
    }
}
