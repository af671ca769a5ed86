using UnityEngine;
using UnityEngine.UI;
using EvtaRel.Duel.Execution;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Animation;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// 효과: 토르와 로키
	/// 아스가르드 허브: 토르와 로키의 공격력이 한번만 2배가 된다.
	/// </summary>
	public class AsgardianHerbsTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
