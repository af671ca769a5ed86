/*
 * Empty subclass whose type alone marks the battle-line break step.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class NovaBreakBattleLineTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
