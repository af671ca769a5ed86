using System;
using System.Text;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel.Duel;

namespace ZenviRen
{
    /// <summary> 스토리 게임 모드 </summary>
    public static class StoryModeConverter
    {
        /// <summary> ZenviRen에서 스태이지들 끼리 구별하기 위한 실제 Stage의 값 </summary>
        public enum StageMode
        {
            /// <summary> 캠페인 </summary>
            Campaign = 100000,

            /// <summary> SpacialOps </summary>
            SpecialOps = 200000,
            
            /// <summary> 훈련 </summary>
            Operation = 300000,

            /// <summary> 이벤트 모드 </summary>
            EventMode = 400000
        }

        /// <summary> 스테이지 인덱스를 반환 </summary>
        /// <param name="mode"> 모드를 입력해 주시면 모드에 해당하는 스테이지 </param>
        /// <param name="stageNumber"> 챕터(스테이지 번호) </param>
        public static int GetStageModeIndex(StageMode mode, int stageNumber)
        {
            // Each mode owns a block of 100000 IDs. For example, Campaign with stage 12 gives
            // 100012.
            return (int) mode + stageNumber;
        }

        /// <summary> 인덱스로부터 스테이지 종류를 반환합니다. </summary>
        public static int FindStageType(int stageID)
        {
            // Adds the hundred-thousands digit to the ten-thousands digit. For example, 210005
            // gives 2 + 1 = 3.
            return stageID / 100000 + (stageID / 10000 % 10);
        }

        /// <summary> 스테이지 종류를 문자열로 변환합니다. Campaign -> "story", SpacialOps -> "special", Operation -> "operation" </summary>
        public static string ConvertStageTypeToString(DuelParameter.DuelType type, Data.StageDifficulty difficulty = Data.StageDifficulty.Normal)
        {
            // Duel types that are not scripted have no story key and return null.
            if (!type.IsScripted())
                return null;

            var enumString = new StringBuilder();
            switch (type)
            {
                case DuelParameter.DuelType.SpecialMission:
                    enumString.Append("special");
                    break;
                case DuelParameter.DuelType.CampaignStage:
                    enumString.Append("story");
                    break;
                case DuelParameter.DuelType.OriginalStory:
                    enumString.Append("comics");
                    break;
                case DuelParameter.DuelType.Trial:
                    enumString.Append("operation");
                    break;
                
                default:
                    // A scripted type with no key here throws instead of returning null.
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
            
            // Normal adds no suffix. Hard adds "_hard", so a Hard campaign stage reads
            // "story_hard". Any other difficulty silently falls back to the plain key.
            switch (difficulty)
            {
                case Data.StageDifficulty.Normal:
                    break;
                case Data.StageDifficulty.Hard:
                    enumString.Append("_");
                    // ToLower makes the suffix match the lowercase base keys.
                    enumString.Append(Data.StageDifficulty.Hard.ToString().ToLower());
                    break;
            }
            
            return enumString.ToString();
        }

        /// <summary> 스토리의 타입에 따라 스테이지 데이터 반환 </summary>
        public static Data.StageDataBase GetStageData(DuelParameter.DuelType duelType,DuelSceneEndModule.DuelEndMessage msg)
        {
            switch (duelType)
            {
                case DuelParameter.DuelType.CampaignStage:
                {
                    // Assumes the caller passes a parameter of the concrete type matching
                    // duelType; a mismatch throws InvalidCastException.
                    var campaignDuelSceneParameter = (CampaignDuelSceneParameter)msg.DuelSceneParameter;
                    return campaignDuelSceneParameter.StageData;
                }

                case DuelParameter.DuelType.OriginalStory:
                    // OriginalStory looks its data up by stage ID instead of reading it from the
                    // parameter.
                    return Data.DB.EventModeDataRepository.GetStageData(msg.DuelSceneParameter.StageId);

                case DuelParameter.DuelType.SpecialMission:
                {
                    var missionParameter = (SpecialMissionDuelSceneParameter)msg.DuelSceneParameter;
                    return missionParameter.MissionData;
                }

                case DuelParameter.DuelType.Trial:
                {
                    var operationDuelSceneParameter = (OperationDuelSceneParameter)msg.DuelSceneParameter;
                    return operationDuelSceneParameter.StageData;
                }

                default:
                    // Duel types that are not story types return null.
                    return null;
            }
        }

        /// <summary>
        /// 스토리 종류에 따라 에필로그를 출력해야 하느지 여부를 받아옴
        /// </summary>
        public static string GetAfterComicsScene(DuelParameter.DuelType duelType, DuelSceneEndModule.DuelEndMessage msg)
        {
            var param = msg.DuelSceneParameter;
            switch (duelType)
            {
                // Only campaign stages carry an after-duel comic; every other type gets null.
                case DuelParameter.DuelType.CampaignStage:
                {
                    var tmpParam = (CampaignDuelSceneParameter) param;
                    return tmpParam.StageData.AfterComics;
                }
            }

            return null;
        }
    }
}
