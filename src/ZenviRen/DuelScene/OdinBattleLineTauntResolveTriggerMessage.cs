/*
 * Empty subclass whose type alone marks the taunt-resolve step.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class OdinBattleLineTauntResolveTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
