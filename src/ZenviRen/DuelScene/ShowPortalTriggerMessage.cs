/*
 * Adds the length of the longest merged condition shot, set by the silence trigger shot.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class ShowPortalTriggerMessage : TriggerPresentationMessageBase
	{
		public float ConditionPresentationDuration;
	}
}
