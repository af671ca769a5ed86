/*
 * Holds two lists of duel instructions read from JSON and, when its plan is applied, copies them
 * into a scenario. Instructions go through Add and BeforeStartDuelInstructions through
 * AddBeforeStartDuel, each in list order. Player resolution and the SetPlan hook come from
 * WavePlanData.
 */
using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Duel.Scenario;
using Newtonsoft.Json;

namespace ZenviRen.StageFactory
{
    public class ScenarioPlanData : WavePlanData
    {
        public ScenarioPlanData() { }

        /// <summary>
        /// Each element is read through TypeHandlingConverter&lt;Instruction&gt; rather than by the
        /// default serializer.
        /// </summary>
        [JsonProperty(ItemConverterType = typeof(TypeHandlingConverter<Instruction>))]
        public List<Instruction> Instructions { get; set; }
        [JsonProperty(ItemConverterType = typeof(TypeHandlingConverter<Instruction>))]
        public List<Instruction> BeforeStartDuelInstructions { get; set; }

        /// <summary>
        /// True only when both lists are null; an empty but present list counts as not empty, and
        /// the loops then add nothing.
        /// </summary>
        public bool IsEmpty()
        {
            return Instructions == null && BeforeStartDuelInstructions == null;
        }

        public override void SetPlan(Scenario scenario, int waveTurn, EvtaRel.Duel.Wave.Number waveNumber)
        {
            if (IsEmpty())
            {
                return;
            }
            if (this.Instructions != null)
            {
                foreach (Instruction instruction in this.Instructions)
                {
                    scenario.Add(instruction);
                }
            }
            if (this.BeforeStartDuelInstructions != null)
            {
                foreach (Instruction instruction in this.BeforeStartDuelInstructions)
                {
                    scenario.AddBeforeStartDuel(instruction);
                }
            }
        }
    }
}
