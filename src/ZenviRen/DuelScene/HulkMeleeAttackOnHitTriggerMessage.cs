/*
 * Empty subclass whose type alone marks the Hulk melee hit moment.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class HulkMeleeAttackOnHitTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
