/*
 * Records a hand-card trigger change for the UI, built on the base with the Trigger type plus the
 * kind of trigger modification; RemoveCardTrigger attaches such a record to a card's UI execution
 * list.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class HandCardTriggerUIExecution : HandCardUIExecution
    {
        /// <summary>
        /// With no StringEnumConverter here, Json.NET writes this enum as its numeric value by
        /// default.
        /// </summary>
        [JsonProperty]
        public readonly HandCardTriggerModifyType TriggerModifyType;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public HandCardTriggerUIExecution(
            int sourceCardId,
            string sourceCardName,
            int targetCardId,
            HandCardTriggerModifyType triggerModifyType,
            bool isAdd)
            : base(sourceCardId, sourceCardName, UITriggerExecutionType.Trigger, targetCardId, isAdd)
        {
            this.TriggerModifyType = triggerModifyType;
        }
    }
}
