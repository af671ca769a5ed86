/*
 * Stores a recruit option for one card name on the AI player given by aiPlayerNo, which may differ
 * from the acting playerNo, through one SetAIRecruitOption execution. The action is refused in PvP
 * duels and otherwise always accepted. The option is passed on unchecked.
 */
#nullable enable
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class SetAIRecruitOptionScript : DuelActionBase
    {
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        private readonly PlayerNo aiPlayerNo;

        [JsonProperty]
        private readonly string cardName;
        
        [JsonProperty]
        private readonly RecruitOption option;
        public SetAIRecruitOptionScript(PlayerNo playerNo, PlayerNo aiPlayerNo, string cardName, RecruitOption option) : base(playerNo) { this.aiPlayerNo = aiPlayerNo; this.cardName = cardName; this.option = option; }
        
        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new SetAIRecruitOption(aiPlayerNo, cardName, option));
            return executions;
        }
    }
}
