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
using ZenviRen.Duel.Action;

namespace ZenviRen.StageFactory
{
    /// <summary>
    /// Campaign wave setup that starts one wave with no win or lose objectives.
    /// </summary>
    public class CampaignMission : InstructionFactoryBase
    {
        public CampaignMission() : base()
        {
            // The wave ends at the turn-begin phase, on the side set in SetStagePlan.
            this.EndPhase = Phase.TurnBeginPhase;
        }

        public override void SetObjective(PlayerNo player, PlayerNo enemy)
        {
            ObjectiveToWin = new List<IObjective>()
            {
            };

            ObjectiveToLose = new List<IObjective>()
            {

            };
        }

        /// <summary>
        /// Needs SetBase called first, because WaveInstruction and Data are read here. WaveMessage
        /// should also already be set by SetCondition.
        /// </summary>
        public override void SetStagePlan(PlayerNo player, PlayerNo enemy)
        {
            EndSide = player;

            // Objectives must be assigned before StartWave is built, since the lists are passed
            // in.
            SetObjective(player, enemy);

            StartWave startWave = new StartWave(Data.WaveNumber,
                                      string.Empty,
                                      WaveMessage,
                                      ObjectiveToWin,
                                      ObjectiveToLose,
                                      enemy,
                                      Data.WaveDeck);

            // The start-wave script is added as an action of the player's wave instruction.
            WaveInstruction.AddAction(new AddExecutionScript(player, startWave));
        }

    }
}
