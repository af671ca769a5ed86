/*
 * Declares the messages and queries used by the special mission screens, along with the module
 * that opens them. On registration, the module first takes its starting page and difficulty from
 * the most recently played stage. The unlock values in the player prefs can then override this
 * with the unlocked chapter, once the chapter before it has been fully cleared. It then
 * initializes the UI and pushes a history entry whose back action returns to the main menu. Its
 * handlers start a duel for a stage, or show a mission-start modal that is recorded in history so
 * it can be reopened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using DG.Tweening;

using Melvezo;

using ZenviRen.Data;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using static ZenviRen.UI.UIHistoryModule;
using ZenviRen.UI.SpecialMission;

using EvtaRel.Duel;
using ZenviRen.DuelScene;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    public class SpecialMissionMessage
    {
        public class RequestSpecialMissionStart : MessageBase//스페셜 미션 시작화면
        {
            public Int32    StageID { get; set; }
        }

        public class ShowSpecialMissionPopUp : MessageBase
        {
            public Int32 StageID { get; set; }
        }

        public class ShowSpecialMissionAddIcon : MessageBase
        {
            public Int32 StageID { get; set; }
            public bool IsOpenPopup { get; set; }
        }

        public class ChangePage : MessageBase
        {
            public int StageNumber;
            public bool IsImmediate;
        }

        public class FindStageObjectQuery : QueryBase
        {
            /// <summary>
            /// StageNumber is the input, and a handler fills FoundGameObject as the reply.
            /// </summary>
            public int StageNumber;
            [QueryReply] public UnityEngine.GameObject FoundGameObject;
        }

        public class ChangeDifficulty : MessageBase
        {
            public StageDifficulty Difficulty;
        }
    }

    public class SpecialMissionSceneModule : Module
    {
        public override void OnRegistered()
        {
            // Defaults used when nothing has been played: the first page, on Normal.
            int page = 0;
            StageDifficulty difficulty = StageDifficulty.Normal;
            int lastPlayedID = GetLastPlayedStage();

            if (lastPlayedID != -1)
            {
                difficulty = SpecialMissionDataManager.GetStageDifficultyByID(lastPlayedID);
                // Chapters are 1-based and pages are 0-based, so chapter 3 maps to page 2.
                page = SpecialMissionDataManager.GetChapterNumberByID(lastPlayedID) - 1;
            }

            var playerPrefs = GameSystem.FindModule<PlayerPrefsModule>();
            if (playerPrefs != null)
            {
                int? unlock = playerPrefs.GetSpecialMissionUnlock();
                int? hardUnlock = playerPrefs.GetSpecialMissionHardUnlock();
                StoryHistoryModule.GetMaxFinishedQuery maxFinishedQuery = null;
                int unlockedChapter = 0;
                StageDifficulty? queryDifficulty = null;

                //2단계 이상 노말이 언락되었을 경우
                if (unlock != null && unlock.Value != 1)
                {
                    // The Normal branch takes priority, and the hard unlock is only considered
                    // when the normal unlock is missing or equals 1.
                    maxFinishedQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.SpecialMission, StageDifficulty.Normal);

                    queryDifficulty = StageDifficulty.Normal;
                    unlockedChapter = unlock.Value;
                }
                //1단계만 노말이 언락되었을 경우
                else if (hardUnlock != null)
                {
                    maxFinishedQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.SpecialMission, StageDifficulty.Hard);

                    queryDifficulty = StageDifficulty.Hard;
                    unlockedChapter = hardUnlock.Value;
                }

                if (maxFinishedQuery != null)
                {
                    // A failed query leaves the last-played page in place, unless the Hard
                    // chapter-1 case below applies.
                    if (maxFinishedQuery.Query() == true)
                    {
                        int chapterNum = SpecialMissionDataManager.GetChapterNumberByID(maxFinishedQuery.LastID);
                        int maxStageID = SpecialMissionDataManager.GetLastStageIdInChapter(chapterNum);

                        // 클리어 시, 해당 스테이지 다음 페이지로 넘어가자.
                        // 하드 모드의 경우도 동일하다.
                        if (maxFinishedQuery.LastID == maxStageID && chapterNum == unlockedChapter - 1)
                        {
                            // Override only when the finished stage is the last one in its chapter
                            // and that chapter directly precedes the unlocked one; for example,
                            // with unlockedChapter 4 and the final stage of chapter 3 finished,
                            // the page becomes 3.
                            difficulty = queryDifficulty.Value;
                            page = unlockedChapter - 1;
                        }
                    }
                    else if (hardUnlock != null && queryDifficulty == StageDifficulty.Hard && unlockedChapter == 1)
                    {
                        // With no finished record, a hard unlock of 1 still opens page 0 on Hard;
                        // this is reachable only from the Hard branch above.
                        difficulty = queryDifficulty.Value;
                        page = unlockedChapter - 1;
                    }
                }
            }

            // Dispatched after page and difficulty are settled, so the UI opens on the chosen
            // chapter.
            new SpecialMissionUI.SpecialMissionUIInitialize()
            {
                ChapterDataListTable = SpecialMissionDataManager.GetChapterDataListDataTable(),
                Page = page,
                Difficulty = difficulty
            }.Dispatch();

            new UIHistoryModule.PushHistory()
            {
                Name = "SpecialMission",
                NameKey = "Text/UIHistory/UIHistoryData/Name/SpecialMission",
                OnBack = () =>  // Navigate to the main menu.
                    new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch()
            }.Dispatch();
        }


        [Handler]
        void OnHandle(SpecialMissionMessage.RequestSpecialMissionStart msg) //스페셜 미션 시작화면-> 게임화면 넘어갈 때
        {
            var mission = SpecialMissionDataManager.MissionDataTable[msg.StageID];

            // The duel is built directly from the mission table entry for the stage ID.
            DuelFactory.CreateDuel(mission);
        }

        [Handler]
        void OnHandle(SpecialMissionMessage.ShowSpecialMissionPopUp msg)
        {
            var id = msg.StageID;
            var isAvailable = new UnlockMessage.IsAvailableProgressQuery(id.ToString(), true);

            // The popup is suppressed only when the query is answered and reports the stage as
            // unavailable; if nothing answers, the popup still opens.
            if (isAvailable.Query() == true && isAvailable.IsAvailable == false)
                return;

            var mission = SpecialMissionDataManager.MissionDataTable[msg.StageID];
            var chapter = SpecialMissionDataManager.GetChapterNumberByID(msg.StageID);
 
            Action showModal = () =>
            {
                new ModalModule.OpenMissionStartMessage()
                {
                    TitleKey = mission.TitleKey,
                    DescKey = mission.CommentKey,
                    PageNum = chapter,
                    StageID = mission.ID,
                    StageNum = mission.Number,
                    Leader = mission.OpponentLeader,
                    OnClose = () => new MVStateModule.PopHistory().Dispatch(),
                    OnConfirm = () => new MVStateModule.ClearHistory().Dispatch()
                }.Dispatch();
            };

            // The history entry keeps showModal so the popup can be replayed later; it is also
            // shown right away below, where closing pops history and confirming clears it.
            new MVStateModule.AddHistory()
            {
                Name = "Popup",
                Action = showModal
            }.Dispatch();

            showModal();
        }

        int GetLastPlayedStage()
        {
            // -1 means no stage was found, and OnRegistered checks for this value.
            int lastPlayedID = -1;

            var normalQuery = new StoryHistoryModule.GetLastPlayedQuery(DuelParameter.DuelType.SpecialMission, StageDifficulty.Normal);
            var hardQuery = new StoryHistoryModule.GetLastPlayedQuery(DuelParameter.DuelType.SpecialMission, StageDifficulty.Hard);

            bool isFoundNormal = normalQuery.Query();
            // Both queries always run, so their timestamps can be compared.
            bool isFoundHard = hardQuery.Query();

            if ( isFoundNormal == true && isFoundHard == true)
            {
                // Normal wins ties, so Hard is chosen only when its timestamp is strictly later.
                if(hardQuery.LastUpdatedTime.CompareTo(normalQuery.LastUpdatedTime) <= 0)
                {
                    lastPlayedID = normalQuery.LastID;
                }
                else
                {
                    lastPlayedID = hardQuery.LastID;
                }
            }
            else if (isFoundHard == true)
            {
                lastPlayedID = hardQuery.LastID;
            }
            else if (isFoundNormal == true)
            {
                lastPlayedID = normalQuery.LastID;
            }

            return lastPlayedID;
        }
    }
}
