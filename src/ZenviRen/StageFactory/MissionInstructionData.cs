/*
 * Carries one mission's input for a stage factory: the wave number and deck passed into StartWave,
 * and wave plans paired with int keys.
 */
using System.Collections.Generic;
using EvtaRel;
using static EvtaRel.Duel.Wave;
using EvtaRel.Duel;
using EvtaRel.Duel.Objective;
using EvtaRel.Duel.Scenario;
using EvtaRel.Duel.Scenario.Condition;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Action;
using UnityEngine;
using IxmeZa;

namespace ZenviRen.StageFactory
{
    public class MissionInstructionData
    {
        public EvtaRel.Duel.Wave.Number WaveNumber { get; set; }
        /// <summary>
        /// This is a field, not a property, like WaveDeck.
        /// </summary>
        public List<KeyValuePair<int, WavePlanList>> WavePlanList = new List<KeyValuePair<int, WavePlanList>>();
        /// <summary>
        /// Both lists start empty rather than null, so callers can add to them straight away.
        /// </summary>
        public List<WaveDeckData> WaveDeck = new List<WaveDeckData>();
    }

}
