/*
 * Plays a cutscene whose type and JSON script are supplied directly, outside PvP. Unlike the
 * key-based actions, it does no lookup in duel.Dialogues and forwards all four values to
 * PlayCutscene as given.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class PlayCutsceneScript : DuelActionBase
    {
        [JsonProperty]
        public string dialogueKey { get; private set; } = "";

        [JsonProperty]
        readonly CutsceneType type;

        /// <summary>
        /// Public and mutable, so code holding the action can replace the script before Process
        /// builds the execution.
        /// </summary>
        [JsonProperty]
        public string jsonString;

        [JsonProperty]
        readonly string[] parameters;
        public PlayCutsceneScript(PlayerNo playerNo, CutsceneType type, string dialogueKey, string jsonString, string[] parameters = null) : base(playerNo) { this.type = type; this.dialogueKey = dialogueKey; this.jsonString = jsonString; this.parameters = parameters; }

        public override bool Validate(Duel duel)
        {
            return duel.DuelType.IsPvp() == false;
        }

        public override List<IExecution> Process(Duel duel)
        {
            var executions = new List<IExecution>();
            executions.Add(new PlayCutscene(type, dialogueKey, jsonString, parameters));

            return executions;
        }
    }
}
