using EvtaRel.Duel.Execution;
using ZenviRen.Animation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
	/// <summary>
	/// 효과 제공자: 퍼니셔
	/// </summary>
	public class PunisherTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
