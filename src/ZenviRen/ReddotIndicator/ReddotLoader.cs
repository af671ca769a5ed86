/*
 * Builds the red-dot indicator state in response to messages. The init message dispatches an
 * AlertGoalModule init call and then fills the reddot module, while the reset message hands off to
 * the module's Reset. Filling runs in a fixed order: the module is initialised, saved per-content
 * flags are read from player prefs, and then each indicator that depends on current data is
 * refreshed.
 */
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.UI.MainMenu;
using Melvezo;
using System;
using UnityEngine.Timeline;

namespace ZenviRen.ReddotIndicator
{
    /// <summary>
    /// Holds no state of its own; all indicator state lives in the injected reddot module.
    /// </summary>
    class ReddotLoader : Module
    {
        [Injection]
        PlayerPrefsModule playerPrefsModule;
        [Injection]
        ReddotIndicatorModule reddotModule;

        /// <summary>
        /// Entry point for loading; the alert-goal init call is dispatched ahead of building the
        /// indicator tables.
        /// </summary>
        [Handler]
        void OnHandle(ReddotMessage.InitIndicatorMessage msg)
        {
            new ZenviRen.UI.Modal.AlertGoalModule.InitCall().Dispatch();
            this.InitInidcator();
        }

        [Handler]
        void OnHandle(ReddotMessage.ResetIndicatorMessage msg)
        {
            this.reddotModule.Reset();
        }

        void InitInidcator()
        {
            // Load & Init Reddot Indicator Status.
            this.reddotModule.InitModule();

            this.LoadSavedContentIndicatorStatus();

            this.LoadChangedIndicatorStatus();
        }

        void LoadSavedContentIndicatorStatus()
        {
            // Set Content Indicator Tables.
            foreach (IndicatorData IndicatorData in Enum.GetValues(typeof(IndicatorData)))
            {
                // Bottom-menu entries are not read from player prefs; they start as false and get
                // their real value in the second pass below.
                if (IndicatorData.IsBottomMenuType() == true)
                {
                    this.reddotModule.IndicatorData.ContentStatus.Add(IndicatorData, false);
                    continue;
                }

                // Other entries use a per-indicator key built by the module. The stored bool is
                // recorded in the table and, for guild types, is also pushed into the guild state.
                string contentKey = this.reddotModule.CreateContentIndicatorKey(IndicatorData);

                bool saveValue = this.playerPrefsModule.GetBool_Reddot(contentKey);
                this.reddotModule.IndicatorData.ContentStatus.Add(IndicatorData, saveValue);
                if (IndicatorData.IsGuildType() == true)
                {
                    this.reddotModule.SetGuildModuleState(IndicatorData, saveValue);
                }
            }

            // In this second pass, bottom-menu checks run only after the first loop has added an
            // entry for every enum value.
            foreach (IndicatorData IndicatorData in Enum.GetValues(typeof(IndicatorData)))
            {
                if (IndicatorData.IsBottomMenuType() == true)
                {
                    this.reddotModule.CheckBottomMenuIndicatorStatus(IndicatorData);
                }
            }
        }

        /// <summary>
        /// Refreshes each indicator whose state is recomputed from current data rather than saved
        /// flags, after the saved table has been loaded.
        /// </summary>
        void LoadChangedIndicatorStatus()
        {
            this.reddotModule.UpdateDailyMissionIndicator();
            this.reddotModule.UpdateAttendanceIndicatorStatus();

            this.reddotModule.UpdateMailIndicatorStatus();

            this.reddotModule.UpdateFriendIndicatorStatus();

            this.reddotModule.UpdateGuildIndicatorStatus();
            this.reddotModule.UpdateGuildJoinRequestIndicatorStatus();
            this.reddotModule.UpdateGuildChatIndicatorStatus();
            this.reddotModule.UpdateGuildCardRequestableIndicatorStatus();


            this.reddotModule.UpdateCardIndicatorStatus();
            this.reddotModule.LoadLeaderIndicatorStatus();
            this.reddotModule.CheckAndUpdateShopIndicator();
            this.reddotModule.UpdateNoticeIndicatorStatus();
            this.reddotModule.UpdateCollectionIndicatorStatus();
            this.reddotModule.UpdateTrialIndicatorStatus();
            this.reddotModule.UpdateChallengeIndicatorStatus();
            this.reddotModule.UpdateArenaIndicatorStatus();
            this.reddotModule.UpdateSpecialOpsIndicatorStatus();
            this.reddotModule.UpdateDailyStageIndicatorStatus();
        }
    }
}
