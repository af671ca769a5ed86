/*
 * Drives the duel scene's objective board, which covers the stage title, the mission description,
 * the turn indicator, the briefing (danger detection) board, the challenge summary and the
 * sub-objective rows. The handlers react to presentation messages by toggling objects and picking
 * named states on StateSelector_V3 components. They share cached title and description strings
 * that decide between title-only and title-plus-description layouts. OnRegistered has to run first
 * so the Text lists exist before any setter iterates them. The last SetObjectiveControllerMessage
 * of each type is kept so that a language change can replay it and rebuild the board.
 */
namespace ZenviRen
{
    using Melvezo;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    using UnityEngine;
    using UnityEngine.UI;


    using ZenviRen.Data;
    using static ZenviRen.Data.DB;
    using ZenviRen.DuelScene;
    using static ZenviRen.DuelScene.BattlefieldModule;
    using ZenviRen.Localization;
    using ZenviRen.Presentation;
    using ZenviRen.UI;

    using EvtaRel;
    using EvtaRel.Duel;

    using UI.StateSelector;

    using UnityEngine.UI;

    using DuelType = EvtaRel.Duel.DuelParameter.DuelType;

    public partial class ObjectiveController : Module
    {
        /// <summary>
        /// Supplies the duel state the handlers read (type, turn, turn side, flags, stage ID),
        /// along with the scene parameter that several handlers copy incoming messages into.
        /// </summary>
        [Injection]
        DuelSceneMainModule duelSceneModule;

        /// <summary>
        /// The board's root selector: SetActive shows or hides the whole board, and Set picks a
        /// layout state such as "Show", "MyTurn", "OpponentTurn", "TitleOnly", "TitleAndDesc",
        /// "SpecialOps" or "Challenge".
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3")]
        StateSelector_V3 selector;

        /// <summary>
        /// The layout group and size fitter sit on the same TopLeft object, and the
        /// SetObjectiveControllerMessage handler switches both off while texts change and back on
        /// after display.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/TopLeft")]
        LayoutGroup layoutGroup;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/TopLeft")]
        ContentSizeFitter fitter;

        /// <summary>
        /// Its state name is the special mission stage difficulty converted to a string.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/SpecialOps/DifficultyGroup")]
        StateSelector_V3 difficultySelector;

        [SceneObject("Front Layers/Front UI Layer/MissionObjectiveBoard_V3/Challenge/Content/TextTitle")]
        Text challengeWinText;

        /// <summary>
        /// Besides showing the briefing, its text being non-empty is the condition for opening the
        /// danger detection board whenever the objective board is revealed.
        /// </summary>
        [SceneObject("Front Layers/Front UI Layer/DangerDetectionBoard/Area/TextDescription")]
        Text briefText;
        /// <summary>
        /// Holds every Text named TextStageName under the selector; each layout state can hold its
        /// own copy, and all of them receive the same title.
        /// </summary>
        List<Text> titleTextList;
        List<Text> descriptionTextList;
        List<Text> subObjectiveTextList;

        /// <summary>
        /// These are cached copies of the last title and description written; the Mission and
        /// StageNumber cases test them for emptiness to choose a layout state.
        /// </summary>
        string titleText;
        string descriptionText;
        /// <summary>
        /// Built by ShowMissionMessage and used as the description once a wave turn is reported.
        /// </summary>
        string waitingMissionText;

        DuelType duelType;

        public ObjectiveController(DuelType duelType) { this.duelType = duelType; }

        /// <summary>
        /// Holds one entry per ObjectiveControllerType, and a newer message of the same type
        /// replaces the older one.
        /// </summary>
        Dictionary<ObjectiveControllerType, SetObjectiveControllerMessage> lastSetObjectiveMsg = new Dictionary<ObjectiveControllerType, SetObjectiveControllerMessage>();

        public override void OnRegistered()
        {
            // The lists are gathered once here; SetTitleText, SetDescriptionText and the
            // sub-objective methods only loop over them.
            titleTextList = selector.transform.FindChilds<Text>().FindAll(text => text.name == "TextStageName");
            descriptionTextList = selector.transform.FindChilds<Text>().FindAll(text => text.name == "TextDescription");
            // Sub-objective rows are matched to sub-objectives by index in hierarchy order, and
            // each row's Text also carries a StateSelector_V3 that shows its status.
            subObjectiveTextList = specialOps.GetComponentsInChildren<Text>().ToList();

            // Clearing both texts also resets the cached strings, so later emptiness checks start
            // from empty.
            SetTitleText(string.Empty);
            SetDescriptionText(string.Empty);

            // duelType comes from the constructor (DuelFactory passes the duel's type).
            switch (duelType)
            {
                // Campaign and special mission titles are filled in later by a StageNumber
                // message, while Challenge builds its title and description immediately from arena
                // data.
                case DuelType.CampaignStage:
                    break;
                case DuelType.SpecialMission:
                    break;
                case DuelType.Challenge:
                    InitChallenge();
                    break;
                default:
                    break;
            }

            // The board starts hidden; a wave turn, ShowCharactersMessage, or a Turn or Mission
            // message with IsShow set reveals it.
            selector.SetActive(false);
        }

