/*
 * A melee combat shot with no members of its own; it only forwards its arguments to
 * MeleeCombatShotBase.
 */
using UnityEngine;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    public class CaptainGalleniaCombatShot : MeleeCombatShotBase
    {
        public CaptainGalleniaCombatShot(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

    }
}
