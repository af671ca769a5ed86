using ZenviRen.Data;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// 효과 제공자: 감마선 경고
	/// </summary>
	public class SimpleRandomAttackWithIntervalMessage : TriggerPresentationMessageBase
	{
	   
	}
}