        public void HideObjectives()
        {
            selector.SetActive(false);
        }

        public void ShowObjectives()
        {
            selector.SetActive(true);
        }

        [Handler]
        void OnHandle(SetWaveProgressMessage msg)
        {
            // Special missions also keep the latest wave message in their scene parameter, next to
            // the mission and briefing messages.
            if (duelSceneModule.Duel.DuelType == DuelType.SpecialMission)
            {
                var parm = duelSceneModule.DuelSceneParameter as SpecialMissionDuelSceneParameter;
                if (parm != null)
                    parm.SetWaveProgressMessage = msg;
            }

            // Only a non-empty turn reveals the board, and only when it is hidden, so repeated
            // wave updates do not replay the "Show" state.
            if (!msg.Turn.IsNullOrEmpty() && !selector.gameObject.activeSelf)
            {
                selector.SetActive(true);
                selector.Set("Show");
                if (!briefText.text.IsNullOrEmpty())
                    dangerDetectionBoard.SetActive(true);
            }

            // An empty turn clears both the turn text and the description; a non-empty one shows
            // waitingMissionText as the description.
            turnText.SetStringFormatArgs(!msg.Turn.IsNullOrEmpty() ? msg.Turn : string.Empty);
            turnText.ApplyTranslate();

            SetDescriptionText(!msg.Turn.IsNullOrEmpty() ? waitingMissionText : string.Empty);
        }

        [Handler]
        void OnHandle(ShowMissionMessage msg)
        {
            if (duelSceneModule.Duel.DuelType == DuelType.SpecialMission)
            {
                var parm = duelSceneModule.DuelSceneParameter as SpecialMissionDuelSceneParameter;
                if (parm != null)
                    parm.ShowMissionMessage = msg;
            }
            // For example, StageNumberText "3" and MissionText "Defeat all" give "3 / Defeat all",
            // which is shown once a wave turn arrives.
            waitingMissionText = msg.StageNumberText + " / " + msg.MissionText;
        }

        [Handler]
        void OnHandle(ShowCharactersMessage msg)
        {
            // Reveals the board unconditionally; the danger detection board follows only if a
            // briefing text has already been set.
            selector.SetActive(true);
            selector.Set("Show");
            if (!briefText.text.IsNullOrEmpty())
            {
                dangerDetectionBoard.SetActive(true);
            }
        }

        [Handler]
        void OnHandle(HideCharactersExceptMessage msg)
        {
            // Hides both the objective board and the danger detection board; ShowFinalBlowMessage
            // below does the same.
            selector.SetActive(false);
            dangerDetectionBoard.SetActive(false);
        }

        [Handler]
        void OnHandle(BriefingMissionInfoMessage msg)
        {
            // On start the translated briefing is written; on end the board is only hidden and the
            // text is kept, so a later reveal opens the danger detection board again.
            if (msg.IsStart)
            {
                dangerDetectionBoard.SetActive(true);
                briefText.CheckDefaultFont().text = msg.BriefingKey.TranslateText();
            }
            else
            {
                dangerDetectionBoard.SetActive(false);
            }

            if (duelSceneModule.Duel.DuelType == DuelType.SpecialMission)
            {
                var parm = duelSceneModule.DuelSceneParameter as SpecialMissionDuelSceneParameter;
                if (parm != null)
                {
                    parm.BriefingMessage = msg;
                }
            }
        }

        [Handler]
        void OnHandle(ShowFinalBlowMessage msg)
        {
            selector.SetActive(false);
            dangerDetectionBoard.SetActive(false);
        }

