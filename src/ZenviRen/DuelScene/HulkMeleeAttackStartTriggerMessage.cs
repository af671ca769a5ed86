/*
 * Empty subclass whose type alone marks the Hulk melee attack start.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class HulkMeleeAttackStartTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
