/*
 * Empty subclass whose type alone marks Odin's taunt step.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class OdinBattleLineTauntTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
