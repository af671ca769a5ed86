/*
 * Receives reddot, friend and guild messages plus server table-update notifications, and turns
 * each into calls on ReddotIndicatorModule that set or recompute indicator state. Every handler
 * returns at once while reddotModule.IsInit is false, so events that arrive before initialisation
 * are dropped, not queued. A few handlers also write flags through PlayerPrefsModule or dispatch a
 * follow-up SetEventQuestReddotCall. Table updates are bound by string keys such as "update_card",
 * and several of them trigger a chain of status recomputations.
 */
using System;
using System.Linq;
using ZenviRen.Data;
using Melvezo;
using MVTCG.Network;

namespace ZenviRen.ReddotIndicator
{
    using static ZenviRen.Data.DB;
    internal class ReddotController : Module
    {
        /// <summary>
        /// Injected instance used by the guild-reset and notice handlers. The guild card request
        /// handler fetches its own local copy through GameSystem.FindModule instead.
        /// </summary>
        [Injection]
        private PlayerPrefsModule playerPrefsModule;

        [Injection]
        private ReddotIndicatorModule reddotModule;

        [Handler]
        private void OnHandle(ReddotMessage.UpdateIndicatorMessage msg)
        {
            // Each handler in this class starts with the same guard, so nothing runs before the
            // module has initialised.
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.UpdateIndicator(msg.Type, msg.IsIndicate);
        }

        [Handler]
        private void OnHandle(ReddotMessage.RemoveCardIndicatorMessage msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.RemoveCardIndicator();
        }

        [Handler]
        private void OnHandle(ReddotMessage.RemoveLeaderIndicatorMessage msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.RemoveLeaderIndicator();
        }

        [Handler]
        private void OnHandle(FriendInvitedMessage msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // Friend invites and friend acceptances both switch the Friend indicator on. No
            // handler here switches it off.
            reddotModule.SetContentIndicator(IndicatorData.Friend, true);
        }

        [Handler]
        private void OnHandle(FriendAcceptedMessage msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.SetContentIndicator(IndicatorData.Friend, true);
        }

        [Handler]
        private void OnHandle(GuildAcceptedMessage msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // Guild acceptance, a guild kick and UpdateGuildReddotCall all trigger the same full
            // guild status recompute.
            reddotModule.UpdateGuildIndicatorStatus();
        }

        [Handler]
        private void OnHandle(GuildKickedMessage msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.UpdateGuildIndicatorStatus();
        }

        [Handler]
        private void OnHandle(ReddotMessage.UpdateGuildReddotCall msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.UpdateGuildIndicatorStatus();
        }

        [Handler]
        private void OnHandle(ReddotMessage.UpdateGuildCardRequestReddotCall msg)
        {
            // This local hides the injected field of the same name within this handler.
            PlayerPrefsModule playerPrefsModule;
            if (!reddotModule.IsInit)
            {
                return;
            }

            playerPrefsModule = GameSystem.FindModule<PlayerPrefsModule>();
            // Save is called only when a key was actually deleted, so nothing is written when the
            // key was absent. The key is removed before the recompute below runs.
            if (playerPrefsModule.DeleteKeyWithoutSave(ReddotIndicatorModule.GUILD_CARDREQUESTABLE_PLAYERPREFS_KEY))
            {
                playerPrefsModule.Save();
            }

            reddotModule.UpdateGuildCardRequestableIndicatorStatus();
        }

        [Handler]
        private void OnHandle(ReddotMessage.UpdateGuildJoinRequestReddotCall msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.UpdateGuildJoinRequestIndicatorStatus();
        }

        [Handler]
        private void OnHandle(ReddotMessage.CleanGuildRequestsCall msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // Clears the join-request indicator directly instead of recomputing it from data.
            reddotModule.UpdateIndicator(IndicatorData.GuildJoinRequest, false);
        }

        [Handler]
        private void OnHandle(ReddotMessage.RemoveAllGuildIndicatorStatus msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // Walks every enum value and keeps only the guild group (GuildChat, GuildJoinRequest,
            // DonateCard, GuildJoin, GuildCardRequestable). Entries that ContentStatus does not
            // contain are skipped, so no new keys are added.
            var values = Enum.GetValues(typeof(IndicatorData));
            foreach (var item in values)
            {
                var indicatorData = (IndicatorData)item;
                if (!indicatorData.IsGuildType())
                {
                    continue;
                }

                if (reddotModule.IndicatorData.ContentStatus.ContainsKey(indicatorData))
                {
                    // The status is set to false before the bottom-menu check, so that check sees
                    // the cleared value. The false value is then saved under the content key.
                    reddotModule.IndicatorData.ContentStatus[indicatorData] = false;
                    reddotModule.CheckBottomMenuIndicatorStatus(indicatorData);
                    var key = reddotModule.CreateContentIndicatorKey(indicatorData);
                    playerPrefsModule.SaveBoolIfChanged_Reddot(key, false);
                }
            }
        }

