/*
 * Holds a duel's scripted instructions in two lists, the main Instructions and those meant to run
 * before the duel starts, each written to JSON with every item passed through
 * TypeHandlingConverter<Instruction>. Builders append through the Add methods, lookups for
 * cutscene and other duel actions gather results from the main list only, and RepeatScenario
 * rearms spent instructions that carry a repeat-turn condition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Scenario.Condition;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Scenario
{
    public class Scenario
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Instruction> instructions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private List<Instruction> beforeStartDuelInstructions;

        /// <summary>
        /// Empty scenario for factories to fill through Add and AddBeforeStartDuel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Scenario() : this(new List<Instruction>())
        {
            beforeStartDuelInstructions = new List<Instruction>();
        }

        /// <summary>
        /// Uses the given list as Instructions directly rather than copying it, so later Add calls
        /// also change the caller's list.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Scenario(List<Instruction> instructions)
        {
            Instructions = instructions;
            beforeStartDuelInstructions = new List<Instruction>();
        }

        [JsonProperty(ItemConverterType = typeof(TypeHandlingConverter<Instruction>))]
        public List<Instruction> Instructions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return instructions; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { instructions = value; }
        }

        /// <summary>
        /// The property name is the JSON key for the before-start list, so renaming it changes the
        /// serialized form.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(TypeHandlingConverter<Instruction>))]
        public List<Instruction> beforeStartDuelInsctruction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return beforeStartDuelInstructions; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.beforeStartDuelInstructions = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(Instruction instruction)
        {
            Instructions.Add(instruction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(List<Instruction> instructions)
        {
            Instructions.AddRange(instructions);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddBeforeStartDuel(Instruction instruction)
        {
            beforeStartDuelInsctruction.Add(instruction);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<PlayCutsceneScript> GetPlayCutsceneDuelActions()
        {
            var result = new List<PlayCutsceneScript>();
            foreach (var instruction in Instructions)
            {
                result.AddRange(instruction.GetPlayCutsceneDuelActions());
            }

            return result;
        }

        /// <summary>
        /// Collects, in instruction order, whatever each main instruction returns for the given
        /// type; the before-start list is not searched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<IDuelAction> GetDuelAction(Type type)
        {
            var result = new List<IDuelAction>();
            foreach (var instruction in Instructions)
            {
                result.AddRange(instruction.GetDuelAction(type));
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RepeatScenario(Duel duel)
        {
            // Instructions with Remains above zero still have runs left and are untouched; only
            // spent ones, with Remains zero or below, can be rearmed.
            foreach (var instruction in this.Instructions)
            {
                if (instruction.Remains > 0)
                {
                    continue;
                }

                foreach (var condition in instruction.Conditions)
                {
                    var isRepeat = condition as IsRepeatTurn;
                    if (isRepeat == null)
                    {
                        continue;
                    }

                    // Each IsRepeatTurn condition sets Remains back to 1 and records the current
                    // turn, e.g. a spent instruction on turn 4 gets Remains 1 and AlreadyCheckTurn
                    // 4; conditions of other types are skipped.
                    instruction.Remains = 1;
                    isRepeat.AlreadyCheckTurn = duel.Turn;
                }
            }
        }
    }
}
