/*
 * Carries the trigger data and the center card's holder object.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class ShadowStrikeTriggerMessage : PresentationMessageBase
	{
        public Slot From;
        public UnityEngine.GameObject CardHolder;

		public TriggerPresentationData Trigger;
	}
}
