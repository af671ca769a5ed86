using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;
using Sound;

namespace ZenviRen.DuelScene
{
    public class SpotCombatCharacterShot : MeleeCombatShotBase
    {
		/// <summary>
		/// Overrides the melee hit timing with HitStartTime.
		/// </summary>
		public override float GetHitTiming()
		{
			return Data.Timing["HitStartTime"];
		}
    }
}
