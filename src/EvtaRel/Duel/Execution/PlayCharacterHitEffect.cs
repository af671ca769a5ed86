/*
 * Carries the list of targets for a character's hit effect as a serialized execution, storing the
 * given list reference unchanged.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class PlayCharacterHitEffect : ExecutionBase
    {
        [JsonProperty]
        public readonly List<TargetInfo> Targets;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PlayCharacterHitEffect(
            List<TargetInfo> targets)
        {
            Targets = targets;
        }
    }
}
