/*
 * Answers story-progress questions for the current user from the user's Story and StoryHistory
 * tables held by ServerDataModule. Both query handlers build a row key from the duel type and
 * difficulty through StoryModeConverter, read that row from Story, and fill the reply fields. They
 * return false when no user is loaded, the row is missing or the stored ID text does not parse.
 * The sub-quest helpers read per-stage rows from StoryHistory, keyed by stage ID, to count earned
 * stars. GetMaxFinishedInfo gathers the max-finished value of every Story row.
 */
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Protocol;
using EvtaRel.Duel;
using Melvezo;
using MVTCG.Network;
using SilvervineServerEngine;

namespace ZenviRen
{
    /// <summary> 스토리 히스토리 관련 모듈 </summary>
    internal class StoryHistoryModule : Module
    {
        [Injection] private ServerDataModule serverData;
        
        /// <summary> StoryHistory(Story) DB에서 출전 히스토리 가져오기 위한 수단</summary>
        public class GetMaxFinishedQuery : QueryBase
        {
            public GetMaxFinishedQuery() { }

            public GetMaxFinishedQuery(DuelParameter.DuelType type, ZenviRen.Data.StageDifficulty difficulty)
            {
                Type = type;
                Difficulty = difficulty;
            }

            public DuelParameter.DuelType Type { set; get; } 
            
            public ZenviRen.Data.StageDifficulty Difficulty { set; get; }
            
            [QueryReply] public int LastID;
        }

        [Handler]
        public bool OnQuery(GetMaxFinishedQuery msg)
        {
            // Without a loaded user the query goes unanswered and LastID keeps its value.
            if (serverData.User == null)
                return false;
            // CampaignStage with Hard gives "story_hard", and with Normal gives "story".
            var key = StoryModeConverter.ConvertStageTypeToString(msg.Type, msg.Difficulty);

            var row = serverData.User.Story.ReadByKey(key);
            // TryParse writes straight into the reply field. A value that does not parse leaves
            // LastID at 0 and the handler returns false.
            if (row != null && int.TryParse(row.maxFinished, out msg.LastID)) 
                return true;
            return false;
        }


        /// <summary> StoryHistory(Story) DB에서 가장 최근에 출전한 곳 정보를 가져오기 위한 수단</summary>
        public class GetLastPlayedQuery : QueryBase
        {
            public GetLastPlayedQuery() { }

            public GetLastPlayedQuery(DuelParameter.DuelType type, ZenviRen.Data.StageDifficulty difficulty)
            {
                Type = type;
                Difficulty = difficulty;
            }

            public DuelParameter.DuelType Type { set; get; } 
            
            public ZenviRen.Data.StageDifficulty Difficulty { set; get; }
            
            [QueryReply] public int LastID;
            [QueryReply] public Timestamp LastUpdatedTime;
        }

        [Handler]
        public bool OnQuery(GetLastPlayedQuery msg)
        {
            if (serverData.User == null)
                return false;
            
            var row = serverData.User.Story.ReadByKey(StoryModeConverter.ConvertStageTypeToString(msg.Type, msg.Difficulty));
            if (row != null)
            {
                // A missing timestamp becomes a default Timestamp, so the reply is never null. It
                // is set before the ID parse, so it is filled even when the handler returns false.
                msg.LastUpdatedTime = row.lastUpdateTime ?? new Timestamp();
                return int.TryParse(row.lastPlayed, out msg.LastID);
            }
            return false;
        }

        /// <summary>
        /// 서브 퀘스트 정보를 가져오기 위한 수단
        /// </summary>
        /// <param name="stageID"></param>
        /// <returns></returns>
        public StoryHistoryRow GetSubQuestInfo(int stageID)
        {
            
            // The key is the stage ID as decimal text, so 100003 reads row "100003". Unlike the
            // handlers, this does not check for a loaded user.
            var subQuest = serverData.User.StoryHistory.ReadByKey(stageID.ToString());

            if (subQuest == null)
            {
                // An empty row stands in for a missing one, so callers read all star flags as
                // false rather than handling null.
                return new StoryHistoryRow();
            }

            return subQuest;
        }
        
        /// <summary>
        /// StageID를 기준으로 획득한 별 갯수를 반환 
        /// </summary>
        public int GetSubQuestClearCount(int stageID)
        {
            var row = GetSubQuestInfo(stageID);
            // If star1 and star3 are true and star2 is false, the count is 2.
            var clearData = new[] { row.star1, row.star2, row.star3 };
            return clearData.Count(x => x);
        }

        public Dictionary<int, int> GetMaxFinishedInfo()
        {
            var rows = serverData.User.Story.ReadAll();
            var modeList = rows.Select(x => x.maxFinished).ToList();
            // Rows with no max-finished value are dropped before sorting.
            var resultModeList = modeList.FindAll(x => x != null);
            // The sort compares strings, not numbers, so "10" comes before "9".
            resultModeList.Sort();
         
            var modeDictionary = new Dictionary<int, int>();

            // Keys are positions 0 to n-1 in that sorted order, not stage types.
            for (var i = 0; i < resultModeList.Count; i++)
                modeDictionary.Add(i, resultModeList[i].ToInt());
        
            return modeDictionary;
        }
    } 
}
