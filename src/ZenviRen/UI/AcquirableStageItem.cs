/*
 * Fills one row of a card's acquisition list for a single stage id, looking the id up first in the
 * campaign stage data and otherwise in the special mission data. SetData writes a localized
 * chapter-and-stage hint and sets the row to Enable or Disable from the user's clear state. It
 * also hooks the move button either to start the campaign stage, going through its intro comics
 * when it has them, or to switch to the special mission scene. The special mission handler reads
 * the stage id from a field that SetData sets.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using static ZenviRen.SpecialMissionMessage;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using Melvezo;
using ZenviRen.DuelScene;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class AcquirableStageItem : MVUIPartBehaviour
    {
        [SerializeField] private GameObject lineObject;
        [SceneObject("./")]
        private StatusSelector selector = null;
        [SceneObject("./Text")]
        private Text descriptionText = null;
        [SceneObject("./MoveButton")]
        private Button moveButton = null;
        public void SetUnderLineVisible(bool visible)
        {
            lineObject.SetActive(visible);
        }

        /// <summary>
        /// Kept as a field because the special mission click handler reads it through the instance
        /// when clicked, both to compare it with the open stage start popup and to send it in its
        /// messages.
        /// </summary>
        private int stageId = 0;

        // 카드에 필요한 싱글 캠페인 버튼 연결
        public void SetData(int id)
        {
            this.stageId = id;
            // Stays false when the id is in neither table. Such a row then shows Disable, its hint
            // text is left as it was, and no click listener is added.
            bool clear = false;
            // 로드
            if (CampaignStageDataManager.ContainsStageData(id) == true)
            {

                CampaignStageData campainData = CampaignStageDataManager.GetStageDataByID(id);

                if (campainData != null)
                {

                    StageDataBase data = campainData;

                    FontManager.CheckDefaultFont(descriptionText).text = string.Format(
                        LocalizationDataRepository.TranslateText("Text/CollectionHint/Campaign"),
                        CampaignStageDataManager.GetChapterNumByStageID(id), data.Number);
                    // Any state other than NotCleared counts as cleared.
                    clear = (CampaignStageDataManager.GetStageClearStateFromUserDocument(id) != StageState.NotCleared);
                    moveButton.onClick.AddListener(() =>
                    {
                        // 이동 버튼
                        SoundModule.PlayUISound(UISound.Confirm, moveButton);
                        if (campainData.IsIntroComics() == true)
                        {
                            // Stays null for non-battle stages, so the comics scene gets no
                            // follow-up action and no duel is created after it.
                            System.Action nextAction = null;

                            if ( campainData.IsBattle == true )
                            {
                                nextAction = () =>
                                {
                                    DuelFactory.CreateDuel(campainData);
                                };
                            }

                            // 캠페인 인트로(코믹스) 넘어감
                            MVStateModule.SwitchToCampaignComics comicScene = new MVStateModule.SwitchToCampaignComics();
                            comicScene.SceneName = campainData.Comics;
                            comicScene.ComicsStageID = campainData.ID;
                            comicScene.NextAction = nextAction;
                            GameSystem.Dispatch(comicScene);
                        }
                        else
                        {
                            // Stages without intro comics go straight to a duel, whatever IsBattle
                            // holds.
                            DuelFactory.CreateDuel(campainData);
                        }
                        
                    });
                }
                
            }
            // 집중모드(스페셜) 넘어감
           
            else if ( SpecialMissionDataManager.MissionDataTable.ContainsKey(id) == true )
            {
                SpecialMissionData stageData = SpecialMissionDataManager.GetMissionDataByID(id);
                if (stageData != null)
                {
                    // Only Normal uses the Normal hint text; every other difficulty falls through
                    // to the Hard text.
                    StageDifficulty difficulty = SpecialMissionDataManager.GetStageDifficultyByID(id);
                    // 몇장인지
                    int chapterNumber = SpecialMissionDataManager.GetChapterNumberByID(id);
                    // 몇스테이지인지
                    int stageOrder = SpecialMissionDataManager.GetStageOrderByID(id);

                    // Normal, Hard
                    if ( difficulty == StageDifficulty.Normal )
                    {
                        FontManager.CheckDefaultFont(descriptionText).text = string.Format(
                            LocalizationDataRepository.TranslateText("Text/CollectionHint/SpecialMission/Normal"),
                            chapterNumber, stageOrder);
                    }
                    else
                    {
                        FontManager.CheckDefaultFont(descriptionText).text = string.Format(
                            LocalizationDataRepository.TranslateText("Text/CollectionHint/SpecialMission/Hard"),
                            chapterNumber, stageOrder);
                    }
                    // ClearCheck
                    clear = (SpecialMissionDataManager.GetStageClearStateFromUserDocument(id) != StageState.NotCleared);

                    moveButton.onClick.AddListener(() =>
                    {
                        SoundModule.PlayUISound(UISound.Confirm, moveButton);
                        // If the stage start popup is already open for this same stage, the click
                        // only closes the acquirable-stage popup through its CloseMessage handler
                        // and skips every scene and popup message below.
                        GetStageIDFromStageStartPopup popup = new GetStageIDFromStageStartPopup();

                        // 집중모드, 이중모드, 삼중모드 진입 후 팝업 창이 뜬 상태라면
                        if (popup.Query() == true && popup.StageID == stageId)
                        {
                            // 목표카드 팝업을 닫은 다음
                            new AcquirableStagePopup.CloseMessage().Dispatch();
                            return;
                        }

                        // 집중모드, 이중모드, 삼중모드 진입
                        MVStateModule module = GameSystem.FindModule<MVStateModule>();
                        MVStateModule.SwitchToSpecialMission sceneChange = null;
                        // Outside the special mission state the message carries the stage id.
                        // Inside that state it is sent without StageId being set. In both cases
                        // isOpenPopup is set to true before dispatch.
                        if (module.CurrentState != MVStateModule.State.SpecialMission)
                        {
                            //아직 다른 씬일때 씬체인지 메세지 보낼시에 팝업창 활성화
                            sceneChange = new MVStateModule.SwitchToSpecialMission();
                            sceneChange.StageId = stageId;
                        }else
                        {
                            //이미 집중모드씬일 경우 바로 팝업 활성화
                            sceneChange = new MVStateModule.SwitchToSpecialMission();
                        }

                        //이중모드, 삼중모드가 개방됬는지 여부를 보고 팝업창을 열도록 팝업값 변경
                        sceneChange.isOpenPopup = true;
                        sceneChange.Dispatch();

                        // 집중모드, 이중모드, 삼중모드가 개방됬지만 집중모드씬이 로드되어있지 않는 경우 진입 및 팝업 답는 과정
                        new ModalModule.CloseAllPopup().Dispatch();

                        // Sent last, after the scene message and after all modal popups are
                        // closed, carrying the stage id with IsOpenPopup set to true.
                        ShowSpecialMissionAddIcon eventMessage = new ShowSpecialMissionAddIcon();
                        eventMessage.StageID = stageId;
                        eventMessage.IsOpenPopup = true;

                        eventMessage.Dispatch();
                    });
                }
            }
            // The selector takes state names as strings: a cleared stage gives Enable, anything
            // else gives Disable.
            selector.Set(clear == true ? "Enable" : "Disable");

            // Always turns the underline on. AcquirableStagePopup.Show calls SetUnderLineVisible
            // after SetData to hide it where needed, so that call must stay after this one.
            SetUnderLineVisible(true);
        }
    }
}