        /// <summary>
        /// Runs as a coroutine, so the layout refresh at its end happens after the board has been
        /// displayed.
        /// </summary>
        [Handler]
        IEnumerator OnHandle(SetObjectiveControllerMessage msg)
        {
            // The message is stored before any branch runs, so even hidden or flag-suppressed
            // messages are replayed on a language change.
            lastSetObjectiveMsg[msg.Type] = msg;
            // A null Text is treated as empty, so Mission and Brief clear their fields instead of
            // writing null.
            string text = msg.Text ?? string.Empty;

            // Four duel types record every objective message in their scene parameter; other types
            // skip this step.
            if (duelSceneModule.Duel.DuelType == DuelType.SpecialMission
                || duelSceneModule.Duel.DuelType == DuelType.CampaignStage
                || duelSceneModule.Duel.DuelType == DuelType.OriginalStory
                || duelSceneModule.Duel.DuelType == DuelType.Trial)
            {
                var parm = duelSceneModule.DuelSceneParameter;
                if (parm != null)
                    parm.AddObjectiveControllerMessage(msg);
            }

            switch (msg.Type)
            {
                case ObjectiveControllerType.Turn:
                    // The DisableTurnHud flag hides the whole board and both turn indicators no
                    // matter what IsShow says.
                    if (duelSceneModule.Duel.HasFlag(DuelFlag.DisableTurnHud))
                    {
                        selector.SetActive(false);
                        turnInfo.SetActive(false);
                        myTurn.SetActive(false);
                        opponentTurn.SetActive(false);
                    }
                    else
                    {
                        selector.SetActive(msg.IsShow);
                        turnInfo.SetActive(msg.IsShow);
                        turnText.SetStringFormatArgs(duelSceneModule.Duel.Turn);
                        turnText.ApplyTranslate();
                        // If TurnSide matches neither player number, both indicators and the
                        // selector state stay as they were.
                        if (duelSceneModule.Duel.TurnSide == duelSceneModule.MyPlayerNo)
                        {

                            myTurn.SetActive(true);
                            opponentTurn.SetActive(false);
                            selector.Set("MyTurn");
                        }
                        else if (duelSceneModule.Duel.TurnSide == duelSceneModule.OpponentPlayerNo)
                        {
                            myTurn.SetActive(false);
                            opponentTurn.SetActive(true);
                            selector.Set("OpponentTurn");
                        }
                    }
                    // Any turn side other than the local player's is logged as OpponentTurn.
                    Debug.Log("ObjectiveControllerType.Turn: " + (duelSceneModule.Duel.TurnSide == duelSceneModule.MyPlayerNo
                        ? "MyTurn"
                        : "OpponentTurn"));
                    break;

                case ObjectiveControllerType.Mission:
                    selector.SetActive(msg.IsShow);
                    SetDescriptionText(text);
                    // The TitleAndDesc state is chosen only when a title already exists; otherwise
                    // the selector keeps its current state.
                    if (msg.IsShow && !titleText.IsNullOrEmpty())
                        selector.Set("TitleAndDesc");
                    Debug.Log("ObjectiveControllerType.Mission -------------------" + msg.IsShow);
                    break;

                case ObjectiveControllerType.Brief:
                    dangerDetectionBoard.SetActive(msg.IsShow);
                    briefText.CheckDefaultFont().text = text;
                    Debug.Log("ObjectiveControllerType.Brief -------------------");
                    break;

                case ObjectiveControllerType.StageNumber:
                    Debug.Log("ObjectiveControllerType.StageNumber -------------------" + msg.IsShow);
                    // A hidden StageNumber message skips the title work but still reaches the
                    // layout refresh after the switch.
                    if (msg.IsShow == false) break;
                    // The key is built from the duel type name, for example
                    // "Text/DuelTypeName/Trial". If its translation is empty the prefix becomes
                    // "STAGE", so msg.Text "5" gives the title "STAGE 5".
                    string typeStrKey = "Text/DuelTypeName/{0}".FormatString(duelSceneModule.Duel.DuelType.ToString());
                    string typeStr = typeStrKey.TranslateText();
                    if (typeStr.IsNullOrEmpty()) typeStr = "STAGE";
                    SetTitleText("{0} {1}".FormatString(typeStr, msg.Text));

                    
                    switch (duelSceneModule.Duel.DuelType)
                    {
                        case DuelType.CampaignStage:
                            selector.Set(!descriptionText.IsNullOrEmpty() ? "TitleAndDesc" : "TitleOnly");
                            break;

                        case DuelType.SpecialMission:
                            selector.Set("SpecialOps");
                            // The difficulty value's string form has to match a state name on
                            // difficultySelector.
                            var stageDifficulty = DB.SpecialMissionDataManager.GetStageDifficultyByID(duelSceneModule.Duel.StageID);
                            difficultySelector.Set(stageDifficulty.ToString());
                            SetupSubObjectives((duelSceneModule.DuelSceneParameter as SpecialMissionDuelSceneParameter).SubObjectives);
                            break;

                        case DuelType.OriginalStory:
                            // OriginalStory replaces the prefixed title with the bare message
                            // text.
                            SetTitleText(msg.Text);
                            selector.Set(!descriptionText.IsNullOrEmpty() ? "TitleAndDesc" : "TitleOnly");
                            SetupSubObjectives((duelSceneModule.DuelSceneParameter as EventModeDuelSceneParameter).SubObjectives);
                            break;

                        default:
                            selector.Set("TitleOnly");
                            break;
                    }
                    break;

                default:
                    break;
            }

            // Both components stay disabled until the board is displaying and one further frame
            // has passed, and then they are re-enabled so the layout is recomputed with the new
            // text.
            layoutGroup.enabled = false;
            fitter.enabled = false;

            yield return WaitFor.OnDisplaying();

            yield return null;

            layoutGroup.enabled = true;
            fitter.enabled = true;
        }

