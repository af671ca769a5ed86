using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Uses the melee base as it stands; SurturCombatShot builds on it.
	/// </summary>
	public class SlashCombatShot : MeleeCombatShotBase
	{
	}
}
