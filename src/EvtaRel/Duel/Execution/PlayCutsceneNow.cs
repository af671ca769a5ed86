/*
 * Like PlayCutscene but without a dialogue key, this record carries the cutscene type, a JSON
 * string and parameters as a serialized execution.
 */
using System;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class PlayCutsceneNow : ExecutionBase
    {
        [JsonProperty]
        public readonly CutsceneType Type;

        [JsonProperty]
        public readonly String JsonString;
        [JsonProperty]
        public readonly String[] Parameters;
        public PlayCutsceneNow(CutsceneType type, String jsonString, String[] parameters) { this.Type = type; this.JsonString = jsonString; this.Parameters = parameters; }
    }
}
