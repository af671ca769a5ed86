/*
 * A player's duel action: Validate checks it against a duel, and Process returns IExecution steps.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public interface IDuelAction
    {
        [JsonProperty]
        PlayerNo playerNo { get; }

        List<IExecution> Process(Duel duel);
        bool Validate(Duel duel);
    }
}
