/*
 * Runs event-mode stage duels on top of ScenarioDuelModule. StartDuel builds the stage's
 * sub-objectives into the scene's EventModeDuelSceneParameter, sends a stage-title objective
 * action and dispatches an initial status before the base start. Every later action re-checks the
 * sub-objectives and dispatches their results when any changed. Finish turns a win or loss into
 * three star flags from those results and reports to EventModeModule, and any other result cancels
 * the stage. Because both StartDuel and AddDuelAction cast the scene parameter to
 * EventModeDuelSceneParameter, they depend on the scene having been opened with that type.
 */
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Action;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using EventModeStageData = ZenviRen.Data.EventModeStageData;
using ZenviRen.DuelScene;
using System;
using System.Collections.Generic;

namespace ZenviRen
{
    class EventModeDuelModule : ScenarioDuelModule
    {
        public override void StartDuel()
        {
            EventModeStageData stageData = EventModeDataRepository.GetStageData(Duel.StageID);
            var stageGroupData = EventModeDataRepository.GetStageGroupData(stageData.StageGroupId);
            string titleKey = stageGroupData.TitleKey;
            string title = LocalizationDataRepository.TranslateText(titleKey);

            EventModeDuelSceneParameter param = Melvezo.GameSystem.FindModule<DuelSceneMainModule>().DuelSceneParameter as EventModeDuelSceneParameter;
            // Sub-objectives are set up before any action is added, because the AddDuelAction
            // override below reads them.
            SetupSubObjectives(param);
            // A translated title "T" and stage number 3 give "T 3".
            string message = string.Format("{0} {1}", title, stageData.Number);
            DuelActionSetObjectiveControllerScript action = new DuelActionSetObjectiveControllerScript(Duel.MyPlayerNo, ObjectiveControllerType.StageNumber, message, true);
            AddDuelAction(action);

            var msg = new ObjectiveController.SetSubObjectiveStatusMessage();
            // Sends an initial status holding one default-valued result.
            msg.Results = new SubObjectiveResult[1];
            msg.Dispatch();

            // The base start goes through the AddDuelAction override, so objectives are checked
            // once more after the start action.
            base.StartDuel();
        }

        public override void Finish(PVPResult result, Action success, Action failed)
        {
            // Only Win and Lose report stars. Every other result cancels the stage.
            if (result is PVPResult.Win or PVPResult.Lose)
            {
                DuelFinishRecord record = DuelScene.DuelEx.CreateFinishRecord(Duel);

                EventModeModule module = Melvezo.GameSystem.FindModule<EventModeModule>();
                List<bool> stars = GetStars(result == PVPResult.Win);
                module.Finish(Duel.StageID, record, stars, success, failed);
            }
            else
            {
                EventModeModule module = Melvezo.GameSystem.FindModule<EventModeModule>();
                module.Cancel(success, failed);
            }
        }

        public override void AddDuelAction(IDuelAction duelAction)
        {
            base.AddDuelAction(duelAction);

            CheckSubObjectives();
        }
        
        void SetupSubObjectives(EventModeDuelSceneParameter duelSceneParameter)
        {
            // Stages with no sub-objective data leave the parameter untouched.
            if (!SubObjectiveDataRepository.Contains(Duel.StageID))
                return;

            List<SubObjectiveBase> subObjectives = new List<SubObjectiveBase>();

            var datas = SubObjectiveDataRepository.GetDatas(Duel.StageID);
            foreach (var data in datas)
            {
                // Each Type name is resolved inside SubObjectiveBase's namespace. With
                // throwOnError true, an unknown name throws, and the constructor receives the
                // objective ID and its values.
                string typeName = $"{typeof(SubObjectiveBase).Namespace}.{data.Type}";
                Type type = Type.GetType(typeName, true);
                var obj = (SubObjectiveBase)Activator.CreateInstance(type, data.SubObjectiveID, data.GetValues());

                subObjectives.Add(obj);
            }

            duelSceneParameter.SetSubObjectives(subObjectives.ToArray());
        }

        void CheckSubObjectives()
        {
            var mod = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
            var param = mod.DuelSceneParameter as EventModeDuelSceneParameter;
            SubObjectiveBase[] subObjs = param.SubObjectives;
            bool isUpdated = false;

            foreach (var obj in subObjs)
            {
                // The non-short-circuit |= checks every objective even after one has already
                // reported a change.
                isUpdated |= obj.Check(Duel);
            }

            if (isUpdated)
            {
                var results = new List<SubObjectiveResult>(subObjs.Length);

                foreach (var sub in subObjs)
                {
                    results.Add(sub.Result);

                    // Reporting stops at the first result that is not Success. For example,
                    // Success, Fail, Success is dispatched as Success, Fail.
                    if (sub.Result != SubObjectiveResult.Success)
                        break;
                }

                var msg = new ObjectiveController.SetSubObjectiveStatusMessage();
                msg.Results = results.ToArray();
                msg.Dispatch();
            }
        }

        List<bool> GetStars(bool isWin)
        {
            // Three stars, all false. A loss returns them unchanged.
            var stars = new List<bool> { false, false, false };

            if (isWin)
            {
                var mod = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
                var param = mod.DuelSceneParameter as EventModeDuelSceneParameter;
                SubObjectiveBase[] subObjs = param.SubObjectives;

                // Only the first three objectives map to stars. With fewer objectives, the
                // remaining stars stay false.
                for (int i = 0; i < Math.Min(stars.Count, subObjs.Length); i++)
                {
                    stars[i] = subObjs[i].Result == SubObjectiveResult.Success;
                }
            }

            return stars;
        }
    }
}
