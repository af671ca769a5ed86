/*
 * Debug action that switches the player named by aiPlayerNo to the given AIMode through one SetAI
 * execution. Validate depends only on IsDebugUsable, so the duel type plays no part, and
 * aiPlayerNo may differ from the acting playerNo.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class SetAIScript : DuelActionBase
    {
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly AIMode aiMode;
        
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly PlayerNo aiPlayerNo;
        public SetAIScript(PlayerNo playerNo, PlayerNo aiPlayerNo, AIMode aiMode) : base(playerNo) { this.aiPlayerNo = aiPlayerNo; this.aiMode = aiMode; }
        
        public override bool Validate(Duel duel)
        {
            return duel.IsDebugUsable;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new SetAI(aiPlayerNo, aiMode));
            return executions;
        }
    }
}
