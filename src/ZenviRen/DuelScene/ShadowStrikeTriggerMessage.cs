using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class ShadowStrikeTriggerMessage : PresentationMessageBase
	{
		public TriggerPresentationData Trigger;
	}
}
