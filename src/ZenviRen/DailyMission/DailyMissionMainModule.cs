/*
 * Keeps the player's daily missions keyed by mission name, built by joining server progress with
 * the mission data loaded at login. Each call to LoadUserProgress rebuilds every item and
 * recomputes its disable flag from feature options, uniqueness, level and arena state. Showing the
 * menu and listing completed missions both reload first. Claiming a reward completes the mission
 * on the server, shows the reward mail, clears the indicator when nothing is left to claim, and
 * refreshes the popup.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Protocol;
using static ZenviRen.UnlockMessage;
using Melvezo;
using IxmeZa;
using SilvervineServerEngine;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using MVTCG.Network;
using Newtonsoft.Json.Linq;
using static ZenviRen.Sound.SoundModule;

namespace ZenviRen.DailyMission
{
    class DailyMissionMainModule : Module
    {
        /// <summary>
        /// This is null until the first login and is cleared and refilled in place by each reload,
        /// so holders of the reference, such as the popup, see the refill.
        /// </summary>
        public Dictionary<string, DailyMissionItem> Missions { get; private set; }

        [Injection] ServerDataModule serverData;
        Dictionary<string, DailyMissionData> Datas;

        [Handler]
        void OnHandle(LoginModule.LoginSuccessMessage msg)
        {
            // Both fields must be set before any other method runs, because LoadUserProgress
            // dereferences both.
            Datas = BundleResources.LoadEncodedJson<Dictionary<string, DailyMissionData>>("Data/DailyMissionData");
            Missions = new Dictionary<string, DailyMissionItem>();
            LoadUserProgress();
        }

        void LoadUserProgress()
        {
            var userLevel = serverData.User.LevelAndExp.TryRead().level;
            var list = serverData.User.DailyMission.ReadAll();

            Missions.Clear();
            foreach (var mission in list)
            {
                // Server entries with no matching mission data are skipped instead of throwing.
                if (!Datas.TryGetValue(mission.missionName, out var data))
                    continue;

                var dailyMission = new DailyMissionItem(data);
                // Progress is capped at the objective: progress 7 with ObjectiveCount 5 stores 5.
                dailyMission.CurrentCount = System.Math.Min(mission.progress, data.ObjectiveCount);
                dailyMission.IsDone = mission.rewardedTime.HasValue;
                CheckDisable(dailyMission, userLevel);
                // Add throws on a duplicate mission name from the server list.
                Missions.Add(mission.missionName, dailyMission);
            }
        }

        void CheckDisable(DailyMissionItem dailyMission, int userLevel)
        {
            dailyMission.IsDisable = false;

            // The checks run in order and the first match returns, so later conditions are not
            // evaluated.
            var option = FeatureMatrix.Get(dailyMission.Data.Feature);
            if (option == FeatureOption.Disable || option == FeatureOption.Hide)
            {
                dailyMission.IsDisable = true;
                return;
            }

            if (dailyMission.Data.IsUnique && dailyMission.IsDone)
            {
                dailyMission.IsDisable = true;
                return;
            }

            if (userLevel < dailyMission.Data.MinLevel)
            {
                dailyMission.IsDisable = true;
                return;
            }
            
            var moveTo = dailyMission.Data.MoveTo;
            // Arena missions always return here, so the ranking check below never applies to them.
            if (moveTo == MVStateModule.State.ArenaPreparation)
            {
                var arenaModule = GameSystem.FindModule<ArenaModule>();
                // A null Schedule disables the mission without calling IsAvailableArena.
                if (arenaModule.Schedule == null || false == arenaModule.IsAvailableArena())
                    dailyMission.IsDisable = true;
                return;
            }

            if (moveTo == MVStateModule.State.RankStandby)
            {
                var arenaModule = GameSystem.FindModule<RankingArenaModule>();
                // Only at the last tier does the mission depend on a running season; at other
                // tiers it stays enabled.
                if (arenaModule.IsLastTier())
                {
                    dailyMission.IsDisable = !arenaModule.IsRunningSeason(false);
                    return;
                }
            }
        }

        public void MoveToObjective(string name)
        {
            // The indexer throws KeyNotFoundException for an unknown name.
            var item = Missions[name];
            MoveToHelper.MoveToScene(item.Data.MoveTo);
            CloseMenu();
        }

        public void ShowMenu(bool isRefresh)
        {
            LoadUserProgress();

            new DailyMissionPopup.Show
            {
                DailyMissions = Missions,
                IsRefresh = isRefresh
            }.Dispatch();
        }

        public void CloseMenu()
        {
            new DailyMissionPopup.Hide().Dispatch();
        }

        public void ShowRewards(string name)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            // Everything in the success callback runs after the server answers; the failure
            // callback only logs.
            rpc.DailyMission.CompleteAsync(name, result =>
            {
                var mailModule = GameSystem.FindModule<MailModule>();
                var rewardKey = "DAILYMISSION_REWARD";
                var rewards = mailModule.PopRewards(rewardKey);
                new ModalModule.OpenMailRewardCall
                {
                    RewardKey = rewardKey,
                    RewardDataList = rewards
                }.Dispatch();

                // GetCompletedMissions reloads progress, so this check uses the state read after
                // completion.
                if (!GetCompletedMissions().Any())
                {
                    new ReddotMessage.UpdateIndicatorMessage
                    {
                        Type = IndicatorData.DailyMission,
                        IsIndicate = false
                    }.Dispatch();
                }

                new AlertGoalModule.DeleteKeyCall {Name = name}.Dispatch();
                // true refreshes the popup's list without calling Open again.
                ShowMenu(true);
            }, result =>
            {
                Trace.Error("Fail Get Reward" + result.msg);
            });
        }

        public List<DailyMissionItem> GetCompletedMissions()
        {
            // Because this rebuilds Missions, later GetCurrentMissions calls see fresh data.
            LoadUserProgress();

            return Missions.Values
                .Where(item => false == item.IsDisable && item.IsCompleted())
                .ToList();
        }

        public List<DailyMissionItem> GetCurrentMissions(MVStateModule.State state)
        {
            // No reload happens here; it reads whatever the last load left in Missions.
            return Missions.Values
                .Where(item => item.Data.MoveTo == state && false == item.IsDisable && false == item.IsCleared())
                .ToList();
        }
    }
}
