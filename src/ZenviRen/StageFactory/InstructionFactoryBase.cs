/*
 * Holds the shared state that a stage factory fills in before it builds a wave. SetBase supplies
 * the instruction that actions are appended to and the mission data. SetCondition builds the
 * localized wave message. Subclasses override SetObjective and SetStagePlan to fill the objective
 * lists and add actions, and the base versions of those two do nothing.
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
using static ZenviRen.Data.DB;

namespace ZenviRen.StageFactory
{
    public class InstructionFactoryBase
    {
        public Instruction WaveInstruction { get; set; }
        public MissionInstructionData Data { get; set; }
        public PlayerNo EndSide { get; set; }
        public Phase EndPhase { get; set; }
        public List<IObjective> ObjectiveToWin { get; set; }
        public List<IObjective> ObjectiveToLose { get; set; }
        public string WaveMessage { get; set; }
        /// <summary>
        /// Localization key passed to the translation lookup, not display text.
        /// </summary>
        private string waveMessageFormat = "Text/DuelScene/InstructionFactoryBase/WaveMessageFormat";

        public void SetCondition(int stageNum)
        {
            var translatedText = LocalizationDataRepository.TranslateText(waveMessageFormat);
            // stageNum fills the {0} slot of the translated format, for example stage 3 gives that
            // text with 3 inserted. A format with no placeholder is returned unchanged, and a
            // format that uses {1} or higher makes string.Format throw FormatException.
            WaveMessage = string.Format(translatedText, stageNum);
        }

        /// <summary>
        /// Stores references only, so later AddAction calls change the caller's instruction.
        /// </summary>
        public void SetBase(Instruction instruction, MissionInstructionData data)
        {
            WaveInstruction = instruction;
            Data = data;
        }

        public virtual void SetObjective(PlayerNo player, PlayerNo enemy)
        {

        }

        public virtual void SetStagePlan(PlayerNo player, PlayerNo enemy)
        {

        }

    }
}
