/*
 * Phalanx Virus trigger's presentation message; declares no members beyond its base.
 */
using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Animation;
using DG.Tweening;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	public class PhalanxVirusTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
