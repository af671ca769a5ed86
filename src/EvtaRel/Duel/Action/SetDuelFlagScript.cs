/*
 * Sets the given DuelFlag to the given value through one SetDuelFlag execution. The action is
 * refused in PvP duels and otherwise always accepted; StringEnumConverter writes the flag by its
 * enum name.
 */
#nullable enable

using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Action
{
    public class SetDuelFlagScript : DuelActionBase
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public readonly DuelFlag flag;
        
        [JsonProperty]
        public readonly bool value;
        public SetDuelFlagScript(PlayerNo playerNo, DuelFlag flag, bool value) : base(playerNo) { this.flag = flag; this.value = value; }

        public override bool Validate(Duel duel)
        {
            return !duel.DuelType.IsPvp();
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new SetDuelFlag(flag, value));
            return executions;
        }
    }
}
