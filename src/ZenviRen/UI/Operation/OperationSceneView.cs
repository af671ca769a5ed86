/*
 * Builds the operation stage screen and keeps its reset countdown running. When an init message
 * arrives, each stage icon is given its state and data, the daily reset time is shown as a 12-hour
 * clock, and a once-per-second coroutine counts down to that time. A stage popup request waits
 * until the stage's icon exists before the start modal opens, and a reset button asks the server
 * to force a trial reset. The countdown coroutine is created once in Awake, restarted on every
 * init, and cancelled on destroy.
 */
using System;
using System.Collections;
using ZenviRen.Data;
using ZenviRen.Localization;
using static ZenviRen.OperationMessage;
using static ZenviRen.Protocol.SilvervineRPC;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using SilvervineServerEngine;
using UnityEngine;
using UnityEngine.UI;
using Timestamp = SilvervineServerEngine.Timestamp;
using Timezone = SilvervineServerEngine.Timezone;

namespace ZenviRen.UI.Operation
{
    using static ZenviRen.Data.DB;
    class OperationSceneView : MVUIPartBehaviour
    {
        [SerializeField] private Transform operationGroup;
        [SceneObject("./Text_RemainTime")] Text remainTimeText;
        [SceneObject("./Text_ResetTime")] Text resetTimeText;

        /// <summary>
        /// Next reset moment, shared by OnInitView, which sets it, and RemainTimeChore, which
        /// counts down to it.
        /// </summary>
        Timestamp resetDate;

        Chore remainTimeChore;

        protected override void Awake()
        {
            base.Awake();

            remainTimeChore = Chore.Create(RemainTimeChore);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            remainTimeChore.Cancel();
        }

        [Handler]
        void OnInitView(InitStageCall msg)
        {
            // Stays true while every stage so far is cleared. The first uncleared stage becomes
            // Current and clears the flag, so all later icons are Locked. Example: cleared,
            // cleared, open, open gives Complete, Complete, Current, Locked.
            bool finish = true;
            foreach (var item in operationGroup.GetComponentsInChildren<OperationStageIcon>())
            {
                // Sibling index is zero-based while the stage number passed to the converter
                // starts at 1.
                var index = StoryModeConverter.GetStageModeIndex(StoryModeConverter.StageMode.Operation, item.transform.GetSiblingIndex() + 1);
                var stageData = msg.Data[index];
                var opDeckInfo = OperationDataManager.operationDecks[item.transform.GetSiblingIndex()];
                var opLeader = OperationDataManager.GetDeckInfo(opDeckInfo.userName);

                if (!finish)
                    item.Init(OperationStageIcon.IconStatus.Locked, opDeckInfo.level, opLeader, index, opDeckInfo.userName, item.transform.GetSiblingIndex());
                else
                {
                    if (stageData.ClearData.IsCleared())
                        item.Init(OperationStageIcon.IconStatus.Complete, opDeckInfo.level, opLeader, index, opDeckInfo.userName, item.transform.GetSiblingIndex());
                    else
                    {
                        item.Init(OperationStageIcon.IconStatus.Currtent, opDeckInfo.level, opLeader, index, opDeckInfo.userName, item.transform.GetSiblingIndex());
                        finish = false;
                    }
                }
            }

            var serverUserModule = GameSystem.FindModule<MVTCG.Network.ServerDataModule>();
            var timezone =  serverUserModule.User.Account.TryRead().timezoneOffset;
            // Reset date is read in the account's timezone offset, and one day is added to get the
            // next reset.
            resetDate = msg.ResetDate.ToTimestamp(timezone) + TimeSpan.FromDays(1);
            var time = TimeZone.CurrentTimeZone.ToLocalTime(resetDate.ToDateTime(Timezone.UTC));
            var AMPM = "AM";
            var hour = time.Hour;
            var minute = time.Minute;

            // Converts to a 12-hour clock. For example, 15:05 becomes "PM 03:05", and 12:30 stays
            // "PM 12:30".
            if (time.Hour >= 12)
            {
                AMPM = "PM";
                if (hour > 12)
                    hour -= 12;
            }
            resetTimeText.CheckDefaultFont().text = string.Format("{0} {1:00}:{2:00}", AMPM, hour, minute);
            // Cancel before Execute so that a repeated init restarts the countdown instead of
            // running two loops.
            remainTimeChore.Cancel();
            remainTimeChore.Execute();

            // The reset request is sent only after the icons and times have been drawn.
            if(msg.IsResettable)
                new ResetStageCall().Dispatch();
        }

        IEnumerator RemainTimeChore()
        {
            // Works in UTC on both sides, so the subtraction does not depend on the device's zone.
            var nowStamp = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            while (true)
            {
                if (resetDate > nowStamp)
                {
                    nowStamp = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
                    var time = resetDate - nowStamp;
                    // Drops fractional seconds so TimeSpan.ToString prints whole seconds, such as
                    // 03:12:45 instead of 03:12:45.4821.
                    time = TimeSpan.FromSeconds(Math.Floor(time.TotalSeconds));
                    remainTimeText.CheckDefaultFont().text = time.ToString();
                }
                else
                    yield break;

                yield return WaitFor.Seconds(1);
            }
        }

        [Handler]
        IEnumerator OnShowPopup(ShowOperationAddIcon msg)
        {
            OperationData opData;

            while (true)
            {
                opData = OperationDataManager.GetOperationDataByID(msg.StageID);
                // Polls once a second until the stage number fits within the icon children, and
                // only then opens the start modal without its presentation.
                if (opData.Number > operationGroup.transform.childCount)
                {
                    yield return WaitFor.Seconds(1);
                    continue;
                }
                
                else
                {
                    new UI.Modal.ModalModule.OpenOperationStartMessage
                    {
                        StageID = msg.StageID,
                        IsPresentationOn = false
                    }.Dispatch();
                    break;
                }
            }
        }
        
        [Handler]
        void OnResetStage(ResetStageButtonCall msg)
        {
            var rpc = GameSystem.FindModule<MVTCG.Network.RPCModule>();

            // The success callback does nothing, and a failure only logs the server message.
            rpc.Testing.ForceResetTrialAsync(
                result =>
                {

                },
                result =>
                {
                    Trace.Error("ForceResetTrialAsync is Failed: " + result.msg);
                }
            );
        }
    }
}
