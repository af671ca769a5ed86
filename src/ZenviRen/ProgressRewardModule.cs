/*
 * Watches progress-reward table updates and raises a goal alert that sends the player to the main
 * menu once ExtraExp progress equals the ExtraExp common constant.
 */
using MVTCG.Network;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using Melvezo;
using UnityEngine;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    class ProgressRewardModule : Module
    {
        [Melvezo.Handler("update_progressReward")]
        void OnUpdateProgressReward(ServerDataModule.TableUpdated msg)
        {
            var serverDataModule = Melvezo.GameSystem.FindModule<ServerDataModule>();
            if (serverDataModule == null)
                return;

            // Updates whose Changes have no "ExtraExp" key are ignored.
            if (!msg.Changes.ContainsKey("ExtraExp"))
                return;

            // 활동석 진행도
            var currentActivityPoint =
	            serverDataModule.User.ProgressRewardRow.ReadByKey("ExtraExp")?.progress ?? 0;
            var maxActivityPoint = CommonConstants["ExtraExp"];
            var levelTableData = LevelTableData.GetLevelTableData();
            
            Debug.LogFormat("OnUpdateProgressReward - currentActivityPoint : {0}", currentActivityPoint);

            // Only exact equality triggers the alert. With a constant of 100, progress of 100
            // raises it, but 99 or 101 does not.
            if (currentActivityPoint == maxActivityPoint)
            {
                // 초과한 활동석 경고 메세지 
                var clearGoal = new AlertGoalModule.ClearGoal();
                // The goal name embeds the maximum user level, so a maximum of 50 gives
                // "ActivityPointMaxAt50".
                clearGoal.Name = $"ActivityPointMaxAt{levelTableData.MaxUserLevel}";
                clearGoal.Comment = LocalizationDataRepository.TranslateText("Text/BonusExpAlert");
                clearGoal.Move    = MVStateModule.State.MainMenu;
                clearGoal.Dispatch(null);
            }
        }
    }
}
