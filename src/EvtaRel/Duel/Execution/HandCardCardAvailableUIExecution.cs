/*
 * Describes a hand-card UI execution of the CardAvailable kind, linking a source card id and name
 * to a target card id with an add flag. The constructor fixes the trigger type, so callers supply
 * only the ids, name and flag.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class HandCardCardAvailableUIExecution : HandCardUIExecution
    {
        /// <summary>
        /// JsonConstructor makes Json.NET rebuild the record through this constructor, matching
        /// JSON property names to its parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public HandCardCardAvailableUIExecution(
            int sourceCardId,
            string sourceCardName,
            int targetCardId,
            bool isAdd)
            : base(sourceCardId, sourceCardName, UITriggerExecutionType.CardAvailable, targetCardId, isAdd)
        {
        }

        /// <summary>
        /// Compares source id, source name and target id in that order and returns false at the
        /// first mismatch; the add flag is not compared, so two records that differ only in it
        /// count as the same.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsSameExecution(HandCardCardAvailableUIExecution targetExecution)
        {
            if (SourceCardId != targetExecution.SourceCardId)
            {
                return false;
            }
            if (SourceCardName != targetExecution.SourceCardName)
            {
                return false;
            }
            if (TargetCardId != targetExecution.TargetCardId)
            {
                return false;
            }
            return true;
        }

    }
}
