/*
 * Tracks which game features are unlocked by checking entries from an encoded JSON table against
 * player level, story stage progress and sub-quest clear counts. Each unlocked entry is kept as a
 * player-prefs boolean under an "Unlock:" prefix. Message handlers drive everything: queries
 * report whether a feature's "_Enable" entry is unlocked or would be now, and stage-clear and
 * level-up messages turn new unlocks into localized dialog text. UpdateUnlockData is the shared
 * path: it marks newly met entries, raises indicators, saves once and dispatches a change call.
 * stageMessageList holds notice keys from a level-up until the next stage clear shows them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZenviRen.Data;
using Melvezo;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;
using static ZenviRen.JoinBattleLineModule;
using static ZenviRen.ReddotMessage;

namespace ZenviRen.Unlock
{
    using static ZenviRen.Data.DB;
    internal class UnlockController : Module
    {
        [Injection]
        private PlayerPrefsModule playerPrefsModule;
        [Injection]
        private StoryHistoryModule storyModule;
        [Injection]
        private UserLevelDataModule levelModule;               
        /// <summary>
        /// Prefix for player-prefs keys, so a table key such as "X_Enable" is stored as
        /// "Unlock:X_Enable" once unlocked.
        /// </summary>
        private static readonly string PREFS_KEY = "Unlock:";
        private static readonly string DATA_PATH = "Data/UnlockData";
        private static readonly string CONFIRM_KEY = "Text/Button/Confirm";
        private static readonly string WARNING_MESSAGE = "WarningMessage";
        /// <summary>
        /// Table keys are a feature or progress name plus one of these suffixes: "_Enable" entries
        /// gate availability and "_Show" entries gate visibility and supply notice text.
        /// </summary>
        private static readonly string SHOW = "_Show";
        private static readonly string ENABLE = "_Enable";
        /// <summary>
        /// Read straight from PlayerPrefs by IsAvailableUnlcok rather than through
        /// playerPrefsModule.
        /// </summary>
        private static readonly string SKIP = "UnlockSkip";
        private static readonly string SPECIAL_MISSION_FEATURE = "SpecialMission";
        private static readonly string HARD_FEATURE = "Hard";
        /// <summary>
        /// Keyed by suffixed entry name; every handler reads it, so it must be loaded by
        /// OnRegistered first.
        /// </summary>
        private Dictionary<string, UnlockData> unlockData;
        /// <summary>
        /// Notice keys queued during level-up handling for entries without a level condition; the
        /// next stage clear shows them, and init and UpdateUnlock discard them.
        /// </summary>
        private List<string> stageMessageList = new List<string>();

        public override void OnRegistered()
        {
            unlockData = BundleResources.LoadEncodedJson<Dictionary<string, UnlockData>>(DATA_PATH);
        }

        public static bool IsAvailableUnlcok()
        {
            // A missing pref reads as -1, so unlocking stays active unless the pref is exactly 1.
            return PlayerPrefs.GetInt(SKIP, -1) != 1;
        }

        #region 초기화 메시지
        [Handler]
        private void OnHandle(UnlockMessage.InitCall msg)
        {
            // Reloads the table, then records every entry already satisfied; any queued notices
            // are dropped.
            unlockData = BundleResources.LoadEncodedJson<Dictionary<string, UnlockData>>(DATA_PATH);
            UpdateUnlockData();
            stageMessageList.Clear();
        }
        #endregion

        #region enable, show 통제
        /// <summary>
        /// Answers from stored unlock state only, without re-evaluating conditions: a progress with
        /// no "_Enable" entry is always available, and one with an entry is available only once its
        /// "Unlock:" pref is set.
        /// </summary>
        [Handler]
        private bool OnHandle(UnlockMessage.IsAvailableProgressQuery msg)
        {
            string key = msg.Progress + ENABLE;

            if (unlockData.TryGetValue(key, out var unlock))
            {
                string unlcokKey = PREFS_KEY + key;

                if (!playerPrefsModule.GetBool(unlcokKey))
                {
                    // When blocked, the notice comes from the matching "_Show" entry, or from the
                    // WarningMessage entry if there is no "_Show" entry.
                    if (msg.IsShowMessage)
                    {
                        key = msg.Progress + SHOW;

                        if (unlockData.TryGetValue(key, out unlock))
                        {
                            List<string> meesageList = new List<string>();
                            meesageList.Add(unlock.NoticeKey);
                            ShowUnlockInformation(meesageList);
                        }
                        else
                        {
                            List<string> meesageList = new List<string>();
                            // Requires the table to contain a WarningMessage entry, because the
                            // indexer throws if the key is absent.
                            meesageList.Add(unlockData[WARNING_MESSAGE].NoticeKey);
                            ShowUnlockInformation(meesageList);
                        }
                    }

                    msg.IsAvailable = false;
                    return true;
                }
            }

            msg.IsAvailable = true;

            return true;
        }

        /// <summary>
        /// Evaluates conditions live through IsClearUnlock and neither reads nor writes prefs, so
        /// it answers whether the progress would unlock now, before UpdateUnlockData records it;
        /// the feature matrix is not consulted here.
        /// </summary>
        [Handler]
        private bool OnHandle(UnlockMessage.IsWillAvailableProgressQuery msg)
        {
            string key = msg.Progress + ENABLE;

            if (unlockData.TryGetValue(key, out var data) && IsClearUnlock(data) == false)
            {
                msg.IsAvailable = false;
                return true;
            }

            msg.IsAvailable = true;

            return true;
        }
        #endregion

        #region 개방 정보을 보여준다.
        [Handler]
        private void OnHandle(UnlockMessage.ClearStageCall msg)
        {
            // Notices queued by a level-up take priority, and in that case no re-evaluation
            // happens on this clear.
            if (stageMessageList.Any())
            {
                ShowUnlockInformation(stageMessageList);
                stageMessageList.Clear();
            }
            else
            {
                var data = UpdateUnlockData();
                // Only "Enable" entries produce notices; "Show" entries are recorded silently.
                var meesageList = data.Where(x => x.Type == "Enable").Select(x => x.NoticeKey).ToList();
                ShowUnlockInformation(meesageList);
            }
        }

        [Handler]
        private bool OnHandle(UnlockMessage.GetLevelUpUnlockMessage msg)
        {
            // Splits newly unlocked "Enable" entries: those without a level condition wait in
            // stageMessageList for the next stage clear, and those with one are returned to the
            // caller in msg.Message.
            var data = UpdateUnlockData();

            stageMessageList.AddRange(data.Where(x => x.PlayerLevel.HasValue == false && x.Type == "Enable").Select(x => x.NoticeKey));

            msg.Message = data.Where(x => x.PlayerLevel.HasValue && x.Type == "Enable").Select(x => x.NoticeKey).ToList();

            return true;
        }

        /// <summary>
        /// MessageBox에 해원 메세지를 노출시킨다.
        /// </summary>
        /// <param name="messageList"></param>
        private void ShowUnlockInformation(List<string> messageList)
        {
            // An empty list opens no dialog.
            if (!messageList.Any())
                return;

            var targetLanguage = LocalizationDataRepository.TargetLanguage;
            var text = new StringBuilder();

            foreach (var key in messageList)
            {
                // Keys missing in the target language are skipped, so if none translate the text
                // stays empty and no dialog opens; each notice gets its own line.
                if (LocalizationDataRepository.Contains(key, targetLanguage))
                {
                    text.AppendLine(LocalizationDataRepository.TranslateText(key, targetLanguage));
                }
            }
            string txt_Sbuilder = text.ToString();

            if (!txt_Sbuilder.IsNullOrEmpty())
            {
                GameSystem.Dispatch(new ZenviRen.UI.Modal.ModalModule.OpenDialogueMessage
                {
                    Description = txt_Sbuilder,
                    ConfirmText = LocalizationDataRepository.TranslateText(CONFIRM_KEY)

                });
            }
        }
        #endregion

        #region 레드닷
        /// <summary>
        /// 조건 없는 해금. 일단 게임이 켜졌을 때 실행되는 곳에 넣어둠.
        /// 조건은 있는데 레드닷을 주려면 따로 추가해야함.
        /// </summary>
        private List<UnlockData> UpdateUnlockData()
        {

            // Entries that are already unlocked, blocked by the feature matrix (Disable or Hide)
            // or unmet are skipped, so each entry is recorded at most once while its pref stays
            // set.
            var isChanged = false;
            var targetList = new List<UnlockData>();

            foreach (var data in unlockData)
            {
                var key = PREFS_KEY + data.Key;
                // 이미 해금된 경우 넘어간다.
                if (playerPrefsModule.GetBool(key))
                    continue;

                // 피쳐에서 막혀있을 경우 넘어간다. 
                if (FeatureMatrix.Get(data.Value.Feature) == FeatureOption.Disable || FeatureMatrix.Get(data.Value.Feature) == FeatureOption.Hide)
                    continue;

                // bool OR AND 조건 판단
                if (!IsClearUnlock(data.Value))
                    continue;

                // 갱신이 필요한 레드닷 메세지와 해금 여부를 체크한다.
                if (playerPrefsModule.SetBoolWithoutSave(key, true))
                {
                    // playerPrefs를 기록하지는 않지만 runtime중 무조건 해결되어있도록 한다.
                    isChanged = true;

                    if (data.Value.Type == "Enable")
                    {
                        // 레드닷 해금
                        var type = data.Value.Feature.ConvertUnlockFeatureToIndicatorData();
                        // Turns on the red-dot indicator for the indicator type mapped from the
                        // feature.
                        new UpdateIndicatorMessage() { Type = type, IsIndicate = true }.Dispatch();

                        // 스페셜 임무 해금의 경우 해금 상태를 저장해둔다.
                        if (data.Value.Feature.Contains(SPECIAL_MISSION_FEATURE))
                        {
                            // Splitting on both markers leaves the chapter digits last:
                            // "SpecialMissionHard3" gives "", "", "3", so chapter 3 on hard;
                            // "SpecialMission2" gives chapter 2 on normal; "SpecialMission" ends
                            // in "", so parsing fails and chapter falls back to 1.
                            var splitStr = data.Value.Feature.Split(new[] { SPECIAL_MISSION_FEATURE, HARD_FEATURE }, StringSplitOptions.None);
                            var chapterText = splitStr.Last();

                            if (!int.TryParse(chapterText, out var chapter))
                            {
                                chapter = 1;
                            }
                            playerPrefsModule.SetSpecialMissionUnlocked(data.Value.Feature.Contains(HARD_FEATURE), chapter);
                        }
                    }
                }

                // Every entry reaching this point is returned, whether or not SetBoolWithoutSave
                // reported a change.
                targetList.Add(data.Value);
            }

            // Saving and the change call happen once per pass and only when some pref changed.
            if (isChanged)
            {
                playerPrefsModule.Save();
                new UnlockMessage.UnlockChangedCall().Dispatch();
            }

            return targetList;
        }

        /// <summary>
        /// 해금 됐는지 체크
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool IsClearUnlock(UnlockData data)
        {
            // Adds one result per condition that is set. With IsAND every result must be true;
            // otherwise one true result is enough. An entry with no conditions passes under AND
            // (nothing false) and fails under OR (nothing true).
            List<bool> unlockResultList = new List<bool>();

            if (data.PlayerLevel != null)
            {
                unlockResultList.Add(LevelUnlock(data));
            }

            if (data.StageClear != null)
            {
                unlockResultList.Add(StageUnlock(data));
            }

            if (data.SubQuestClearCount != null)
            {
                unlockResultList.Add(SpecialMissionModeUnlock(data));
            }

            // AND 연산자
            if (data.IsAND && unlockResultList.Exists(x => x == false))
            {
                return false;
            }

            if (data.IsAND)
            {
                return true;
            }

            // OR 연산자            
            if (!data.IsAND && unlockResultList.Exists(x => x == true))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 레벨 해금
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool LevelUnlock(UnlockData data)
        {
            // Reaching the required level exactly passes: required 10 at level 10 returns true.
            if (data.PlayerLevel != null && levelModule.Level < data.PlayerLevel)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 스테이지 해금
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool StageUnlock(UnlockData data)
        {        
            // The finished-info map is keyed by FindStageType's result minus one, and the entry
            // passes only if that type's max finished value is at least StageClear itself.
            var stageType = StoryModeConverter.FindStageType(data.StageClear.Value) - 1;

            Dictionary<int, int> finishedInfo = storyModule.GetMaxFinishedInfo();

            if (!finishedInfo.ContainsKey(stageType))
            {
                return false;
            }

            if (finishedInfo[stageType] < data.StageClear.Value)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 특수임무 모드 해금
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool SpecialMissionModeUnlock(UnlockData data)
        {
            int unlockCount = data.SubQuestClearCount.Value;

            // SubQuestChapter가 null 일 경우 전체 히스토리 수를 체크한다.
            int count = 0;

            // Sums clear counts over the inclusive MissionIDFrom..MissionIDTo range of the first
            // Normal-difficulty chapter with that number. For example, counts 1, 0 and 2 on
            // missions 101 to 103 give 3, which meets a requirement of 3. If no chapter matches,
            // the count stays 0.
            if (data.SubQuestChapter != null)
            {
                Dictionary<int, SpecialMissionChapterData> chapterTable = SpecialMissionDataManager.GetChapterDataTable(StageDifficulty.Normal);

                foreach (SpecialMissionChapterData chapterData in chapterTable.Values)
                {
                    if (chapterData.ChapterNumber != data.SubQuestChapter)
                    {
                        continue;
                    }

                    for (int missionId = chapterData.MissionIDFrom; missionId <= chapterData.MissionIDTo; missionId++)
                    {
                        count += storyModule.GetSubQuestClearCount(missionId);
                    }
                    break;
                }
            }
            else
            {               
                // Without a chapter, counts clears across every sub-objective stage ID.
                int[] subQuestStages = SubObjectiveDataRepository.GetAllStageIDs();
                foreach (int stageId in subQuestStages)
                {
                    count += storyModule.GetSubQuestClearCount(stageId);
                }
            }

            if (count < unlockCount)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region 피쳐 Show 설정
        /// <summary>
        /// 해금에 따른 Show 조절
        /// </summary>
        /// <param name="msg"></param>
        [Handler]
        public void OnHandle(UnlockMessage.FeatureHideCall msg)
        {
            // During the tutorial, feature objects keep their current active state.
            if (JoinBattleLineModule.IsTutorial)
            {
                return;
            }

            var key = msg.FeatureKey + SHOW;

            // Only features with a "_Show" entry are touched; the object is active exactly when
            // its "Unlock:<key>_Show" pref is set.
            if (unlockData.TryGetValue(key, out var data))
            {
                if (msg.FeatureObject == null)
                {
                    return;
                }

                var unlcokKey = PREFS_KEY + key;
                msg.FeatureObject.SetActive(playerPrefsModule.GetBool(unlcokKey));
            }
        }
        #endregion

        [Handler]
        public void OnHandle(UnlockMessage.UpdateUnlock msg)
        {
            stageMessageList.Clear();
            // The returned list is discarded here, so new unlocks set prefs and indicators but
            // open no dialog.
            UpdateUnlockData();
        }
    }
}
