/*
 * Holds named groups of duel actions and, when processed, adds one randomly chosen group to the
 * base instruction's actions. Groups are built with AddAction and copied to per-key JSON strings
 * by Serialize; only that string dictionary is marked for JSON, so Process rebuilds the live
 * groups from it each time. A chosen group's key is removed from the strings, so each group can be
 * picked at most once, and Validate fails once none remain or in PvP duels.
 */
using System;
using EvtaRel.Duel.Action;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Scenario
{
    public class RandomActionInstruction : Instruction
    {
        /// <summary>
        /// Live action groups; not marked for JSON, so after a reload they are refilled only by
        /// Deserialize.
        /// </summary>
        private Dictionary<string, List<IDuelAction>> actionDictionary = new Dictionary<string, List<IDuelAction>>();

        [JsonProperty]
        private Dictionary<string, string> serializeActionDictionary;
        public RandomActionInstruction(PlayerNo playerNo, Phase phase) : base(playerNo, phase) { }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Validate(Duel duel)
        {
            if (duel.DuelType.IsPvp())
            {
                return false;
            }

            if (serializeActionDictionary.Count <= 0)
            {
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<IDuelAction> Process(Duel duel)
        {
            var actions = base.Process(duel);

            Deserialize();
            var random = new Random();
            // The index is matched against key enumeration order; with three keys and index 1 the
            // second key's group is used.
            var selectedIndex = random.Next(actionDictionary.Count);
            var count = 0;
            foreach (var key in actionDictionary.Keys)
            {
                if (count == selectedIndex)
                {
                    actions.AddRange(actionDictionary[key]);
                    // Only the string copy loses the key, which is enough because the next Process
                    // rebuilds the live groups from it.
                    serializeActionDictionary.Remove(key);
                    break;
                }

                count++;
            }

            return actions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddAction(string key, IDuelAction action)
        {
            if (!actionDictionary.ContainsKey(key))
            {
                actionDictionary.Add(key, new List<IDuelAction>());
            }
            actionDictionary[key].Add(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Serialize()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            // Dictionary.Add throws on an existing key, so calling Serialize twice over the same
            // groups fails.
            foreach (var key in actionDictionary.Keys)
            {
                var serialized = JsonConvert.SerializeObject(actionDictionary[key], Formatting.None, new TypeHandlingConverter<IDuelAction>(settings));
                serializeActionDictionary.Add(key, serialized);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Deserialize()
        {
            JsonSerializerSettings settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            actionDictionary.Clear();
            foreach (var key in serializeActionDictionary.Keys)
            {
                var deserialized = JsonConvert.DeserializeObject<List<IDuelAction>>(serializeActionDictionary[key], new TypeHandlingConverter<IDuelAction>(settings));
                if (!actionDictionary.ContainsKey(key))
                {
                    actionDictionary.Add(key, new List<IDuelAction>());
                }
                actionDictionary[key].AddRange(deserialized);
            }
        }
    }
}
