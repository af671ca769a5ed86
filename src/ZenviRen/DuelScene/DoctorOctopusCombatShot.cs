using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Uses the melee base as it stands, with no changes.
	/// </summary>
	public class DoctorOctopusCombatShot : MeleeCombatShotBase
	{
		/// <summary>
		/// The melee attack plus the tentacle message, which needs to know the local player's side.
		/// </summary>
		public DoctorOctopusCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender, EvtaRel.PlayerNo myPlayerNo)
			: base(data, attacker, defender)
		{
			messages.Add(0f, new DoctorOctopusCombatMessage { From = attacker.GetSlot(), Data = data, Defender = defender, MyPlayerNo = myPlayerNo });
		}
	}
}
