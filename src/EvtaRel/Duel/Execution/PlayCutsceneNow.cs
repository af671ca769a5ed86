using System;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    /// <summary>
    /// Like PlayCutscene but with no dialogue key.
    /// </summary>
    class PlayCutsceneNow : ExecutionBase
    {
        [JsonProperty]
        public readonly CutsceneType Type;

        [JsonProperty]
        public readonly String JsonString;
        [JsonProperty]
        public readonly String[] Parameters;
    }
}
