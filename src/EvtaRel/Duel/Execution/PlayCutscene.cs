/*
 * Bundles what a cutscene needs into one serialized execution record: its type, a dialogue key, a
 * JSON string and a parameter array. No Execute behaviour is defined here.
 */
using System;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class PlayCutscene : ExecutionBase
    {
        [JsonProperty]
        public readonly CutsceneType Type;
        [JsonProperty]
        public readonly String DialogueKey;
        [JsonProperty]
        public readonly String JsonString;
        [JsonProperty]
        public readonly String[] Parameters;
        public PlayCutscene(CutsceneType type, String dialogueKey, String jsonString, String[] parameters) { this.Type = type; this.DialogueKey = dialogueKey; this.JsonString = jsonString; this.Parameters = parameters; }
    }
}
