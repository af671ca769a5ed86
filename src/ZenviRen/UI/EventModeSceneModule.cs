/*
 * Runs the event-mode or daily-stage list screen and the popups opened from it. On registration it
 * pushes a UI history entry, refreshes event news, loads saved progress and starts one cover and
 * one decoration download coroutine per scroll item. InitUI waits until the shared loadingCount is
 * back to zero, moves completed items to the end of the list and hands the list to the UI.
 * Handlers then react to taps on stage groups, stages, news items and quest rewards.
 * OpenEventStage does nothing until InitUI has stored scrollDataList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.Protocol;
using ZenviRen.UI.Modal;
using Melvezo;
using MVTCG.Network;
using UnityEngine;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// 해당 이벤트모드 화면 기능과 UI를 관리하는 모듈
    /// </summary>
    public class EventModeSceneModule : Module
    {
        /// <summary>
        /// Message carrying the stage to start; its handler creates the duel only while the stage's
        /// group is inside its time window.
        /// </summary>
        public class StartStage : MessageBase
        {
            public int StageId;
        }

        /// <summary>
        /// Message that opens a stage group's popup by group ID; when OpenPopupStageId has a value,
        /// that stage's start popup is also opened half a second later.
        /// </summary>
        public class OpenEventStage : MessageBase
        {
            public string StageGroupId;
            public int? OpenPopupStageId;
        }

        /// <summary>
        /// Query answered by the GetComplete handler, which returns IsComplete for EventScrollData.
        /// </summary>
        public class GetComplete : QueryBase
        {
            public EventScrollData EventScrollData;
        }

        ServerDataModule serverDataModule;
        EventNewsModule eventNewsModule = null;

        /// <summary>
        /// Null until InitUI runs. It is the same list object that InitUI reorders and dispatches,
        /// so lookups by the OpenEventStage handler see the final order.
        /// </summary>
        List<IScrollItemData> scrollDataList = null;
        /// <summary>
        /// Number of image coroutines still running. Each coroutine raises it when it starts and
        /// lowers it at its end, and InitUI polls it every frame until it reaches zero.
        /// </summary>
        int loadingCount = 0;

        /// <summary>
        /// Chooses which history entry is pushed and is passed to GetEventScrollItems to pick which
        /// items are listed.
        /// </summary>
        bool isDailyEvent = false;

        public EventModeSceneModule(bool isDailyEvent)
        {
            this.isDailyEvent = isDailyEvent;
        }

        /// <summary>
        /// The two modules are looked up before Initialize runs because its callback and the
        /// handlers below use them.
        /// </summary>
        public override void OnRegistered()
        {
            base.OnRegistered();

            serverDataModule = GameSystem.FindModule<ServerDataModule>();
            eventNewsModule = GameSystem.FindModule<EventNewsModule>();

            if (isDailyEvent == true)
            {
                new UIHistoryModule.PushHistory
                {
                    Name = "DailyStage",
                    NameKey = "Text/UIHistory/UIHistoryData/Name/DailyStage",
                }.Dispatch();
            }
            else
            {
                new UIHistoryModule.PushHistory
                {
                    Name = "EventMode",
                    NameKey = "Text/UIHistory/UIHistoryData/Name/EventMode",
                }.Dispatch();
            }

            Initialize();
        }

        /// <summary>
        /// Also called again from the time-window error dialogs, so the whole list, its images and
        /// its ordering are rebuilt from fresh news and progress data.
        /// </summary>
        void Initialize()
        {
            // Everything below runs in the callback, after the news data has been refreshed.
            eventNewsModule.UpdateEventNews(() =>
            {
                // load data 
                EventModeDataRepository.LoadProgress();

                List<EventScrollData> items = eventNewsModule.GetEventScrollItems(isDailyEvent);

                // load image
                foreach (EventScrollData data in items)
                {
                    // Each download adjusts loadingCount while it works, so InitUI waits for the
                    // textures to be set on the data objects before the list reaches the UI.
                    Chore.Execute(LoadingWebCoverImage(data));
                    Chore.Execute(LoadingWebDecoImage(data));
                }

                Chore.Execute(InitUI(items.SelectCastable<IScrollItemData>().ToList()));
            });
        }

        /// <summary>
        /// If ImageUrl is not an absolute URI, nothing is downloaded and CoverImageTexture is left
        /// as it was, but the counter is still raised and lowered, so InitUI is not blocked.
        /// </summary>
        IEnumerator LoadingWebCoverImage(EventScrollData data)
        {
            loadingCount++;

            if (Uri.IsWellFormedUriString(data.EventNewsItem.ImageUrl, UriKind.Absolute) == true)
            {
                string webPath = data.EventNewsItem.ImageUrl;
                // The cache file name is the text after the last slash, so a URL ending in
                // /banners/cover.png is cached as EventImageCache/cover.png under
                // persistentDataPath. Two URLs with the same final segment share one cache file.
                string fileName = webPath.Substring(webPath.LastIndexOf("/") + 1);
                string localPath = Application.persistentDataPath + "/EventImageCache/" + fileName;

                PathEx.AssurePath(localPath);

                HttpModule.LoadRequest loadRequest = new HttpModule.LoadRequest
                {
                    WebPath = webPath,
                    LocalCachePath = localPath,
                    FallbackToCache = true,
                };
                yield return WaitFor.Reply(loadRequest);

                if (loadRequest.Success == true && loadRequest.Data != null)
                {
                    if (eventNewsModule != null)
                    {
                        // The 0x0 size is replaced by the decoded image size when LoadImage runs.
                        // Passing true marks the texture non-readable after upload.
                        // HideAndDontSave keeps Unity from saving it or unloading it as unused, so
                        // it lives until it is destroyed explicitly.
                        Texture2D texture = new Texture2D(0, 0, TextureFormat.RGBA32, false);

                        texture.LoadImage(loadRequest.Data, true);
                        texture.hideFlags = HideFlags.HideAndDontSave;
                        data.CoverImageTexture = texture;
                    }
                }
            }

            loadingCount--;
        }

        /// <summary>
        /// Unlike the cover loader, this one only raises loadingCount when decoration data exists
        /// for the item's LinkTarget. Items without decorations therefore add nothing to the count.
        /// </summary>
        IEnumerator LoadingWebDecoImage(EventScrollData data)
        {
            if (EventModeDataRepository.ContainsDecorationData(data.EventNewsItem.LinkTarget) == true)
            {
                loadingCount++;

                EventModeDecorationData decorationData = EventModeDataRepository.GetDecorationData(data.EventNewsItem.LinkTarget);

                if (Uri.IsWellFormedUriString(decorationData.ImagePath, UriKind.Absolute) == true)
                {
                    string webPath = decorationData.ImagePath;
                    string fileName = webPath.Substring(webPath.LastIndexOf("/") + 1);
                    string localPath = Application.persistentDataPath + "/EventImageCache/" + fileName;

                    PathEx.AssurePath(localPath);

                    HttpModule.LoadRequest loadRequest = new HttpModule.LoadRequest
                    {
                        WebPath = webPath,
                        LocalCachePath = localPath,
                        FallbackToCache = true,
                    };
                    yield return WaitFor.Reply(loadRequest);

                    if (loadRequest.Success == true && loadRequest.Data != null)
                    {
                        if (eventNewsModule != null)
                        {
                            Texture2D texture = new Texture2D(0, 0, TextureFormat.RGBA32, false);

                            texture.LoadImage(loadRequest.Data, true);
                            texture.hideFlags = HideFlags.HideAndDontSave;
                            data.DecoIamgeTexture = texture;
                        }
                    }
                }

                loadingCount--;
            }
        }

        /// <summary>
        /// Waits one frame at a time until all downloads have finished, then partitions the list in
        /// place. The order inside each part is kept, so [A done, B, C done, D] becomes [B, D, A,
        /// C]. IsComplete runs twice per item, once for FindAll and once for RemoveAll.
        /// </summary>
        IEnumerator InitUI(List<IScrollItemData> items)
        {
            while (loadingCount > 0)
            {
                yield return null;
            }
            scrollDataList = items;
            List<IScrollItemData> compeleteScrollItems = items.FindAll(data => IsComplete(data as EventScrollData));
            items.RemoveAll(data => IsComplete(data as EventScrollData));
            items.AddRange(compeleteScrollItems);
            new EventModeUI.Initialize
            {
                IsDailyEvent = isDailyEvent,
                EventModeScrollDataList = items,
            }
            .Dispatch();

            // Ends the scene transition only after the UI has been given its data.
            new SceneTransition.ManualWaitFinish().Dispatch();
        }

        /// <summary>
        /// Stage groups count as complete only when every stage has reached its MaxClearCount; a
        /// failed clear-count query counts as zero clears, and a group with no stages is complete.
        /// News items are complete when their quest group was rewarded, or when the group has no
        /// products of its own and none of its quests is still unreceived. Any other type,
        /// including null, is not complete.
        /// </summary>
        bool IsComplete(EventScrollData data)
        {
            bool result = false;
            if (data is EventModeScrollData)
            {
                foreach (int stageId in (data as EventModeScrollData).StageGroupData.StageIdList)
                {
                    EventModeStageData stageData = EventModeDataRepository.GetStageData(stageId);
                    int maxClearCount = stageData.MaxClearCount;
                    EventModeModule.GetClearCountQuery query;
                    int clearCount = 0;

                    query = new EventModeModule.GetClearCountQuery();
                    query.StageId = stageData.ID;

                    if (query.Query())
                    {
                        clearCount = query.ClearCount;
                    }

                    // With MaxClearCount 3, a clear count of 3 moves on to the next stage, while 2
                    // returns false at once.
                    if (clearCount >= maxClearCount)
                    {
                        continue;
                    }

                    return false;
                }

                result = true;
            }
            else if (data is EventNewsScrollData)
            {
                EventNewsItem item = (data as EventNewsScrollData).EventNewsItem;
                string key = item.LinkTarget;
                bool isAllRewarded = false;
                bool isEmptyReward = false;
                if (EventQuestDataRepository.EventQuestGroupDatas.ContainsKey(key))
                {
                    EventQuestGroupData questGroupData = EventQuestDataRepository.EventQuestGroupDatas[key];
  
                    {
                        // Group-level row keyed by the LinkTarget; its rewarded flag marks the
                        // whole group as claimed.
                        QuestKey questKey = new QuestKey(QuestType.QuestGroup, key);
                        QuestRow questRow = serverDataModule.User.Quest.ReadByKey(questKey);
                        isAllRewarded = (questRow != null && questRow.rewarded);
                    }

                    // Individual quests are checked only when the group has no rewards of its own.
                    // An empty quest list also makes this true, because Exists finds nothing.
                    if(questGroupData.ProductDatas.Count == 0)
                    {
                        isEmptyReward = !GetEvenQuestScrollDataList(item).Exists(scrollData => scrollData.IsReceive == false);
                    }
                }
                
                if (isAllRewarded)
                {
                    return true;
                }
                else if (isEmptyReward)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// Lets other modules ask whether an item counts as complete, using the same rules as the
        /// list ordering.
        /// </summary>
        [Handler]
        bool Handler(GetComplete msg)
        {
            return IsComplete(msg.EventScrollData);
        }

        /// <summary>
        /// EventModeScrollItem 선택 핸들러
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void Handler(EventModeScrollItem.SelectEventMode msg)
        {
            // The group's time window is checked against DateTime.UtcNow before the popup opens.
            // Each stage entry carries its clear count, which is 0 when the query fails.
            EventModeStageGroupData stageGroupData = EventModeDataRepository.GetStageGroupData(msg.StageGroupId);
            if (CheckAvailability(stageGroupData) == true)
            {
                List<EventStageScrollData> scrollDataList = new List<EventStageScrollData>();
                foreach (int stageId in stageGroupData.StageIdList)
                {
                    EventModeStageData stageData = EventModeDataRepository.GetStageData(stageId);
                    EventModeModule.GetClearCountQuery query;

                    query = new EventModeModule.GetClearCountQuery();
                    query.StageId = stageData.ID;

                    scrollDataList.Add(new EventStageScrollData
                    {
                        StageData = stageData,
                        CardName = stageData.OpponentLeader,
                        ClearCount = query.Query() ? query.ClearCount : 0,
                        IsDailyStage = msg.IsDailyStage
                    });
                }

                Action action = () => 
                {
                    new EventStageUI.Initialize
                    {
                        CoverImage = msg.CoverImageTexture,
                        EventModeData = stageGroupData,
                        StageScrollDataList = scrollDataList,
                    }
                    .Dispatch();
                };
                // The same closure is run now and stored under the name Popup with
                // MVStateModule.AddHistory, so both uses show the stage data captured at this
                // moment.
                action();
                new MVStateModule.AddHistory
                {
                    Name = "Popup",
                    Action = action
                }
                .Dispatch();
            }
            else
            {
                // Outside the time window the popup is not opened. Confirming the dialog re-runs
                // Initialize so the list reflects the current time.
                new ModalModule.OpenDialogueMessage
                {
                    Description = LocalizationDataRepository.TranslateText("Text/EventMode/Popup/Error/INVALID_TIME"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    OnConfirmAction = () =>
                    {
                        Initialize();
                    },
                }
                .Dispatch();
            }
        }

        /// <summary>
        /// EventStageScrollItem 선택 핸들러
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void Hanlder(EventStageScrollItem.SelectEventStage msg)
        {
            // Fetches the stage's clear count, 0 if the query fails, and lets the stage data
            // decide with IsAvailable whether another run is allowed.
            EventModeStageData stageData = EventModeDataRepository.GetStageData(msg.StageDataID);
            int clearCount = 0;
            EventModeModule.GetClearCountQuery query;

            query = new EventModeModule.GetClearCountQuery();
            query.StageId = stageData.ID;

            if (query.Query() == true)
            {
                clearCount = query.ClearCount;
            }

            if (stageData.IsAvailable(clearCount) == true)
            {
                // Closing the start popup pops one MVStateModule history entry, and confirming
                // clears that history.
                new ModalModule.OpenEventModeStartMessage
                {
                    StageID = stageData.ID,
                    OnClose = () => new MVStateModule.PopHistory
                                    {

                                    }
                                    .Dispatch(),
                    OnConfirm = () => new MVStateModule.ClearHistory
                                    {
                                        
                                    }
                                    .Dispatch()
                }
                .Dispatch();
            }
            else
            {
                new ModalModule.OpenDialogueMessage
                {
                    Description = LocalizationDataRepository.TranslateText("Text/EventMode/Popup/Error/CLEAR_COUNT_EXCEEDED"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm")
                }
                .Dispatch();
            }
        }

        /// <summary>
        /// EventStage 열기 핸들러
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        IEnumerator Handler(OpenEventStage msg)
        {
            // Requests that arrive before InitUI has built the list are dropped.
            if (scrollDataList == null)
            {
                yield break;
            }

            // Takes the first stage-group item whose group ID matches.
            IScrollItemData data = scrollDataList.Find((arg) => arg is EventModeScrollData && (arg as EventModeScrollData).StageGroupData.Id == msg.StageGroupId);
            EventModeScrollData scrollData = data as EventModeScrollData;
            if (scrollData != null)
            {
                // Dispatches the same message a tap on the list item would send, so the group
                // handler's time check and popup logic are reused.
                new EventModeScrollItem.SelectEventMode
                {
                    StageGroupId = msg.StageGroupId,
                    CoverImageTexture = scrollData.CoverImageTexture,
                    IsDailyStage = scrollData.IsDailyStage
                }
                .Dispatch();
            }

            // This step runs whether or not the group was found in the list. The half-second wait
            // comes before the stage popup is requested.
            if (msg.OpenPopupStageId != null)
            {
                yield return WaitFor.Seconds(0.5f);

                new EventStageScrollItem.SelectEventStage
                {
                    StageDataID = msg.OpenPopupStageId.Value
                }
                .Dispatch();
            }
        }

        /// <summary>
        /// EventNews 열기 핸들러
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void Handler(EventModeScrollItem.SelectEventNews msg)
        {
            // LinkTarget is read in one of three ways: an absolute URI opens externally, a name
            // that EnumEx.IsParsable accepts for MVStateModule.State moves to that scene, and
            // anything else is used as a quest group key.
            string name = msg.EventNewsItem.LinkTarget;
            if (Uri.IsWellFormedUriString(name, UriKind.Absolute) == true)
            {
                Application.OpenURL(name);
            }
            else if (EnumEx.IsParsable(typeof(MVStateModule.State), name, false))
            {
                MoveToHelper.MoveToScene(name);
            }
            else
            {
                EventQuestGroupData questData = EventQuestDataRepository.EventQuestGroupDatas[name];
                QuestKey questKey = new QuestKey(QuestType.QuestGroup, name);
                QuestRow row;

                // The group-level row decides whether the popup shows the group reward as already
                // received.
                row = serverDataModule.User.Quest.ReadByKey(questKey);
                List<EventQuestScrollData> scrollDataList = GetEvenQuestScrollDataList(msg.EventNewsItem);

                Action action = () =>
                {
                    new EventQuestUI.Initialize
                    {
                        CoverImage = msg.CoverImageTexture,
                        EventNewsData = msg.EventNewsItem,
                        ScrollDataList = scrollDataList,
                        RewardData = questData.ProductDatas,
                        IsReceive = (row != null && row.rewarded),
                    }
                    .Dispatch();
                };
                // As with stage groups, the closure is shown now and registered in history, with
                // the quest list built once before either use.
                action();
                new MVStateModule.AddHistory
                {
                    Name = "Popup",
                    Action = action
                }
                .Dispatch();
            }
        }

        /// <summary>
        /// EventQuest 포상 획득 핸들러
        /// </summary>
        /// <param name="msg"></param>
        [RequestHandler]
        void Handler(EventQuestUI.ReceiveReward msg)
        {
            // Group reward claim. On success it shows the mail rewards, replies to the request
            // with Success set, then removes the alert entry for the group. On failure it logs the
            // error and passes the error code to ShowError.
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Quest.CompleteQuestEventAsync(msg.EventNewsData.LinkTarget, (Quest_CompleteQuestEvent.Ret result) =>
            {
                // Both claim handlers pop rewards from the mail module under this same key after
                // their server call.
                string rewardKey = "EVENT_QUEST_REWARD";
                List<MailRewardData> mailRewardDatas;
                MailModule mail;

                mail = GameSystem.FindModule<MailModule>();
                mailRewardDatas = mail.PopRewards(rewardKey);

                new ModalModule.OpenMailRewardCall
                {
                    RewardKey = rewardKey,
                    RewardDataList = mailRewardDatas
                }
                .Dispatch();

                msg.Success = true;
                msg.Reply();

                new AlertGoalModule.DeleteKeyCall
                {
                    Name = msg.EventNewsData.LinkTarget
                }
                .Dispatch();
            }
            , (LogicError err) =>
            {
                Trace.Error("CompleteQuestAsync is Failed" + err.msg);
                ShowError(err.msg);
            });
        }

        /// <summary>
        /// EventQuestScrollItem 받기 핸들러
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void Handler(EventQuestScrollItem.ReceiveReward msg)
        {
            // Claim for a single quest in a group. After success the quest list is rebuilt and
            // sent as an update, so the claimed quest moves into the received part at the end.
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Quest.CompleteQuestAsync(msg.QuestName, (Quest_CompleteQuest.Ret result) =>
            {
                string rewardKey = "EVENT_QUEST_REWARD";
                var rewards = GameSystem.FindModule<MailModule>().PopRewards(rewardKey);
                new ModalModule.OpenMailRewardCall
                {
                    RewardKey = rewardKey,
                    RewardDataList = rewards
                }
                .Dispatch();

                new EventQuestUI.Update
                {
                    ScrollDataList = GetEvenQuestScrollDataList(msg.EventNewsItem)
                }
                .Dispatch();

                new AlertGoalModule.DeleteKeyCall
                {
                    Name = msg.QuestName
                }
                .Dispatch();
            }
            , (LogicError err) =>
            {
                Trace.Error("CompleteQuestAsync is Failed" + err.msg);
                ShowError(err.msg);
            });
        }

        /// <summary>
        /// 전투 시작 핸들러
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        void Handler(StartStage msg)
        {
            // The time window is checked on the stage's group, using the stage's StageGroupId.
            EventModeStageData stageData = EventModeDataRepository.GetStageData(msg.StageId);

            if (CheckAvailability(stageData) == true)
            {
                DuelFactory.CreateDuel(stageData);
            }
            else
            {
                new ModalModule.OpenDialogueMessage
                {
                    Description = LocalizationDataRepository.TranslateText("Text/EventMode/Popup/Error/INVALID_TIME"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    OnConfirmAction = () =>
                    {
                        // Pops the UI history before re-initializing, so the screen the stage was
                        // started from is left.
                        GameSystem.Dispatch(new UIHistoryModule.PopHistory());
                        Initialize();
                    },
                }
                .Dispatch();
            }
        }

        /// <summary>
        /// Collects every quest whose Group equals the item's LinkTarget and returns them with
        /// unreceived quests first and received ones after, each part in the repository's
        /// enumeration order. An empty or null quest table, or no matching quests, gives an empty
        /// list.
        /// </summary>
        List<EventQuestScrollData> GetEvenQuestScrollDataList(EventNewsItem newsItem)
        {
            List<EventQuestScrollData> unReceivedReward = new List<EventQuestScrollData>();
            List<EventQuestScrollData> receivedReward = new List<EventQuestScrollData>();
            Dictionary<string, EventQuestData> eventQuestDic = EventQuestDataRepository.EventQuestDatas;
            if (eventQuestDic == null || eventQuestDic.Count == 0)
            {
                return new List<EventQuestScrollData>();
            }

            List<EventQuestData> eventQuestDataList = eventQuestDic.Values.Where(x => x.Group == newsItem.LinkTarget).ToList<EventQuestData>();
            if (eventQuestDataList == null || eventQuestDataList.Count == 0)
            {
                return new List<EventQuestScrollData>();
            }

            foreach (EventQuestData eventQuestData in eventQuestDataList)
            {
                // ID is the number of unreceived quests seen so far, not the loop position. For
                // quests [Q1 unreceived, Q2 received, Q3 unreceived] the IDs are 0, 1 and 1.
                EventQuestScrollData data = new EventQuestScrollData
                {
                    EventNewsItem = newsItem,
                    QuestName = eventQuestData.Name,
                    EventQuestUIData = new EventQuestUIData()
                    {
                        ID = unReceivedReward.Count,
                        TitleKey = eventQuestData.TitleKey,
                        CommentKey = eventQuestData.DescKey,
                        RewardList = eventQuestData.ProductDatas,
                    }
                };

                foreach (ObjectiveData objective in eventQuestData.ObjectiveDatas)
                {
                    // The objective's index in its quest is both its UI ID and the third part of
                    // its Mission quest key.
                    int objI = data.ObjectiveDataList.Count;
                    QuestKey objectiveKey = new QuestKey(QuestType.Mission, eventQuestData.Name, objI);

                    string objDescFormat = MissionObjectiveDataRepository.GetObjectiveDesc(objective.Type);
                    string objType = MissionTargetDataRepository.GetTargetDesc(objective.Type, objective.Target);
                    string objCondition = MissionTargetDataRepository.GetConditionDesc(objective.Type, objective.Condition);
                    // The description format gets the required count, target text and condition
                    // text as arguments 0, 1 and 2.
                    string objDescription = string.Format(objDescFormat, objective.Count, objType, objCondition);

                    // Without a server row the bar shows 0 out of the objective's Count. With one,
                    // the row's limit becomes the maximum and progress is capped at it, so
                    // progress 7 with limit 5 shows 5 of 5.
                    int maxProgress = objective.Count;
                    int curProgress = 0;

                    QuestRow questRow = serverDataModule.User.Quest.ReadByKey(objectiveKey);
                    if (questRow != null)
                    {
                        maxProgress = questRow.limit;
                        curProgress = Math.Min(questRow.progress, maxProgress);
                    }

                    data.ObjectiveDataList.Add(new EventQuestObjectiveUIData
                    {
                        ID = objI,
                        DescriptionKey = objDescription,
                        ProgressCount = curProgress,
                        MaxCount = maxProgress
                    });
                }

                // Received state comes from the quest-level row with index 0, not from the
                // objective rows.
                QuestKey key = new QuestKey(QuestType.Quest, eventQuestData.Name, 0);
                QuestRow row = serverDataModule.User.Quest.ReadByKey(key);
                data.IsReceive = (row != null && row.rewarded);

                if (data.IsReceive == true)
                {
                    receivedReward.Add(data);
                }
                else
                {
                    unReceivedReward.Add(data);
                }
            }

            // Received quests are appended after the unreceived ones, so the returned list is
            // unReceivedReward itself.
            unReceivedReward.AddRange(receivedReward);

            return unReceivedReward;
        }

        /// <summary>
        /// A stage is judged by its group's window. Both overloads compare against the current UTC
        /// time.
        /// </summary>
        bool CheckAvailability(EventModeStageData stageData) => EventModeDataRepository.GetStageGroupData(stageData.StageGroupId).IsAvailable(DateTime.UtcNow);

        bool CheckAvailability(EventModeStageGroupData stageGroupData) => stageGroupData.IsAvailable(DateTime.UtcNow);

        /// <summary>
        /// Only the two invalid-quest codes get a response: the UI history is popped and the
        /// expired-time dialog is shown. Any other code only reaches the error log written by the
        /// caller.
        /// </summary>
        void ShowError(string error)
        {
            switch (error)
            {
                case "INVALID_QUEST":
                case "INVALID_QUEST_EVENT":
                {
                    GameSystem.Dispatch(new UIHistoryModule.PopHistory());
                    new ModalModule.OpenDialogueMessage
                    {
                        Description = LocalizationDataRepository.TranslateText("Text/EventMode/Popup/Error/INVALID_TIME"),
                        ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    }
                    .Dispatch();
                }
                break;
            }
        }
    }
}
