/*
 * Records a hand-card cost change for the UI: the source card id and name, the card whose cost
 * changes, how the cost is modified and by how much, passed to the base with the Cost trigger
 * type.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Execution
{
    public class HandCardCostUIExecution : HandCardUIExecution
    {
        /// <summary>
        /// StringEnumConverter writes the enum member's name instead of its number.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public readonly HandCardCostModifyType ModifyType;
        [JsonProperty]
        public readonly int ChangeValue;
        /// <summary>
        /// changedCost defaults to true and fills the base's add flag.
        /// </summary>
        public HandCardCostUIExecution(int conditionSourceCardId, string conditionSourceCharaName, int changeTargetCardId, HandCardCostModifyType handCardCostModifyType, int value, bool changedCost = true)
            : base(conditionSourceCardId, conditionSourceCharaName, UITriggerExecutionType.Cost, changeTargetCardId, changedCost) { ModifyType = handCardCostModifyType; ChangeValue = value; }
    }

}
