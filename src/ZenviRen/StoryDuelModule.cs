/*
 * Drives a story-mode duel from start to finish. StartDuel queues a stage-number label chosen by
 * duel type, runs the scenario's pre-start instructions, and then queues the start action. For
 * special missions it also builds the sub-objective list on the scene parameter. Every later
 * AddDuelAction re-checks that list and broadcasts the results when one changes. Finish turns
 * those results into three flags and reports the outcome to the story module, either as a finish
 * or as a cancel.
 */
using System;
using System.Collections.Generic;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using static EvtaRel.Duel.DuelParameter;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel.Scenario;
using DG.Tweening;
using UnityEngine;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    internal class StoryDuelModule : ScenarioDuelModule
    {
        public override void StartDuel()
        {
            DuelSceneMainModule duelScene = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
            DuelSceneParameter parameter = duelScene.DuelSceneParameter;
            // Each case reads its stage data only if the scene parameter is the matching subclass.
            // Other duel types, or a parameter of the wrong subclass, queue no stage label.
            switch (Duel.DuelType)
            {
                case DuelParameter.DuelType.CampaignStage:
                    {
                        CampaignDuelSceneParameter campaignDuelSceneParameter = parameter as CampaignDuelSceneParameter;
                        if (campaignDuelSceneParameter != null)
                        {
                            CampaignStageData stageData = campaignDuelSceneParameter.StageData;
                            int chapter = CampaignStageDataManager.GetChapterNumByStageID(stageData.ID);
                            // The label is the chapter and stage number joined by a dash, so
                            // chapter 3, stage 2 shows "3-2".
                            AddDuelAction(new DuelActionSetObjectiveControllerScript(Duel.MyPlayerNo, ObjectiveControllerType.StageNumber, string.Format("{0}-{1}", chapter, stageData.Number), true));
                        }
                        break;
                    }
                case DuelParameter.DuelType.SpecialMission:
                    {
                        SpecialMissionDuelSceneParameter missionDuelSceneParameter = parameter as SpecialMissionDuelSceneParameter;
                        if (missionDuelSceneParameter != null)
                        {
                            SpecialMissionData missionData = missionDuelSceneParameter.MissionData;
                            // Sub-objectives must be on the parameter before the AddDuelAction
                            // below. For special missions that call re-checks them through
                            // CheckSubObjectives, which reads them from the parameter.
                            SetupSubObjectives(missionDuelSceneParameter);
                            int chapterNum = SpecialMissionDataManager.GetChapterNumberByID(missionData.ID);
                            int stageNumber = SpecialMissionDataManager.GetStageOrderByID(missionData.ID);
                            AddDuelAction(new DuelActionSetObjectiveControllerScript(Duel.MyPlayerNo, ObjectiveControllerType.StageNumber, string.Format("{0}-{1}", chapterNum, stageNumber), true));
                        }
                        break;
                    }
                case DuelParameter.DuelType.Trial:
                    {
                        OperationDuelSceneParameter operationDuelSceneParameter = parameter as OperationDuelSceneParameter;
                        if (operationDuelSceneParameter != null)
                        {
                            OperationData stageData = operationDuelSceneParameter.StageData;
                            // Trial stages show only the stage number, zero-padded to two digits,
                            // so 7 becomes "07".
                            AddDuelAction(new DuelActionSetObjectiveControllerScript(Duel.MyPlayerNo, ObjectiveControllerType.StageNumber, string.Format("{0:D2}", stageData.Number), true));
                        }
                        break;
                    }
            }

            if (Scenario != null)
            {
                foreach (Instruction i in this.Scenario.beforeStartDuelInsctruction)
                {
                    this.ProcessInstruction(i);
                }
            }
            // Queued last, after any pre-start scenario instructions have been processed.
            this.AddDuelAction(new DuelActionStartDuel(this.Duel.MyPlayerNo));
        }
        public override void Finish(PVPResult clientResult, Action success, Action failed)
        {
            Melvezo.Trace.Info("StageEnd");
            StoryModule storyModule = Melvezo.GameSystem.FindModule<StoryModule>();
            List<bool> subQuestResults = new List<bool>();

            // Three slots that start false. They stay false for any result other than a win, and
            // for any slot with no matching sub-objective.
            subQuestResults.Add(false);
            subQuestResults.Add(false);
            subQuestResults.Add(false);

            if (Duel.DuelType == DuelParameter.DuelType.SpecialMission)
            {
                if (clientResult == PVPResult.Win)
                {
                    DuelSceneMainModule duelScene = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
                    SpecialMissionDuelSceneParameter parameter = (SpecialMissionDuelSceneParameter)duelScene.DuelSceneParameter;
                    SubObjectiveBase[] subObjectiveMements = parameter.SubObjectives;
                    // Copies at most three results, in list order. With two sub-objectives, slots
                    // 0 and 1 take their Success flags and slot 2 stays false.
                    for (int i = 0; i < System.Math.Min(subQuestResults.Count, subObjectiveMements.Length); ++i)
                    {
                        subQuestResults[i] = subObjectiveMements[i].Result == SubObjectiveResult.Success;
                    }

                }
                // Pushed for every special mission, win or not, before the finish or cancel
                // request is made.
                storyModule.PushSubQuest(Duel.StageID, subQuestResults);
            }
            DuelFinishRecord duelResult = this.Duel.CreateFinishRecord();

            // A win or a loss is reported as a finished stage, with the stage ID and sub-quest
            // flags. Any other result goes through Cancel, which receives neither.
            if (clientResult == PVPResult.Win || clientResult == PVPResult.Lose)
            {
                StageDifficulty stageDifficulty = Data.DB.SpecialMissionDataManager.GetStageDifficultyByID(Duel.StageID);
                // The failure callback runs the caller's failed action first and then logs the
                // error.
                storyModule.Finish(Duel.DuelType, stageDifficulty, this.Duel.StageID, duelResult, subQuestResults, success, () =>
                {
                    failed();
                    Melvezo.Trace.Error("StoryModule.FinishStory() is Failed");
                });
            }
            else
            {
                StageDifficulty stageDifficulty = Data.DB.SpecialMissionDataManager.GetStageDifficultyByID(Duel.StageID);
                storyModule.Cancel(Duel.DuelType, stageDifficulty, duelResult, success, () =>
                {
                    failed();
                    Melvezo.Trace.Error("StoryModule.CancelStory() is Failed");
                });
            }
        }
        /// <summary>
        /// During a special mission, every added action triggers a sub-objective check after the
        /// base call. This includes the actions queued by StartDuel.
        /// </summary>
        public override void AddDuelAction(IDuelAction duelAction)
        {
            base.AddDuelAction(duelAction);
            if (Duel.DuelType == DuelParameter.DuelType.SpecialMission)
            {
                this.CheckSubObjectives();
            }
        }
        void SetupSubObjectives(SpecialMissionDuelSceneParameter duelSceneParameter)
        {
            SubObjectiveData[] subObjectiveDatas = SubObjectiveDataRepository.GetDatas(Duel.StageID);
            List<SubObjectiveBase> objectivelist = new List<SubObjectiveBase>();
            for (int i = 0; i < subObjectiveDatas.Length; ++i)
            {
                SubObjectiveData subObjectiveData = subObjectiveDatas[i];
                // Builds the type name from the namespace of SubObjectiveBase and the data's Type
                // string, for example "ZenviRen.DefeatOpponentCharacters". GetType with true
                // throws if no type of that name exists.
                string typeName = $"{typeof(SubObjectiveBase).Namespace}.{subObjectiveData.Type}";
                Type type = System.Type.GetType(typeName, true);
                // The type needs a constructor taking the ID and a string array, as each subclass
                // declares. The list keeps data order, and that is the order Finish maps onto its
                // result slots.
                SubObjectiveBase objective = (SubObjectiveBase)Activator.CreateInstance(type, subObjectiveData.SubObjectiveID, subObjectiveData.GetValues());
                objectivelist.Add(objective);
            }
            duelSceneParameter.SetSubObjectives(objectivelist.ToArray());
        }
        void CheckSubObjectives()
        {
            DuelSceneMainModule duelScene = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
            SpecialMissionDuelSceneParameter duelSceneParameter = (SpecialMissionDuelSceneParameter)duelScene.DuelSceneParameter;
            SubObjectiveBase[] subObjectiveMements = duelSceneParameter.SubObjectives;

            bool isUpdate = false;
            foreach (SubObjectiveBase subObjective in subObjectiveMements)
            {
                // The non-short-circuit |= calls Check on every objective, even after one has
                // reported a change, so all are evaluated on each action.
                isUpdate |= subObjective.Check(this.Duel);
            }
            if (isUpdate)
            {
                // Sends the whole result list in objective order, not just the entries that
                // changed.
                List<SubObjectiveResult> messageSubjectiveDatas = new List<SubObjectiveResult>(subObjectiveMements.Length);
                foreach (SubObjectiveBase subObjective in subObjectiveMements)
                {
                    messageSubjectiveDatas.Add(subObjective.Result);
                }
                var setSubObjectiveStatusMessage = new ObjectiveController.SetSubObjectiveStatusMessage();
                setSubObjectiveStatusMessage.Results = messageSubjectiveDatas.ToArray();
                setSubObjectiveStatusMessage.Dispatch(null);
            }
        }
    }
}
