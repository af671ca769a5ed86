/*
 * Turns mission data into the opening wave of a campaign mission. The constructor sets waves to
 * end at the turn-begin phase. SetStagePlan marks the player as the ending side and wraps the
 * objectives, wave message, enemy, wave number and deck into a StartWave queued for the player.
 * SetBase and SetCondition must run first, because Data, WaveInstruction and WaveMessage are read
 * here.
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
    public class CampaignMission : InstructionFactoryBase
    {
        public CampaignMission() : base()
        {
            this.EndPhase = Phase.TurnBeginPhase;
        }

        public override void SetObjective(PlayerNo player, PlayerNo enemy)
        {
            // Both lists stay empty, so the StartWave built below carries no win or lose
            // objectives.
            ObjectiveToWin = new List<IObjective>()
            {
            };

            ObjectiveToLose = new List<IObjective>()
            {

            };
        }

        public override void SetStagePlan(PlayerNo player, PlayerNo enemy)
        {
            EndSide = player;

            SetObjective(player, enemy);

            StartWave startWave = new StartWave(Data.WaveNumber,
                                      string.Empty,
                                      WaveMessage,
                                      ObjectiveToWin,
                                      ObjectiveToLose,
                                      enemy,
                                      Data.WaveDeck);

            // The wave starts only when this instruction's actions execute, as a script owned by
            // the player side.
            WaveInstruction.AddAction(new AddExecutionScript(player, startWave));
        }

    }
}
