/*
 * Rewrites campaign stage scenarios as stage JSON files. ConvertStageMission walks every campaign
 * stage and sends each one through ConvertCampaignToSpecialMission. That method loads and
 * deserializes the scenario JSON from bundle resources. ConvertWavePlan reshapes the scenario into
 * a rule take followed by one wave plan per instruction. WriteStageJson serializes the resulting
 * list into the App or Patch stage folder. ConvertScenarioToStageJson skips the loading step for a
 * scenario already in memory.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using EvtaRel;
using EvtaRel.Duel.Scenario;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;
using ZenviRen;
using ZenviRen.AssetBundle;
using ZenviRen.Data;
using EvtaRel.Duel.Scenario.Condition;
using EvtaRel.Duel.Action;
using EvtaRel.Duel.Objective;
using static EvtaRel.Duel.Wave;
using ZenviRen.StageFactory;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    public class StageJsonTransfer
    {

        public void ConvertStageMission()
        {
            foreach (int stageKey in CampaignStageDataManager.stageDataTable.Keys)
            {
                //캠페인 스테이지
                CampaignStageData stageData = CampaignStageDataManager.stageDataTable[stageKey];
                int campaignID = stageData.ID;
                PlayerNo playerNo = PlayerNo.Player1;

                // MeFirst only picks the side, Player1 when true and Player2 otherwise, and both
                // branches convert the same ID.
                if (stageData.MeFirst == true)//선공
                {
                    ConvertCampaignToSpecialMission(campaignID, campaignID, playerNo);
                }
                else//후공
                {
                    playerNo = PlayerNo.Player2;
                    ConvertCampaignToSpecialMission(campaignID, campaignID, playerNo);
                }
            }
        }

        /// <summary>
        /// campaignID selects the scenario to read and stageID names the output file;
        /// ConvertStageMission passes the same value for both.
        /// </summary>
        public void ConvertCampaignToSpecialMission(int campaignID, int stageID, PlayerNo playerNo)
        {
            EvtaRel.Duel.Scenario.Scenario scenario = ReadCampaignScenario(campaignID, playerNo);

            List<WaveTakeBase> newSpecialMission = ConvertWavePlan(scenario);

            WriteStageJson(newSpecialMission, stageID);
        }

        public void ConvertScenarioToStageJson(EvtaRel.Duel.Scenario.Scenario scenario, int stageID)
        {
            List<WaveTakeBase> newSpecialMission = ConvertWavePlan(scenario);

            WriteStageJson(newSpecialMission, stageID);
        }

        private EvtaRel.Duel.Scenario.Scenario ReadCampaignScenario(int stageID, PlayerNo playerNo)
        {
            // For example, stage 12 loads the text at Data/Scenario/Stage/12.
            string json = IxmeZa.BundleResources.LoadText("Data/Scenario/Stage/" + stageID);

            return JsonConvert.DeserializeObject<EvtaRel.Duel.Scenario.Scenario>(json);
        }

        /// <summary>
        /// The result always starts with a WaveRule take for the first wave, followed by one
        /// WavePlan per scenario instruction in the same order, each holding exactly one
        /// instruction. An empty scenario gives a one-element list. TakeName is set to each take's
        /// own runtime class name.
        /// </summary>
        private List<WaveTakeBase> ConvertWavePlan(EvtaRel.Duel.Scenario.Scenario scenario)
        {
            List<WaveTakeBase> newSpecialMissionScenario = new List<WaveTakeBase>();
            WaveDataLoader.WaveRule startFirstWaveWithMessage = new WaveDataLoader.WaveRule();
            startFirstWaveWithMessage.TakeName = startFirstWaveWithMessage.GetType().Name;
            startFirstWaveWithMessage.waveNumber = EvtaRel.Duel.Wave.Number.First;

            newSpecialMissionScenario.Add(startFirstWaveWithMessage);

            foreach (Instruction copy in scenario.Instructions)
            {
                WaveDataLoader.WavePlan wavePlan = new WaveDataLoader.WavePlan();
                // Every plan is assigned to the first wave, whatever the position of its
                // instruction.
                wavePlan.waveNumber = EvtaRel.Duel.Wave.Number.First;
                wavePlan.TakeName = wavePlan.GetType().Name;

                // A new plan gets a container with an empty instruction list here when it has
                // none, so the Add below has a list to use.
                if (wavePlan.ScenarioPlanData == null)
                {
                    wavePlan.ScenarioPlanData = new ScenarioPlanData();
                    wavePlan.ScenarioPlanData.Instructions = new List<Instruction>();
                }

                // Copies conditions and actions in order, plus PlayerNo and Phase, into a fresh
                // Instruction; nothing else from the source instruction is carried over.
                Instruction rebuilt = new Instruction();

                foreach (ICondition condition in copy.Conditions)
                {
                    rebuilt.AddCondition(condition);
                }

                foreach (IDuelAction action in copy.Actions)
                {
                    rebuilt.AddAction(action);
                }

                rebuilt.PlayerNo = copy.PlayerNo;
                rebuilt.Phase = copy.Phase;

                wavePlan.ScenarioPlanData.Instructions.Add(rebuilt);
                newSpecialMissionScenario.Add(wavePlan);
            }
            return newSpecialMissionScenario;
        }

        private void WriteStageJson(List<WaveTakeBase> takes, int stageID)
        {
            string path = @"Assets/BundleResources/App/Data/Scenario/Stage";
            string patchPath = @"Assets/BundleResources/Patch/Data/Scenario/Stage";

            string dir;

            // IDs up to AssetBundleModule.LastStageOfTutorial and the AI-practice tutorial ID go
            // to the App folder, and every other ID goes to Patch. If the last tutorial stage were
            // 5, stage 5 would go to App and stage 6 to Patch.
            if ((stageID <= AssetBundleModule.LastStageOfTutorial) || stageID == JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID)
            {
                dir = path;
            }
            else
            {
                dir = patchPath;
            }

            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Null members are left out of the output, and enums are written by name instead of
            // number.
            settings.NullValueHandling = NullValueHandling.Ignore;
            settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());

            string outputString = JsonConvert.SerializeObject(
                takes,
                Formatting.Indented,
                settings
            );
            // For example, stage 12 outside the tutorial range is written to
            // Assets/BundleResources/Patch/Data/Scenario/Stage/Scenario_12.json, encoded as UTF-16
            // (Encoding.Unicode).
            Melvezo.ResourcesEx.SaveTextFile(string.Format("{0}/Scenario_{1}.json", dir, stageID), outputString, Encoding.Unicode);
        }

    }
}
