/*
 * A skill combat shot that schedules one extra leader message at construction and reports its hit
 * at the absorb start time.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using ZenviRen.UI;

namespace ZenviRen.DuelScene
{
	public class EricBrooksCombatLeaderShot : SkillCombatShotBase
    {
        public EricBrooksCombatLeaderShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender) : base(data, attacker, defender)
        {
            // The message is keyed on the inherited duration value, not on a timing entry. It
            // fills in From, TargetLeader and Data only.
            messages.Add(duration, new EricBrooksCombatLeaderMessage { From = attacker.GetSlot(), TargetLeader = defender.GetLeader(), Data = data});
        }
        /// <summary>
        /// The hit is reported when absorbing begins, at AbsorbStartTime, not at HitStartTime.
        /// </summary>
        public override float GetHitTiming()
		{
			return Data.Timing["AbsorbStartTime"];
		}
    }
}