        [Handler]
        private void OnHandle(ReddotMessage.CheckBottomMenuIndicatorMessage msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.CheckBottomMenuIndicatorStatus(msg.Type);
        }

        [Handler]
        private void OnHandle(ReddotMessage.UpdateShopCall msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.CheckAndUpdateShopIndicator();
        }

        [Handler]
        private void OnHandle(ReddotMessage.UpdateEventModeCall msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // Both event statuses are refreshed before the follow-up message is dispatched, so its
            // receivers act on updated state.
            reddotModule.UpdateEventQuestIndicatorStatus();
            reddotModule.UpdateEventStageIndicatorStatus();
            new ReddotMessage.SetEventQuestReddotCall().Dispatch();
        }

        [Handler]
        private void OnHandle(ReddotMessage.UpdateSpecialOpsReddotCall msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.UpdateSpecialOpsIndicatorStatus();
        }

        [Handler("update_card")]
        private void OnUpdateCard(ServerDataModule.TableUpdated msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // A card table change can affect three indicators: card, collection and special ops.
            reddotModule.UpdateCardIndicatorStatus();
            reddotModule.UpdateCollectionIndicatorStatus();
            reddotModule.UpdateSpecialOpsIndicatorStatus();
        }

        [Handler("update_leader")]
        private void OnUpdateLeader(ServerDataModule.TableUpdated msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // Only the names of the changed keys are passed on; their values are not used.
            var targetKeyList = msg.Changes.Keys.ToList();
            reddotModule.UpdateLeaderIndicatorStatus(targetKeyList);
        }

        [Handler("update_story")]
        private void OnUpdateStory(ServerDataModule.TableUpdated msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            var changes = msg.Changes.Keys.ToList();

            // The check uses culture-sensitive, case-sensitive StartsWith on each changed key. A
            // key that does not begin with lowercase "special" triggers no refresh, and an empty
            // change set does nothing.
            if (changes.Exists(x => x.StartsWith("special")))
            {
                reddotModule.UpdateCollectionIndicatorStatus();
                reddotModule.UpdateSpecialOpsIndicatorStatus();
            }
        }

        [Handler("update_dailyMission")]
        private void OnUpdateDailyMission(ServerDataModule.TableUpdated msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // A daily mission table update refreshes six indicators in sequence, not only the
            // daily mission one.
            reddotModule.UpdateDailyMissionIndicator();
            reddotModule.UpdateTrialIndicatorStatus();
            reddotModule.UpdateChallengeIndicatorStatus();
            reddotModule.UpdateArenaIndicatorStatus();
            reddotModule.UpdateSpecialOpsIndicatorStatus();
            reddotModule.UpdateDailyStageIndicatorStatus();
        }

        [Handler("update_quest")]
        private void OnUpdateQuest(ServerDataModule.TableUpdated msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // Like the event mode handler, but only the quest status is recomputed before the
            // follow-up dispatch.
            reddotModule.UpdateEventQuestIndicatorStatus();
            new ReddotMessage.SetEventQuestReddotCall().Dispatch();
        }

        [Handler("update_eventStageRecord")]
        private void OnUpdateEventStageRecord(ServerDataModule.TableUpdated msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.UpdateEventStageIndicatorStatus();
        }

        [Handler("update_mail")]
        private void OnUpdateMail(ServerDataModule.TableUpdated msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            reddotModule.UpdateMailIndicatorStatus();
        }

        [Handler]
        private void OnHandle(ReddotMessage.UpdateNoticeIndicatrStatus msg)
        {
            if (!reddotModule.IsInit)
            {
                return;
            }

            // The key combines the notice key with the string form of
            // CardRenewalDataRepository.EndTime, so each distinct end time gets its own stored
            // flag, which is set to true here.
            var time = CardRenewalDataRepository.EndTime;
            var key = reddotModule.CreateIndicatorKey(reddotModule.NoticeIndicatorKey, time.ToString());
            playerPrefsModule.SaveBoolIfChanged_Reddot(key, true);
        }
    }
}
