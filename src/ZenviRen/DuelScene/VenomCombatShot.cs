/*
 * Defines a message holding a source slot and combat data, and a melee shot that adds nothing
 * beyond its base constructor.
 */
using ZenviRen.Data;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class VenomCombatMessage : PresentationMessageBase
    {
        public Slot From;

        public CombatPresentationData Data;
    }
    
    public class VenomCombatShot : MeleeCombatShotBase
    {
        public VenomCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

    }
}
