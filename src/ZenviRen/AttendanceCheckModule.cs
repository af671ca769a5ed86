/*
 * Tracks the player's weekly and monthly attendance rewards on the client, works out which daily
 * reward can be claimed, and drives the popups around claiming it. A login success rebuilds the
 * per-type reward state and calls the attend RPC. Update also calls Attend again once per entry
 * into minute 1 or 5 of the local clock. InitAttendanceData fills rewardInfos from the stored
 * attendance row and the reward sheet for today. The queries, popup openers and claim handlers all
 * read that dictionary, so it must be built before they run. A successful claim marks the entry
 * received, then either switches the popup to the other tab or closes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Protocol;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using EvtaRel;
using Melvezo;
using MVTCG.Network;
using SilvervineServerEngine;
using UnityEngine;

namespace ZenviRen
{
    public class AttendanceCheckModule : Module
    {
        /// <summary>
        /// Asks for the attendance popup to be refreshed with the weekly or monthly info, leaving
        /// the current tab as it is.
        /// </summary>
        public class RefreshCall : MessageBase
        {
            public bool IsWeekly { get; set; }
        }

        /// <summary>
        /// Handled as a coroutine that opens the attendance popup only when some reward is still
        /// unclaimed.
        /// </summary>
        public class AutoRewardCall : MessageBase
        {
        }

        private ServerDataModule serverData;
        private MailModule mailModule;
        /// <summary>
        /// Seconds of accumulated frame time between TryAttend checks.
        /// </summary>
        private readonly float checkTime = 1f;
        /// <summary>
        /// Claim state per reward type. It is null until InitAttendanceData runs, and a value can
        /// be null when no reward group covers today.
        /// </summary>
        private Dictionary<AttendanceRewardType, AttendanceRewardInfo> rewardInfos;
        private float timeSpan;
        /// <summary>
        /// Stays true for the whole qualifying minute, so the roughly once-per-second checks call
        /// Attend only on the first check of that minute.
        /// </summary>
        private bool isAttendTime;

        public override void OnRegistered()
        {
            base.OnRegistered();
            serverData = GameSystem.FindModule<ServerDataModule>();
            mailModule = GameSystem.FindModule<MailModule>();
        }

        public override void Update()
        {
            timeSpan += Time.deltaTime;
            if (timeSpan > checkTime)
            {
                TryAttend();
                // Resetting to 0 drops any overshoot, so checks come at least checkTime apart, not
                // exactly checkTime apart.
                timeSpan = 0;
            }
        }

        [Handler]
        private void OnHandle(LoginModule.LoginSuccessMessage msg)
        {
            // State is built before the RPC so handlers work right away; Attend's success callback
            // rebuilds it from the updated server row.
            InitAttendanceData();
            Attend();
        }

        [Handler]
        private void OnHandle(RefreshCall msg)
        {
            new AttendanceCheckMessage.UpdateAttendanceCheckPopup
            {
                // RewardInfo is null when that type has no current group.
                RewardInfo = msg.IsWeekly ? FindRewardInfo(AttendanceRewardType.Weekly) : FindRewardInfo(AttendanceRewardType.Monthly),
                ChangeTab = null
            }.Dispatch();
        }

        [Handler]
        private void OnHandle(AttendanceCheckMessage.RequestReward msg)
        {
            // The two branches differ only in the type claimed and the tab shown next. A weekly
            // claim moves to Monthly if Monthly is unclaimed, and the monthly branch does the
            // reverse.
            if (msg.IsWeekly)
            {
                var rpcModule = GameSystem.FindModule<RPCModule>();
                rpcModule.Account.ReceiveAttendanceRewardAsync(AttendanceRewardType.Weekly,
                    msg.RewardNameKey, msg.currentIndex, result =>
                    {
                        // Setting the flag locally lets IsRewardNotReceived and
                        // HasNotReceivedReward see the claim without a re-init.
                        var info = FindRewardInfo(AttendanceRewardType.Weekly);
                        if (info != null)
                            info.IsReceive = true;

                        new ModalModule.OpenAttendanceRewardPopup
                        {
                            // The popup shows a 1-based position, so currentIndex 0 is displayed
                            // as 1.
                            Index = msg.currentIndex + 1,
                            Rewards = new List<MailRewardData>(MailParser.Parse(result.parcel.Data))
                        }.Dispatch();

                        // RewardInfo here is the info just claimed, not the info of the tab being
                        // switched to.
                        if (IsRewardNotReceived(AttendanceRewardType.Monthly))
                        {
                            new AttendanceCheckMessage.UpdateAttendanceCheckPopup
                            {
                                ChangeTab = AttendanceCheckMessage.Tab.Monthly,
                                RewardInfo = info
                            }.Dispatch();
                        }
                        else
                        {
                            new AttendanceCheckMessage.CloseAttendanceCheckPopup().Dispatch();
                        }

                        AfterReward();
                    }, result =>
                    {
                        Trace.Error($"ReceiveAttendanceReward is Failed: {result.msg}");
                        // Errors are logged, and only the mismatch codes lead to a reload and a
                        // dialog.
                        ShowErrorMessage(result.msg, msg.IsWeekly);
                    });
            }
            else
            {
                var rpcModule = GameSystem.FindModule<RPCModule>();
                rpcModule.Account.ReceiveAttendanceRewardAsync(AttendanceRewardType.Monthly,
                    msg.RewardNameKey, msg.currentIndex, result =>
                    {
                        var info = FindRewardInfo(AttendanceRewardType.Monthly);
                        if (info != null)
                            info.IsReceive = true;

                        new ModalModule.OpenAttendanceRewardPopup
                        {
                            Index = msg.currentIndex + 1,
                            Rewards = new List<MailRewardData>(MailParser.Parse(result.parcel.Data))
                        }.Dispatch();

                        if (IsRewardNotReceived(AttendanceRewardType.Weekly))
                        {
                            new AttendanceCheckMessage.UpdateAttendanceCheckPopup
                            {
                                ChangeTab = AttendanceCheckMessage.Tab.Weekly,
                                RewardInfo = info
                            }.Dispatch();
                        }
                        else
                        {
                            new AttendanceCheckMessage.CloseAttendanceCheckPopup().Dispatch();
                        }

                        AfterReward();
                    }, result =>
                    {
                        Trace.Error($"ReceiveAttendanceReward is Failed: {result.msg}");
                        ShowErrorMessage(result.msg, msg.IsWeekly);
                    });
            }
        }

        [Handler]
        private void Handle(AttendanceCheckMessage.RequestCompReward msg)
        {
        }

        [Handler]
        private System.Collections.IEnumerator OnHandle(AutoRewardCall msg)
        {
            var tutorialModule = GameSystem.FindModule<TutorialModule>();
            // A missing TutorialModule counts as enabled.
            if (tutorialModule == null || tutorialModule.AttendanceCheckEnabled)
            {
                if (IsRewardNotReceived(AttendanceRewardType.Monthly) || IsRewardNotReceived(AttendanceRewardType.Weekly))
                {
                    // The popup opens 0.1 seconds after the handler starts.
                    yield return WaitFor.Seconds(0.1f);
                    OpenAttendanceCheckPopup();
                }
            }
        }

        public void InitAttendanceData()
        {
            // The dictionary is replaced outright, so IsReceive flags set by earlier claims are
            // overwritten by values derived from server rows. Both keys are always added, possibly
            // with null values.
            rewardInfos = new Dictionary<AttendanceRewardType, AttendanceRewardInfo>();
            rewardInfos.Add(AttendanceRewardType.Weekly, InitRewards(AttendanceRewardType.Weekly));
            rewardInfos.Add(AttendanceRewardType.Monthly, InitRewards(AttendanceRewardType.Monthly));
        }

        /// <summary>
        /// With no stored row, the result is index 0 of today's group. A row dated on or after
        /// today means already attended, so the row's sheet and index come back marked received.
        /// Otherwise the row moves on to the next index, restarts at 0, or yields null.
        /// </summary>
        private AttendanceRewardInfo InitRewards(AttendanceRewardType type)
        {
            var timezone = serverData.User.Account.TryRead().timezoneOffset;
            var now = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            // today is an epoch date under the attendance border in the account's timezone offset.
            // Its timestamp becomes the DateTime that groups are matched against.
            var today = EpochDate<EpochDateBorder.BorderAttendance>.FromTimestamp(now, timezone);
            var todayTimestamp = today.ToTimestamp(timezone);

            var rewardSheet = Data.DB.AttendanceRewardDataRepository.Rewards[type];
            var todayDateTime = todayTimestamp.ToDateTime(timezone.Timezone);

            var row = serverData.User.AttendanceReward.ReadByKey(type);
            if (row == null)
            {
                var currentGroup = FindCurrentRewardGroup(rewardSheet, todayDateTime);
                if (currentGroup == null)
                    return null;
                return new AttendanceRewardInfo(currentGroup.Name, 0, false);
            }

            if (row.date >= today)
                return new AttendanceRewardInfo(row.sheet, row.index, true);

            var group = FindCurrentRewardGroup(rewardSheet, todayDateTime);
            if (group == null)
                return null;

            // Example: row sheet "A" index 2, current group "A" with 7 daily rewards gives index
            // 3, unclaimed. At index 6, 6+1 is not below 7, so the code falls through to the
            // restart check.
            if (IsNextRewardAvailbale(row, group))
                return new AttendanceRewardInfo(group.Name, row.index + 1, false);

            // Null means the same group has run out of rewards and does not repeat.
            if (!IsRestartable(row, group))
                return null;

            return new AttendanceRewardInfo(group.Name, 0, false);
        }

        public bool HasNotReceivedReward()
        {
            return IsRewardNotReceived(AttendanceRewardType.Monthly) || IsRewardNotReceived(AttendanceRewardType.Weekly);
        }

        public bool IsRewardNotReceived(AttendanceRewardType type)
        {
            var info = FindRewardInfo(type);
            // A null info counts as nothing to claim, so it returns false.
            return info != null && !info.IsReceive;
        }

        public AttendanceRewardInfo FindRewardInfo(AttendanceRewardType type)
        {
            AttendanceRewardInfo info;
            // TryGetValue leaves info null for a missing key, but rewardInfos itself must already
            // exist or this call throws.
            rewardInfos.TryGetValue(type, out info);
            return info;
        }

        public void OpenAttendanceCheckPopup()
        {
            new ModalModule.OpenAttendanceCheckPopup
            {
                // A null weekly info gives IsWeekRewardReceive true and IsWeekPeriod false.
                IsMonthRewardReceive = !IsRewardNotReceived(AttendanceRewardType.Monthly),
                IsWeekRewardReceive = !IsRewardNotReceived(AttendanceRewardType.Weekly),
                IsWeekPeriod = FindRewardInfo(AttendanceRewardType.Weekly) != null
            }.Dispatch();
        }

        private void TryAttend()
        {
            // This uses the device's local clock, not the account timezone used in InitRewards.
            var now = DateTime.Now;
            if(now.Minute == 1 || now.Minute == 5)
            {
                if (!isAttendTime)
                    Attend();
                isAttendTime = true;
            }
            else
            {
                isAttendTime = false;
            }
        }

        private void Attend()
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Account.AttendAsync(result =>
            {
                InitAttendanceData();
                var popupId = "CUMULATIVE_REWARD";
                // Rewards stored under "CUMULATIVE_REWARD" are taken from mailModule and shown
                // 1.45 seconds later.
                var rewards = mailModule.PopRewards(popupId);
                new ModalModule.OpenMailRewardCall
                {
                    RewardKey = popupId,
                    RewardDataList = rewards
                }.DelayedDispatch(1.45f);
            }, result =>
            {
                // On failure only a log entry is written; rewardInfos keeps its previous contents.
                Trace.Error("Attend is Failed: " + result.msg);
            });
        }

        private void AfterReward()
        {
            // The indicator is cleared only when neither type has an unclaimed reward, counting
            // null infos as claimed.
            if (!HasNotReceivedReward())
            {
                new ReddotMessage.UpdateIndicatorMessage
                {
                    Type = Data.IndicatorData.AttendanceCheck,
                    IsIndicate = false
                }.Dispatch();
            }

            // This is dispatched after every successful claim, whether or not anything remains
            // unclaimed.
            new ToyModule.ToyLocalPush
            {
                localPushType = ToyModule.LocalPushType.AttendanceReward,
                pushMsg = Data.DB.LocalizationDataRepository.TranslateText("Text/Push/AttendanceReward"),
                hour = 9
            }.Dispatch();
        }

        private void ShowErrorMessage(string err, bool isWeekly)
        {
            if (err == "GROUP_MISMATCH" || err == "INDEX_MISMATCH")
            {
                // Reloading first means the confirm callback below reads the freshly built info.
                InitAttendanceData();

                new ModalModule.OpenDialogueMessage
                {
                    Description = Data.DB.LocalizationDataRepository.TranslateText("Text/EventMode/Popup/Error/INVALID_TIME"),
                    ConfirmText = Data.DB.LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    OnConfirmAction = () =>
                    {
                        new AttendanceCheckMessage.UpdateAttendanceCheckPopup
                        {
                            ChangeTab = null,
                            RewardInfo = isWeekly ? FindRewardInfo(AttendanceRewardType.Weekly) : FindRewardInfo(AttendanceRewardType.Monthly)
                        }.Dispatch();
                    }
                }.Dispatch();
            }
        }

        private static Data.AttendanceRewardGroupData FindCurrentRewardGroup(
            Dictionary<string, Data.AttendanceRewardGroupData> rewardSheet, DateTime todayDateTime)
        {
            // Keeps groups whose date range contains today, counting both ends. Of those it takes
            // the one with the latest StartDate, or null if none qualify.
            var availableGroups = rewardSheet.Values.Where(x => IsAvailableRewardGroup(x, todayDateTime));
            return availableGroups.OrderBy(x => x.StartDate).LastOrDefault();
        }

        private static bool IsNextRewardAvailbale(AttendanceRewardRow row, Data.AttendanceRewardGroupData group)
        {
            // Advancing requires the same group name and a next index still within DailyRewards.
            return row.sheet == group.Name && row.index + 1 < group.DailyRewards.Count;
        }

        private static bool IsRestartable(AttendanceRewardRow row, Data.AttendanceRewardGroupData group)
        {
            // Restarting at 0 is allowed when a different group is now current, or when the same
            // group has Repeat set.
            return row.sheet != group.Name || group.Repeat;
        }

        private static bool IsAvailableRewardGroup(Data.AttendanceRewardGroupData group, DateTime today)
        {
            return group.StartDate <= today && today <= group.EndDate;
        }
    }
}
