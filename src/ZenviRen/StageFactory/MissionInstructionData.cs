using System.Collections.Generic;
using EvtaRel;
using EvtaRel.Extension;
using EvtaRel.Duel.Wave;
using EvtaRel.Duel.Status;
using EvtaRel.Duel.Target;
using EvtaRel.Duel.Trigger;
using EvtaRel.Duel.Modifier;
using EvtaRel.Duel.Stat;
using EvtaRel.Duel.Cost;
using EvtaRel.Duel.Choice;
using EvtaRel.Duel.Passive;
using EvtaRel.Duel.ID;
using EvtaRel.Duel;
using EvtaRel.Duel.Executions;
using EvtaRel.Duel.Objective;
using EvtaRel.Duel.Scenario;
using EvtaRel.Duel.Scenario.Condition;
using EvtaRel.Duel.Scenario.Filter;
using Melvezo.Core.Text;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Cost.Type;
using EvtaRel.Duel.Action;
using ZenviRen.Duel.Effect;
using ZenviRen.Duel.Execution;
using UnityEngine;
using IxmeZa;
using ZenviRen.Duel.UnitController;
using ZenviRen.Duel.Passive;

namespace ZenviRen.StageFactory
{
    /// <summary>
    /// Per-wave input for a factory: the wave number, the plans keyed by an int, and the decks that
    /// StartWave receives.
    /// </summary>
    public class MissionInstructionData
    {
        public EvtaRel.Duel.Wave.Number WaveNumber { get; set; }
        /// <summary>
        /// This is a field, not a property, like WaveDeck. Both are null until assigned.
        /// </summary>
        public List<KeyValuePair<int, WavePlanList>> WavePlanList;
        public List<WaveDeckData> WaveDeck;
    }

}
