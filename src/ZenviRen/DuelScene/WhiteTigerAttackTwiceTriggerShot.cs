using ZenviRen.Presentation;
using EvtaRel;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// Declares no constructor or messages of its own, so it adds nothing beyond the base shot.
	/// </summary>
	public class WhiteTigerAttackTwiceTriggerShot : TriggerShotBase
	{

	}
}
