/*
 * First Aid trigger's presentation message; declares no members beyond its base.
 */
using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Animation;

namespace ZenviRen.DuelScene
{
	public class FirstAidTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