        /// <summary>
        /// Keeps the cache and every title Text in step; the same holds for SetDescriptionText
        /// below.
        /// </summary>
        void SetTitleText(string title)
        {
            titleText = title;
            foreach (var text in titleTextList)
                text.CheckDefaultFont().text = title;
        }

        void SetDescriptionText(string desc)
        {
            descriptionText = desc;
            foreach (var text in descriptionTextList)
                text.CheckDefaultFont().text = desc;
        }

        /// <summary>
        /// Builds the challenge title from the player's arena tier and the description from the
        /// penalty entry for the current win count.
        /// </summary>
        void InitChallenge()
        {
            selector.Set("Challenge");

            string challengeWinKey = "Text/DuelResultScene/Root/Canvas/ResultUI/Window/Rewards_Arena/InfoGroup/OtherInfoGroup/TodaysRecordText/396E82D9";
            string areaPanaltyKey = "Text/ArenaPreparationScene/Root/PopupCanvas/NotchSupport/AreaPenaltyPopup/Frame/StatGroup/PlayerLeaderHpGroup/Text_PlayerLeaderHpTitle/9A74DA1C";
            string defaultCardKey = "Text/ArenaPreparationScene/Root/PopupCanvas/NotchSupport/AreaPenaltyPopup/Frame/StatGroup/OpponentDefaultCardGroup/Text_OpponentDefaultCardTitle/51119A97";
            string opponentStatKey = "Text/ArenaPreparationScene/Root/PopupCanvas/NotchSupport/AreaPenaltyPopup/Frame/StatGroup/OpponentCharacterStatGroup/Text_OpponentCharacterStatTitle/3DBBE739";

            var arenaModule = GameSystem.FindModule<ArenaModule>();

            string challengeStr = "Text/DuelTypeName/Challenge".TranslateText() ?? "Challenge";
            // Falls back to the first tier when the player's tier is empty or unknown to the
            // repository.
            var tierData = DB.AdvancedArenaDataRepository.GetAllTierData().First();

            if (!arenaModule.MyTier.IsNullOrEmpty() && DB.AdvancedArenaDataRepository.ContainsTierData(arenaModule.MyTier))
            {
                tierData = DB.AdvancedArenaDataRepository.GetTierData(arenaModule.MyTier);
            }

            SetTitleText(challengeStr + " " + tierData.DisplayName);
            int winCount = arenaModule.GetWinCount();
            // Falls back to the last penalty entry when there is no entry for the current win
            // count.
            var penaltyData = DB.AdvancedArenaDataRepository.GetAllPenaltyData().Last();

            if (DB.AdvancedArenaDataRepository.ContainsPenaltyData(winCount))
            {
                penaltyData = DB.AdvancedArenaDataRepository.GetPenaltyData(winCount);
            }

            // The win line is a translated label followed by a translated format string filled
            // with winCount.
            challengeWinText.CheckDefaultFont().text = challengeWinKey.TranslateText() + " " + "Text/ArenaPreparationScene/Root/Canvas/NotchSupport/ArenaPreparationUI/DeckLayer/DeckContainer/MyRankGroup_V2/Text_MyRank/Text_RankNumber/ObliqueLine/Text_TierTitle/ObliqueLine/Text_RankRate/Text_WinRate/989F0267".TranslateText().FormatString(winCount);

            StringBuilder foolishSB = new StringBuilder();
            // MyLeaderHp is read relative to 100: 80 shows as red "-20%" and 120 as blue "+20%".
            // Exactly 100 falls into the red branch and shows "-0%".
            int areaPanalty = penaltyData.MyLeaderHp - 100;

            int defaultCard = penaltyData.OpponentATKHP;

            // The displayed count is the penalty's OpponentResource plus the
            // InitialResourceDefault constant, so 2 plus 3 shows 5.
            int resource = 1;
            Data.DB.CommonConstants.TryGetValue("InitialResourceDefault", out resource);
            int resourceCount = penaltyData.OpponentResource + resource;

            foolishSB.AppendLine(areaPanaltyKey.TranslateText() + " " + (areaPanalty <= 0 ? "<color=#cc2000>-{0}%</color>".FormatString(-areaPanalty) : "<color=#0030ff>+{0}%</color>".FormatString(areaPanalty)));
            // The second line puts the defaultCardKey label next to resourceCount, and the third
            // line colours OpponentATKHP, where zero shows as blue "+0%".
            foolishSB.AppendLine(defaultCardKey.TranslateText() + " " + resourceCount);
            foolishSB.Append(opponentStatKey.TranslateText() + " " + (defaultCard < 0 ? "<color=#cc2000>-{0}%</color>".FormatString(-defaultCard) : "<color=#0030ff>+{0}%</color>".FormatString(defaultCard)));
            SetDescriptionText(foolishSB.ToString());
        }

