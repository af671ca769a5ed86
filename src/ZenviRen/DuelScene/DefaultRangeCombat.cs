/*
 * Range combat shot that passes its data, attacker and defender to the base and adds nothing.
 */
using UnityEngine;

using ZenviRen.DuelScene;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class DefaultRangeCombat : RangeCombatShotBase
    {
        public DefaultRangeCombat(ZenviRen.Data.CombatPresentationData data, CombatTargetData attacker, CombatTargetData defender)
            : base(data, attacker, defender)
        {
        }

    }
}
