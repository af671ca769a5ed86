using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Animation;
using DG.Tweening;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// 죽음으로 가는 안내자
	/// </summary>
	public class GuideToTheAfterlifeTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
