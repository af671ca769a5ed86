/*
 * Queues one SetDuelFlagQueue execution built from the flag and value fields. The action is
 * refused in PvP duels and otherwise always accepted; the flag is serialized by its enum name.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class SetDuelFlagQueueScript : DuelActionBase
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public readonly DuelFlag flag;
        
        [JsonProperty]
        public readonly bool value;
        public SetDuelFlagQueueScript(PlayerNo playerNo, bool value) : base(playerNo) { this.value = value; }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new SetDuelFlagQueue(flag, value));
            return executions;
        }
    }
}
