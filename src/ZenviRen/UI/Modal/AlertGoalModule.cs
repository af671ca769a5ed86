/*
 * Shows goal-clear alert popups one at a time and keeps a per-goal flag in player prefs once an
 * alert has fired. ClearGoal sets that flag, waits for a duel's reward screen to close if needed,
 * then opens the popup or queues it; ClosePopup shows the next queued alert. MoveToGoal switches
 * to the goal's state and clicks its menu after the transition. InitCall clears the flags of
 * incomplete daily missions. OnRegistered must run before any handler, because it sets the module
 * fields they use.
 */
using EvtaRel.Duel;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.DailyMission;
using ZenviRen.UI.Modal;
using Melvezo;
using UnityEngine;

namespace ZenviRen.UI.Modal
{
    public class ClearGoalData
    {
        #region Properties

        public string Name;
        public string Comment;
        public MVStateModule.State Move;
        public string Menu;
        #endregion
    }

    public class AlertGoalModule : Module
    {
        /// <summary>
        /// Each key is this prefix plus the goal name, e.g. "AlertGoal:MissionA".
        /// </summary>
        private static readonly string PREFS_KEY = "AlertGoal:";

        #region Classes

        public class ClearGoal : MessageBase
        {
            public string Name;
            public string Comment;
            public MVStateModule.State Move;
            public string Menu;
        }

        public class DeleteKeyCall : MessageBase
        {
            public string Name;
        }

        public class InitCall : MessageBase
        {
        }

        #endregion
        #region Fields
        private PlayerPrefsModule playerPrefsModule;
        private MVStateModule mvStateModule;
        private System.Collections.Generic.Queue<ClearGoalData> queue = new System.Collections.Generic.Queue<ClearGoalData>();
        /// <summary>
        /// Set by OpenMessage and cleared only when a close finds the queue empty; while it is set,
        /// new alerts are queued.
        /// </summary>
        private bool isShowing;
        #endregion
        #region Handlers

        [Melvezo.Handler]
        private void Handler(InitCall msg)
        {
            // Deletes are not saved one at a time, and Save runs once only if at least one key was
            // removed, so incomplete missions can alert again.
            bool isTriggered = false;

            var dailyMissionMainModule = GameSystem.FindModule<DailyMission.DailyMissionMainModule>();
            foreach (var mission in dailyMissionMainModule.Missions.Values)
            {
                if (mission.IsCompleted())
                {
                    continue;
                }

                string key = PREFS_KEY + mission.Data.Name;
                if (playerPrefsModule.GetBool(key))
                {
                    playerPrefsModule.DeleteKeyWithoutSave(key);
                    isTriggered = true;
                }
            }
            if (isTriggered)
            {
                playerPrefsModule.Save();
            }
        }

        [Melvezo.Handler]
        private IEnumerator Handler(ClearGoal msg)
        {
            string key = PREFS_KEY + msg.Name;

            StoryHistoryModule.GetMaxFinishedQuery query = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.CampaignStage, StageDifficulty.Normal);
            bool query_result = query.Query(null);
            // A failed query counts as not ready, as does a last finished normal campaign stage ID
            // below 100002.
            bool isReadyForCampaign = query_result && query.LastID >= 100002;

            if (isReadyForCampaign)
            {
                if (!playerPrefsModule.GetBool(key))
                {
                    // The flag is set before any wait, so a repeat ClearGoal for the same name is
                    // skipped; OpenMessage saves it later.
                    playerPrefsModule.SetBoolWithoutSave(key, true);
                    if (mvStateModule.CurrentState == MVStateModule.State.Duel)
                    {
                        yield return Melvezo.WaitFor.Message<PlayRewardModule.ExitPlayReward>();
                    }

                    var data = new ClearGoalData { Name = msg.Name, Comment = msg.Comment, Move = msg.Move, Menu = msg.Menu };

                    if (isShowing == false)
                    {
                        OpenMessage(data);
                    }
                    else
                    {
                        queue.Enqueue(data);
                    }
                }
            }
            else
            {
                // The flag is stored even before the player is ready, so this alert stays
                // suppressed until InitCall or DeleteKeyCall removes the key.
                playerPrefsModule.SaveBoolIfChanged(key, true);
            }
        }

        [Melvezo.Handler]
        private IEnumerator Handler(AlertGoalPopup.ClosePopup msg)
        {
            // Polls each frame until the popup is hidden, then opens queued alerts in arrival
            // order.
            while (AlertGoalPopup.IsShow)
            {
                yield return Melvezo.WaitFor.Update();
            }

            if (queue.Count > 0)
            {
                ClearGoalData data = queue.Dequeue();
                OpenMessage(data);
            }
            else
            {
                isShowing = false;
            }
        }

        [Melvezo.Handler]
        private IEnumerator Handler(AlertGoalPopup.MoveToGoal msg)
        {
            if (mvStateModule.CurrentState != msg.ClearGoalData.Move)
            {
                if (msg.ClearGoalData.Move == MVStateModule.State.EventMode)
                {
                    new MVStateModule.SwitchToEventMode().Dispatch();
                }
                else
                {
                    new MVStateModule.SwitchToState(msg.ClearGoalData.Move).Dispatch();
                }
            }
            // Waits a frame, then waits through any scene transition and until display, so the
            // menu click reaches the new screen.
            yield return WaitFor.Update();

            ZenviRen.Presentation.SceneTransition sceneTransition = GameSystem.FindModule<ZenviRen.Presentation.SceneTransition>();
            while (sceneTransition != null && sceneTransition.InTransition())
            {
                yield return WaitFor.Update();
            }

            yield return WaitFor.OnDisplaying();

            // With a null or empty Menu, only the state switch happens.
            if (!msg.ClearGoalData.Menu.IsNullOrEmpty())
            {
                new MVUIInputModule.MVUIClick().Dispatch(msg.ClearGoalData.Menu);
            }
        }

        [Melvezo.Handler]
        private void Handler(DeleteKeyCall msg)
        {
            string key = PREFS_KEY + msg.Name;
            playerPrefsModule.DeleteKey(key);
        }
        #endregion
        #region Functions
        public AlertGoalModule()
        {
        }

        public override void OnRegistered()
        {
            playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
            mvStateModule = GameSystem.FindModule<MVStateModule>();
        }

        private void OpenMessage (ClearGoalData data)
        {
            // Saving here writes the flags that ClearGoal set without saving.
            isShowing = true;
            playerPrefsModule.Save();

            // This mutates the queued data, so the popup receives "[label] comment".
            string menu = "[" + LocalizationDataRepository.TranslateText("Text/MainUI/MainUILayoutCanvas/DailyMission/DailyMissionScrollItem_New/Select/ButtonGroup/After/AfterText/0018BB08") + "] ";
            data.Comment = menu + data.Comment;

            ModalModule.OpenAlertGoalPopup  _openAlertGoalPopup = new ModalModule.OpenAlertGoalPopup();
            _openAlertGoalPopup.ClearGoalData = data;
            _openAlertGoalPopup.Dispatch();
        }
        #endregion
    }
}
