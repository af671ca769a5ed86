/*
 * Keeps the event news list fetched from the server after login. Empty titles, texts and images
 * are filled from local stage-group or quest-group data. The list is then turned into scroll
 * entries for the daily or the regular event list. A set of event names that carry a red-dot
 * marker is also kept, and ReddotQuery messages are answered from it. The getters show new data
 * only after an UpdateEventNews response has arrived, and isLoading drops requests made while one
 * is still in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Protocol;
using ZenviRen.ReddotIndicator;
using ZenviRen.Data;
using ZenviRen.UI;
using EvtaRel;
using Melvezo;
using UnityEngine;
using MVTCG.Network;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    public class EventNewsModule : Module
    {
        public class ReddotQuery : QueryBase
        {
            public string EventName;
        }

        /// <summary>
        /// Used by GetEventQuestScrollData to read the user's quest-group progress.
        /// </summary>
        [Injection]
        ServerDataModule serverDataModule;
        
        /// <summary>
        /// Rebuilt on each successful update; GetEventNewsItems hands out this same list, not a
        /// copy.
        /// </summary>
        List<EventNewsItem> eventNews = new List<EventNewsItem>();
        HashSet<string> reddotEvent = new HashSet<string>();
        bool isLoading;
        
        [Handler]
        bool Handler(ReddotQuery msg)
        {
            return ContainsReddot(msg.EventName);
        }
        
        [Handler]
        void Handler(LoginModule.LoginSuccessMessage msg)
        {
            // An empty callback, since a login refresh has nothing to do after loading.
            UpdateEventNews(()=>{});
        }

        public void UpdateEventNews(System.Action callBack)
        {
            // A second call made while loading returns at once, and its callback is never run.
            if (isLoading)
                return;
                
            isLoading = true;

            var Rpc = GameSystem.FindModule<RPCModule>();                   
            Rpc.Account.ReadEventNewsAsync((result) =>                
            {  
                // Cleared only inside the success callback, so the old list stays readable until
                // the response arrives.
                eventNews.Clear();

                foreach (EventNewsItem e in result.news)
                {
                    string target = e.LinkTarget;
                    // Stage-group data is checked first, so it wins when a quest group has the
                    // same key. Only empty fields are filled, so text sent by the server is kept.
                    if ( EventModeDataRepository.ContainsStageGroupData(target))
                    {
                        EventModeStageGroupData stageGroupData = EventModeDataRepository.GetStageGroupData(target);
                        if (e.Title.IsNullOrEmpty())
                            e.Title = LocalizationDataRepository.TranslateText(stageGroupData.TitleKey);
                        if (e.Content.IsNullOrEmpty())
                            e.Content = LocalizationDataRepository.TranslateText(stageGroupData.CommentKey);
                        if (e.ImageUrl.IsNullOrEmpty())
                            e.ImageUrl = stageGroupData.CoverImagePath;
                    }
                    else if (DB.EventQuestDataRepository.EventQuestGroupDatas.ContainsKey(target))
                    {
                        EventQuestGroupData eventQuestGroupData = DB.EventQuestDataRepository.EventQuestGroupDatas[target];
                        if (e.Title.IsNullOrEmpty())
                            e.Title = LocalizationDataRepository.TranslateText(eventQuestGroupData.TitleKey);
                        if (e.Content.IsNullOrEmpty())
                            e.Content = LocalizationDataRepository.TranslateText(eventQuestGroupData.DescKey);
                        if (e.ImageUrl.IsNullOrEmpty())
                            e.ImageUrl = eventQuestGroupData.CoverImagePath;
                    }
                  
                    // Items that match no local data are still added, unchanged.
                    eventNews.Add(e);
                }
                
                // The red-dot update is dispatched before the caller's callback runs.
                new ReddotMessage.UpdateEventModeCall().Dispatch();
                callBack();
                isLoading = false;
            }, 
            (err)=>                              
                {
                    // On failure the flag is reset, but callBack is not run and the previous list
                    // is kept.
                    Trace.Error("UpdateEventNews is Failed" + err.msg);                    
                    isLoading = false;
                });
        }
        
        public List<EventScrollData> GetEventScrollItems(bool isDailyEvent)
        {
            List<EventScrollData> results = new List<EventScrollData>();
            // Stage-group items go only into the list whose daily flag matches their group. All
            // other items, quest groups and unmatched targets alike, go only into the non-daily
            // list. For example, with isDailyEvent true a quest item is skipped.
            foreach (EventNewsItem e in eventNews)
            {
                if ( EventModeDataRepository.ContainsStageGroupData(e.LinkTarget))
                {
                    EventModeStageGroupData groupData = EventModeDataRepository.GetStageGroupData(e.LinkTarget);

                    if (isDailyEvent == groupData.IsDailyEvent())
                    {
                        results.Add(GetEventStageScrollData(e, isDailyEvent));
                    }
                }
                else
                {
                    if(!isDailyEvent)
                        results.Add(GetEventQuestScrollData(e));
                }
            }
            
            return results;
        }
        
        public EventScrollData GetEventStageScrollData(EventNewsItem news, bool isDailyEvent)
        {
            var startTime = news.StartTime.ToDateTime(SilvervineServerEngine.Timezone.UTC);
            var endTime = news.EndTime.ToDateTime(SilvervineServerEngine.Timezone.UTC);
            EventModeStageGroupData stageGroupData = EventModeDataRepository.GetStageGroupData(news.LinkTarget);
            // Writes the news times into the repository's shared group object, so other readers of
            // that group see them too.
            stageGroupData.SetTime(startTime, endTime);

            var isNewMark = false;
            // Daily entries take the DailyStage red-dot status. Other entries are new when any
            // stage's clear-count query fails or the stage is still available at its clear count,
            // and the loop stops at the first such stage.
            if (isDailyEvent)
            {
                var reddot = GameSystem.FindModule<ReddotIndicatorModule>();
                isNewMark = reddot.GetContentStatus(IndicatorData.DailyStage);
            }
            else
            {
                foreach(var id in stageGroupData.StageIdList)
                {
                    EventModeStageData stageData = EventModeDataRepository.GetStageData(id);

                    // NOTE : search clearCount
                    EventModeModule.GetClearCountQuery query = new EventModeModule.GetClearCountQuery();
                    query.StageId = id;
                    var request = query;
                    if (!request.Query(null))
                    {
                        isNewMark = true;
                        break;
                    }

                    if (stageData.IsAvailable(request.ClearCount))
                    {
                        isNewMark = true;
                        break;
                    }
                }
            }

            EventModeScrollData eventscrollData = new EventModeScrollData();
            eventscrollData.EventNewsItem = news;
            eventscrollData.DefaultCoverImagePath = stageGroupData.CoverImagePath;
            eventscrollData.IsNewMark = isNewMark;
            eventscrollData.StageGroupData = stageGroupData;
            eventscrollData.IsDailyStage = isDailyEvent;
            
            return eventscrollData;
        }
        
        public EventScrollData GetEventQuestScrollData(EventNewsItem news)
        {
            string link = news.LinkTarget;
            if (DB.EventQuestDataRepository.EventQuestGroupDatas.ContainsKey(link))
            {
                EventQuestGroupData groupData = DB.EventQuestDataRepository.EventQuestGroupDatas[link];
                var questDataList = DB.EventQuestDataRepository.EventQuestDatas.Values.Where(x => x.Group == link).ToList();
                var questCount = questDataList.Count;
                // Index 0 with QuestGroup reads the progress of the whole group.
                QuestKey key = new QuestKey(QuestType.QuestGroup, link, 0);
                var quest = serverDataModule.User.Quest.ReadByKey(key);
                EventNewsScrollData data = new EventNewsScrollData();
                data.EventNewsItem = news;
                data.DefaultCoverImagePath = groupData.CoverImagePath;
                data.IsNewMark = ContainsReddot(link);
                // With no quest record, a group of 5 quests shows 0 of 5; otherwise the record's
                // progress and limit are shown.
                data.ClearCount = quest == null ? 0 : (int?)quest.progress;
                data.MaxCount = quest == null ? questCount : (int?)quest.limit;

                return data;
            }
            else
            {
                // Unmatched targets get only the item and an empty cover path; the new mark and
                // counts keep their defaults.
                EventNewsScrollData data = new EventNewsScrollData();
                data.EventNewsItem = news;
                data.DefaultCoverImagePath = string.Empty;
                return data;
            }
        }

        public List<EventNewsItem> GetEventNewsItems()
        {
            return eventNews;
        }

        /// <summary>
        /// Decides daily by whether LinkTarget contains a weekday name such as "Monday" (an
        /// ordinal, case-sensitive match), not by group data. Returns true when at least one item
        /// falls on the requested side.
        /// </summary>
        public bool IsEvent(bool isDailyEvent = false)
        {
            string[] dayOfWeeks = Enum.GetNames(typeof(DayOfWeek));
            
            int count = 0;
            foreach (EventNewsItem news in eventNews)
            {
                bool isDaily = false;
                
                foreach (var day in dayOfWeeks)
                {
                    if (news.LinkTarget.Contains(day))
                    {
                        isDaily = true;
                    }
                }
                
                if (isDaily != isDailyEvent)
                {
                    continue;
                }
                count++;
            }
            return count > 0;
        }

        public void AddReddot(string eventName)
        {
            // Adding a name that is already present changes nothing.
            if(!reddotEvent.Contains(eventName))
                reddotEvent.Add(eventName);
        }    
        
        public bool ContainsReddot(string eventName)
        {
            return reddotEvent.Contains(eventName);
        }

        public bool HasReddot()
        {
            // True while any event has a marker; CleanReddot clears every marker at once.
            return reddotEvent.Count > 0;
        }
        
        public void CleanReddot()
        {
            reddotEvent.Clear();
        }
    }
}
