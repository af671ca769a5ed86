/*
 * Empty subclass whose type alone marks the Man-Ape trigger step.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class ManApeTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
