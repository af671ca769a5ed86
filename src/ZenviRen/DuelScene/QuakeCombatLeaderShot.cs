using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class QuakeCombatLeaderShot : SkillCombatShotBase
    {
		public override float GetHitTiming()
		{
			return Data.Timing["HitStartTime"];
		}
    }
}
