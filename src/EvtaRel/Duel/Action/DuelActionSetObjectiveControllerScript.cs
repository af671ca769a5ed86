/*
 * Script-only duel action that, outside PvP duels, emits one SetObjectiveController execution
 * carrying a controller type, a text key, a display text and a show flag. Two constructors fill
 * the same fields: the full one is marked for JSON deserialization, and the shorter one reuses the
 * text as its own key.
 */
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Execution;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionSetObjectiveControllerScript : DuelActionBase
    {
        [JsonProperty]
        public readonly ObjectiveControllerType type;

        [JsonProperty]
        public string textKey;

        [JsonProperty]
        public string text;
        
        [JsonProperty]
        public readonly bool isShow;
        /// <summary>
        /// Json.NET uses this constructor when reading the action back, because the class has two
        /// public constructors; its parameter names match the serialized field names.
        /// </summary>
        [JsonConstructor]
        public DuelActionSetObjectiveControllerScript(PlayerNo playerNo, ObjectiveControllerType type, string textKey, string text, bool isShow) : base(playerNo) { this.type = type; this.textKey = textKey; this.text = text; this.isShow = isShow; }

        /// <summary>
        /// A text that is not a localization key (e.g. the stage number "3-5"): it stands as its own key, so a later
        /// re-translation (ObjectiveController) keeps it.
        /// </summary>
        public DuelActionSetObjectiveControllerScript(PlayerNo playerNo, ObjectiveControllerType type, string text, bool isShow) : this(playerNo, type, text, text, isShow) { }

        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
            {
                return false;
            }
            
            return true;
        }

        public override List<IExecution> Process(Duel duel)
        {
            return new List<IExecution>
            {
                new EvtaRel.Duel.Execution.SetObjectiveController(type, textKey, text, isShow),
            };
        }
    }
}
