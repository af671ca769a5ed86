/*
 * One scenario step pairs a list of conditions with a list of duel actions, tagged with a player
 * and phase. Callers fill the lists through the Add helpers or the shortcut methods, each of which
 * appends ready-made actions to Actions. CheckConditions evaluates the conditions against a Duel,
 * and the getters pick stored actions back out by type. Both lists are serialized with Json.NET,
 * each element going through TypeHandlingConverter, and Validate and Process are virtual hooks
 * with neutral defaults.
 */
using System;
using System.Collections.Generic;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Scenario.Condition;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario
{
    public class Instruction
    {
        /// <summary>
        /// Defaults to 1; InstructionBuilder.SetPlayCount overwrites it.
        /// </summary>
        [JsonProperty]
        public int Remains = 1;

        /// <summary>
        /// Each element is handled by TypeHandlingConverter&lt;ICondition&gt; instead of the
        /// default serializer. The setter is private, but the JsonProperty attribute still lets
        /// Json.NET assign it.
        /// </summary>
        [JsonProperty(ItemConverterType = (typeof(TypeHandlingConverter<ICondition>)))]
        public List<ICondition> Conditions { get; private set; }
        
        [JsonProperty(ItemConverterType = (typeof(TypeHandlingConverter<IDuelAction>)))]
        public List<IDuelAction> Actions { get; private set; }
        
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public PlayerNo PlayerNo { get; set; }
        
        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public Phase Phase { get; set; }
        /// <summary>
        /// Starts both lists empty so the Add methods work at once, and an instruction with no
        /// conditions passes CheckConditions.
        /// </summary>
        public Instruction() { Conditions = new List<ICondition>(); Actions = new List<IDuelAction>(); }
        /// <summary>
        /// Chains to the parameterless constructor so the lists exist before PlayerNo and Phase are
        /// set.
        /// </summary>
        public Instruction(PlayerNo playerNo, Phase phase) : this() { PlayerNo = playerNo; Phase = phase; }

        public void AddCondition(params ICondition[] conditions)
        {
            Conditions.AddRange(conditions);
        }

        public void AddCondition(List<ICondition> conditions)
        {
            Conditions.AddRange(conditions);
        }

        public void AddAction(params IDuelAction[] actions)
        {
            Actions.AddRange(actions);
        }
        public void AddAction(List<IDuelAction> actions)
        {
            Actions.AddRange(actions);
        }


        public void PlayCutscene(string dialogueKey, params string[] parameters)
        {
            // The cutscene action always targets Player1, whatever this instruction's PlayerNo is.
            AddAction(new PlayCutsceneByKey(PlayerNo.Player1, dialogueKey, parameters));
        }
        public void PlayCutsceneNow(string dialogueKey, params string[] parameters)
        {
            AddAction(new PlayCutsceneNowScript(PlayerNo.Player1, dialogueKey,parameters));
        }

        public void SetDuelFlagsOn(params DuelFlag[] flags)
        {
            // Appends one action per flag, in argument order, so three flags give three
            // SetDuelFlagScript actions.
            for (var i = 0; i < flags.Length; ++i)
            {
                var flag = flags[i];
                AddAction(new SetDuelFlagScript(PlayerNo.Player1, flag, true));
            }
        }

        public void SetDuelFlagsOff(params DuelFlag[] flags)
        {
            for (var i = 0; i < flags.Length; ++i)
            {
                var flag = flags[i];
                AddAction(new SetDuelFlagScript(PlayerNo.Player1, flag, false));
            }
        }

        public void AddEndPhase()
        {
            // Only MainPhase and DrawPhase have an end action here; any other Phase adds nothing.
            switch (Phase)
            {
                case global::EvtaRel.Phase.MainPhase:
                    AddAction(new DuelActionEndMainPhase(PlayerNo));
                    break;
                case global::EvtaRel.Phase.DrawPhase:
                    AddAction(new DuelActionEndDrawPhase(PlayerNo));
                    break;
            }
        }
        
        /// <summary>
        /// Conditions are checked in list order and the first failing one stops evaluation.
        /// </summary>
        public virtual bool CheckConditions(Duel duel)
        {
            foreach (var condition in Conditions)
            {
                if (!condition.Check(duel))
                {
                    return false;
                }
            }

            return true;
        }

        public List<PlayCutsceneScript> GetPlayCutsceneDuelActions()
        {
            var list = new List<PlayCutsceneScript>();
            foreach (var action in Actions)
            {
                // The "as" cast also keeps subclasses of PlayCutsceneScript.
                var cutscene = action as PlayCutsceneScript;
                if (cutscene != null)
                {
                    list.Add(cutscene);
                }
            }

            return list;
        }

        public List<IDuelAction> GetDuelAction(Type type)
        {
            var list = new List<IDuelAction>();
            foreach (var action in Actions)
            {
                // Requires an exact runtime type match, so subclasses of the given type are left
                // out, unlike the cast in GetPlayCutsceneDuelActions.
                if (action.GetType() == type)
                {
                    list.Add(action);
                }
            }

            return list;
        }

        /// <summary>
        /// Accepts every duel unless a subclass overrides it.
        /// </summary>
        public virtual bool Validate(Duel duel)
        {
            return true;
        }

        /// <summary>
        /// Returns a new empty list unless a subclass overrides it.
        /// </summary>
        public virtual List<IDuelAction> Process(Duel duel)
        {
            var result = new List<IDuelAction>();
            return result;
        }
    }
}
