/*
 * Holds the per-slot combat results of a pincer attack as one serialized execution, storing the
 * given list reference, with no Execute override here.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class PincerAttack : ExecutionBase
    {
        [JsonProperty]
        public readonly List<CombatPerSlotCharacterResult> AttackResults;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public PincerAttack(
            List<CombatPerSlotCharacterResult> attackResults)
        {
            AttackResults = attackResults;
        }
    }
}
