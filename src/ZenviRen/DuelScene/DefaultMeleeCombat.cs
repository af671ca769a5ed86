/*
 * Melee combat shot that passes its data, attacker and defender to the base class and changes
 * nothing else.
 */
using UnityEngine;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class DefaultMeleeCombat : MeleeCombatShotBase
    {
        public DefaultMeleeCombat(CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

    }
}
