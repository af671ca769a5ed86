/*
 * Resolves a dialogue key into a PlayCutsceneNow execution outside PvP, with the same type rules
 * and lookup as PlayCutsceneByKey. Unlike that class, it does not pass the key to the execution,
 * only the type, script and parameters, and its constructor has no default for parameters.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class PlayCutsceneNowScript : DuelActionBase
    {
        [JsonProperty]
        public string dialogueKey { get; private set; } = "";

        [JsonProperty]
        readonly string[] parameters;
        public PlayCutsceneNowScript(PlayerNo playerNo, string dialogueKey, string[] parameters) : base(playerNo) { this.dialogueKey = dialogueKey; this.parameters = parameters; }

        public override bool Validate(Duel duel)
        {
            return duel.DuelType.IsPvp() == false;
        }

        public override List<IExecution> Process(Duel duel)
        {
            CutsceneType type = CutsceneType.BattlefieldDialogue;
            string jsonString = "[]";
            // Example: IntroForest gives WorldmapDialogue, Continue gives Continue, and any other
            // key gives BattlefieldDialogue.
            if (dialogueKey.StartsWith("Intro"))
            {
                type = CutsceneType.WorldmapDialogue;
            }
            else if(dialogueKey == "Continue")
            {
                type = CutsceneType.Continue;
            }

            if (type != CutsceneType.Continue)
            {
                // A key missing from duel.Dialogues falls through to an inline placeholder script
                // rather than an exception; a Continue cutscene keeps the script "[]".
                if (duel.Dialogues.ContainsKey(dialogueKey))
                {
                    jsonString = duel.Dialogues[dialogueKey];
                }
                else
                {
                    jsonString =
                        "[" +
                        "{\"CardCharacters\":\"Me\",\"$type\":\"Show\"}," +
                        "{\"Speeches\":[{\"Speaker\":\"Me\",\"Text\":\"Invalid Dialogue Key : " + dialogueKey + "\"}],\"Duration\":0.0,\"$type\":\"Say\"}," +
                        "{\"Characters\":\"Me\",\"$type\":\"Hide\"}" +
                    "]";
                }
            }

            var executions = new List<IExecution>();
            executions.Add(new PlayCutsceneNow(type, jsonString, parameters));

            return executions;
        }
    }
}