        /// <summary>
        /// Results are matched by index to the sub-objective rows.
        /// </summary>
        public class SetSubObjectiveStatusMessage : PresentationMessageBase
        {
            public SubObjectiveResult[] Results;
        }

        [Handler]
        void OnHandle(SetSubObjectiveStatusMessage msg)
        {
            // With 3 rows and 2 results, rows 0 and 1 are shown with their status and row 2 is
            // hidden.
            int limit = Mathf.Min(subObjectiveTextList.Count, msg.Results.Length);

            for (int i = 0; i < limit; i++)
            {
                Text statusText = subObjectiveTextList[i];

                statusText.SetActive(true);

                SetSubObjectiveStatus(statusText.GetComponent<StateSelector_V3>(), msg.Results[i]);
            }

            for (int i = limit; i < subObjectiveTextList.Count; i++)
            {
                Text statusText = subObjectiveTextList[i];

                statusText.SetActive(false);
            }
        }

        /// <summary>
        /// An empty array returns early and leaves every row untouched. Otherwise each matched row
        /// gets its status and its text from the repository by SubObjectiveID, and the extra rows
        /// are hidden; matched rows are not activated here.
        /// </summary>
        void SetupSubObjectives(SubObjectiveBase[] subObjectives)
        {
            if (subObjectives.Length == 0) return;

            int count = Mathf.Min(subObjectiveTextList.Count, subObjectives.Length);

            for (int i = 0; i < count; i++)
            {
                SetSubObjectiveStatus(subObjectiveTextList[i].GetComponent<StateSelector_V3>(), subObjectives[i].Result);

                SubObjectiveData data = DB.SubObjectiveDataRepository.Get(subObjectives[i].SubObjectiveID);

                subObjectiveTextList[i].GetComponent<Text>().CheckDefaultFont().text = data.GetText();
            }

            for (int i = count; i < subObjectiveTextList.Count; i++)
            {
                Text statusText = subObjectiveTextList[i];

                statusText.SetActive(false);
            }
        }

        /// <summary>
        /// Success maps to "Success" and Failure to "Fail"; any other result maps to "Normal". The
        /// parameter hides the selector field of the same name.
        /// </summary>
        void SetSubObjectiveStatus(StateSelector_V3 selector, SubObjectiveResult result)
        {
            if (result == SubObjectiveResult.Success)
            {
                selector.Set("Success");
            }
            else if (result == SubObjectiveResult.Failure)
            {
                selector.Set("Fail");
            }
            else
            {
                selector.Set("Normal");
            }
        }

        [Handler]
        void OnChangeLanguage(ChangeLanguageMessage changeLang)
        {
            if (lastSetObjectiveMsg == null)
                return;

            // Replay follows enum declaration order. Each stored message gets its Text
            // re-translated from TextKey and is dispatched again, so the
            // SetObjectiveControllerMessage handler stores it anew and rewrites the board in the
            // new language.
            foreach (ObjectiveControllerType type in System.Enum.GetValues(typeof(ObjectiveControllerType)))
            {
                if (!lastSetObjectiveMsg.ContainsKey(type))
                    continue;

                var msg = lastSetObjectiveMsg[type];
                msg.Text = msg.TextKey.TranslateText();
                msg.Dispatch();
            }
        }
    }
}
