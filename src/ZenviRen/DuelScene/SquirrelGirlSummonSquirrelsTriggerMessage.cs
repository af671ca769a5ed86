/*
 * Empty subclass whose type alone marks the squirrel summon step.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
	public class SquirrelGirlSummonSquirrelsTriggerMessage : TriggerPresentationMessageBase
	{
	}
}
