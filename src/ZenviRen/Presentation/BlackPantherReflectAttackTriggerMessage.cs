/*
 * Two Black Panther trigger messages: an empty reflection-start one, and an attack one that adds
 * the targeted leaders and the melee attack data.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;

namespace ZenviRen.Presentation
{
    public class BlackPantherReflectAttackTriggerMessage : TriggerPresentationMessageBase
    {
        public System.Collections.Generic.List<Leader> LeaderTargets;

        public MeleeAttack MeleeAttack;
    }

    public class BlackPanterStartReflectionMessage : TriggerPresentationMessageBase
    {
    }
}
