using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ZenviRen.Data;
namespace ZenviRen.DuelScene
{
	/// <summary>
	/// 효과: 슬롯 해체
	/// 슬롯해체 : 대상 캐릭터 제외 다른 슬롯을 빈 슬롯으로 변경한다. 이 효과에 의한 슬롯 이동은 페이즈 이동에 의한 슬롯 이동으로 취급되지 않고, 승리 조건을 판정하지 않는다.
    /// 남은 슬롯이 3개 미만이면 없음
	/// </summary>
	public class KickedOutSlotTriggeMessage : TriggerPresentationMessageBase
	{
	}
}
