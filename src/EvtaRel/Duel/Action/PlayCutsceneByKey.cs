/*
 * Turns a dialogue key into a PlayCutscene execution outside PvP. The key chooses the cutscene
 * type. Unless the type is Continue, the JSON script is read from duel.Dialogues, and a key that
 * is not there yields a short placeholder script instead of an exception.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel.Action
{
    public class PlayCutsceneByKey : DuelActionBase
    {
        [JsonProperty]
        public string dialogueKey { get; private set; } = "";

        [JsonProperty]
        readonly string[] parameters;
        public PlayCutsceneByKey(PlayerNo playerNo, string dialogueKey, string[] parameters = null) : base(playerNo) { this.dialogueKey = dialogueKey; this.parameters = parameters; }

        public override bool Validate(Duel duel)
        {
            return duel.DuelType.IsPvp() == false;
        }

        public override List<IExecution> Process(Duel duel)
        {
            CutsceneType type = CutsceneType.BattlefieldDialogue;
            string jsonString = "[]";
            // Checked before the Continue test, so every key starting with Intro is a world map
            // dialogue; a null key throws here.
            if (dialogueKey.StartsWith("Intro"))
            {
                type = CutsceneType.WorldmapDialogue;
            }
            else if (dialogueKey == "Continue")
            {
                type = CutsceneType.Continue;
            }

            // Continue skips the lookup and keeps the empty array script.
            if (type != CutsceneType.Continue)
            {
                if (duel.Dialogues.ContainsKey(dialogueKey))
                {
                    jsonString = duel.Dialogues[dialogueKey];
                }
                else
                {
                    // Placeholder script that shows, says an invalid key message naming
                    // dialogueKey, then hides, so a bad key shows up during play.
                    jsonString =
                        "[" +
                        "{\"CardCharacters\":\"Me\",\"$type\":\"Show\"}," +
                        "{\"Speeches\":[{\"Speaker\":\"Me\",\"Text\":\"Invalid Dialogue Key : " + dialogueKey + "\"}],\"Duration\":0.0,\"$type\":\"Say\"}," +
                        "{\"Characters\":\"Me\",\"$type\":\"Hide\"}" +
                    "]";
                }
            }

            var executions = new List<IExecution>();
            executions.Add(new PlayCutscene(type, dialogueKey, jsonString, parameters));

            return executions;
        }
    }
}
