/*
 * Runs a first-run tutorial as a step machine whose current step is saved in PlayerPrefs under
 * "TutorialProgress", so a restarted game resumes at the saved step. Registering the module sets
 * tutorial mode, may jump ahead when the SkipTutorial config is on, loads campaign progress and
 * calls TutorialStep, which dispatches the comic, world map or duel for the saved step.
 * TutorialProceed messages and the duel-end handler move the step forward and call TutorialStep
 * again, while the duel-start handler only moves the step. The REGISTRATED step finishes the
 * tutorial, saves FINISHED and unregisters the module.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using ZenviRen.UI.Modal;
using ZenviRen.Unlock;
using EvtaRel;
using EvtaRel.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
// コミック&バトルの流れ

public class JoinBattleLineModule : Melvezo.Module
{
    /// <summary>
    /// Carries no data; its handler moves the saved step forward by one and runs that step.
    /// </summary>
    public class TutorialProceed : Melvezo.MessageBase
    {
    }

    // チュートリアルの状態
    public enum TutorialProgress
    {
        /// <summary>
        /// Order matters: progress++ moves to the next member, and the int values 0 to 6 are saved
        /// in PlayerPrefs, so inserting or reordering members changes what saved values mean.
        /// </summary>
        STARTED,             // 開始直後
        SAW_COMICS,          // キャンペーンコミック再生を見た直後
        CLEAR_COMICS_STAGE,  // キャンペーンコミックを見終わった直後
        SAW_COMICS_P2,       // キャンペーンコミック2を見た直後
        CLEAR_FIRST_STAGE,   // キャンペーンバトルを終わった直後
        REGISTRATED,         // 新規登録した直後
        FINISHED,            // 全部終わった
    }

    /// <summary>
    /// Set only by the skip dialog's confirm action and kept only in memory, so it affects the
    /// REGISTRATED step only in the session where the skip was chosen.
    /// </summary>
    private bool isAllSkipTutorial = false;
    public bool IsAllSkipTutorial
    {
        get { return isAllSkipTutorial; }
    }

    // static member

    public static readonly int TUTORIAL_CAMPAIGN_ID = 100002;

    /// <summary>
    /// Stage used for the practice duel that REGISTRATED starts when neither skip applies.
    /// </summary>
    public static readonly int TUTORIAL_AI_PRACTICE_ID = 900000;

    /// <summary>
    /// Set on registration and cleared by FinishTutorial, by unregistering and by the debug toggle.
    /// </summary>
    public static bool IsTutorial { get; private set; } = false;

    /// <summary> True while the tutorial flow module is registered; IsTutorial can be toggled by the debug menu meanwhile. </summary>
    public static bool IsTutorialEnabled => Melvezo.GameSystem.FindModule<JoinBattleLineModule>() != null;

    /// <summary>
    /// Reads default to 0, which is STARTED. Every set saves at once, so progress++ reads the
    /// stored value, adds one and saves the result straight away.
    /// </summary>
    private TutorialProgress progress {
        get { return (TutorialProgress)PlayerPrefs.GetInt("TutorialProgress", 0); }
        set { PlayerPrefs.SetInt("TutorialProgress", (int)value); PlayerPrefs.Save(); }
    }
    

    // skip flag
    private bool IsSkipFlagOn { get { return Melvezo.GameSystem.IsConfigOn("SkipTutorial"); } }

    // public member

    public override void OnRegistered()
    {
        // With the SkipTutorial config on, the saved step is replaced by CLEAR_COMICS_STAGE at
        // each registration, whatever it was, so TutorialStep starts at the second comic.
        IsTutorial = true;
        if (IsSkipFlagOn)
        {
            progress = TutorialProgress.CLEAR_COMICS_STAGE;
        }
        Init();
    }

    // methood
    private void Init()
    {
        // Campaign progress is loaded before the first TutorialStep, which reads stage data.
        CampaignStageDataManager.LoadProgress();

        TutorialStep();
    }

    public override void OnUnregistering()
    {
        // FinishTutorial has already cleared this before it unregisters the module; this also
        // covers other ways the module is removed.
        IsTutorial = false;
    }

    private void TutorialStep()
    {
        // Each case only starts one transition. The saved step changes later, in the message
        // handlers, not here.
        switch (progress)
        {
            case TutorialProgress.STARTED:
                {
                    string comicsSceneName = "CampaignComics01";
                    // With SplitCampaignComics01 off, the first comic plays from
                    // "StoryCH1Comics_P1" instead of "CampaignComics01".
                    if (false == Melvezo.FeatureMatrix.Get<bool>("SplitCampaignComics01"))
                    {
                        comicsSceneName = "StoryCH1Comics_P1";
                    }

                    // ファネルリプローステージスタート
                    var reportFunnel = new ReportFunnelMessage();
                    reportFunnel.FunnelInfo = "05_IntroComic_Start";
                    reportFunnel.Dispatch();

                    // スキップフラグがオンなら、スキップ確認モーダル自体を出さない
                    // 一部の配信、地域では途中スキップをオフにする
                    if (Melvezo.FeatureMatrix.Get<bool>("TutorialSkip"))
                    {
                        // The dialog is shown only when the TutorialSkip feature is on; otherwise
                        // the else branch below starts the comic without asking.
                        var msg = new ModalModule.OpenDialogueMessage();
                        msg.Description = LocalizationDataRepository.TranslateText("Text/Tutorial/Popup/Comment/AskSkip");
                        msg.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes");
                        msg.CancelText = LocalizationDataRepository.TranslateText("Text/Button/No");
                        msg.OnConfirmAction = () =>
                        {
                            // Yes skips ahead to CLEAR_FIRST_STAGE and marks the skip for this
                            // session. It does not call TutorialStep and runs its own flow
                            // instead.
                            progress = TutorialProgress.CLEAR_FIRST_STAGE;
                            CampaignStageDataManager.LoadProgress();
                            isAllSkipTutorial = true;
                            // 即時でAssetBundle初期化待ちを行う
                            var chore = Melvezo.Chore.Create(Melvezo.GameSystem.FindModule<ZenviRen.AssetBundle.AssetBundleModule>().WaitDoneInitialize());
                            // Waits until AssetBundle initialization is done, then plays the first
                            // comic and opens the world map at stage 100001 with
                            // TUTORIAL_CAMPAIGN_ID started automatically.
                            chore.OnFinished = (_) =>
                            {
                                new MVStateModule.SwitchToCampaignComics
                                {
                                    SceneName = comicsSceneName,
                                    ComicsStageID = 100000,
                                    NextAction = () =>
                                    {
                                        new MVStateModule.SwitchToWorldmap
                                        {
                                            InitialStageID = 100001,
                                            AutoStartStageID = TUTORIAL_CAMPAIGN_ID,
                                        }.Dispatch();
                                    }
                                }.Dispatch();
                            };
                            chore.Execute();
                        };
                        // No plays the first comic and then starts the duel for stage 100000.
                        msg.OnCancelAction = () =>
                        {
                            // Comicの再生シーンからスタート
                            var switchComic = new MVStateModule.SwitchToCampaignComics();
                            switchComic.SceneName = comicsSceneName;
                            switchComic.ComicsStageID = 100000;
                            switchComic.NextAction = () =>
                            {
                                // battle
                                var data = CampaignStageDataManager.GetStageDataByID(100000);
                                DuelFactory.CreateDuel(data);
                            };
                            switchComic.Dispatch();
                        };
                        msg.Dispatch();
                    }
                    else
                    {
                        // In the split layout the comic has no NextAction, so no duel starts after
                        // it. Otherwise the comic is followed by the stage 100000 duel.
                        if (Melvezo.FeatureMatrix.Get<bool>("SplitCampaignComics01"))
                        {
                            var switchComic = new MVStateModule.SwitchToCampaignComics();
                            switchComic.SceneName = comicsSceneName;
                            switchComic.ComicsStageID = 100000;
                            switchComic.Dispatch();
                        }
                        else
                        {
                            var switchComic = new MVStateModule.SwitchToCampaignComics();
                            switchComic.SceneName = comicsSceneName;
                            switchComic.ComicsStageID = 100000;
                            switchComic.NextAction = () =>
                            {
                                // battle
                                var data = CampaignStageDataManager.GetStageDataByID(100000);
                                DuelFactory.CreateDuel(data);
                            };
                            switchComic.Dispatch();
                        }
                    }
                }
                break;

            case TutorialProgress.SAW_COMICS:
                // With the skip config on, this step goes to the main menu and no duel starts.
                if (IsSkipFlagOn)
                {
                    new MVStateModule
                        .SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                }
                else
                {
                    // battle
                    var data = CampaignStageDataManager.GetStageDataByID(100001);
                    DuelFactory.CreateDuel(data);
                }
                break;

            case TutorialProgress.CLEAR_COMICS_STAGE:
                {
                    // Plays the second comic. Its NextAction reports completion and opens the
                    // world map at 100000 with stage 100001 started automatically.
                    string comicsSceneName = "StoryCH1Comics_P2";

                    var switchComic = new MVStateModule.SwitchToCampaignComics();
                    switchComic.SceneName = comicsSceneName;
                    switchComic.ComicsStageID = 100000;
                    switchComic.NextAction = () =>
                    {
                        var reportFunnel = new ReportFunnelMessage();
                        reportFunnel.FunnelInfo = "06_IntroComic_Complete";
                        reportFunnel.Dispatch();

                        new MVStateModule.SwitchToWorldmap {
                            InitialStageID = 100000,
                            AutoStartStageID = 100001,
                        }.Dispatch();
                    };
                    switchComic.Dispatch();

                    // Reported right after the comic is dispatched, before the comic's NextAction
                    // runs.
                    var reportStart = new ReportFunnelMessage();
                    reportStart.FunnelInfo = "IntroComic2_Start";
                    reportStart.Dispatch();
                }
                break;

            case TutorialProgress.SAW_COMICS_P2:
                if (IsSkipFlagOn)
                {
                    new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                }
                else
                {
                    // battle
                    var data = CampaignStageDataManager.GetStageDataByID(TUTORIAL_CAMPAIGN_ID);
                    // Starts the TUTORIAL_CAMPAIGN_ID duel; a win there moves the step to
                    // CLEAR_FIRST_STAGE.
                    DuelFactory.CreateDuel(data);
                }
                break;

            case TutorialProgress.CLEAR_FIRST_STAGE:
                // Reached on a later launch after the skip confirm, or after winning at
                // SAW_COMICS_P2. It opens the world map at the tutorial stage and starts stage
                // 100009 automatically.
                CampaignStageDataManager.LoadProgress();
                var toWorldMap = new MVStateModule.SwitchToWorldmap();
                toWorldMap.InitialStageID = TUTORIAL_CAMPAIGN_ID;
                toWorldMap.AutoStartStageID = 100009;
                toWorldMap.Dispatch();
                break;

            case TutorialProgress.REGISTRATED:
                // FinishTutorial runs first, so FINISHED is saved and the module is unregistered
                // before the chosen follow-up runs. isAllSkipTutorial is still readable because it
                // is an instance field.
                FinishTutorial();
                if (isAllSkipTutorial)
                {
                    AllSkipTutorial();
                }
                else if (IsSkipFlagOn)
                {
                    new MVStateModule
                        .SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                }
                else
                {
                    // battle
                    var data = CampaignStageDataManager.GetStageDataByID(TUTORIAL_AI_PRACTICE_ID);
                    DuelFactory.CreateDuel(data);
                }
                break;

            case TutorialProgress.FINISHED:
                // Does nothing, and the module stays registered.
                break;
        }
    }

    /// <summary>
    /// Grants both PvP starter decks, using the current deck's leader for each.
    /// </summary>
    private void AllSkipTutorial()
    {
        var deckModule = Melvezo.GameSystem.FindModule<DeckModule>();
        var newDeck = InitialDeckDataRepository.Get("PvPDeck01");
        var newDeck2 = InitialDeckDataRepository.Get("PvPDeck02");
        var product = new List<string>(newDeck.Cards);
        var product2 = new List<string>(newDeck2.Cards);
        var currentLeader = EnumImpl<LeaderName>.FromRawValue(deckModule.CurrentDeckInfo.LeaderCard);

        // The callbacks chain the grants in order: cards of deck 1, then deck list 1, then cards
        // of deck 2, then deck list 2. Each call starts only from the previous one's callback.
        Action success2 = () =>
        {
            deckModule.AddDeckList(product2, newDeck2.Name, currentLeader);
        };
        Action success = () =>
        {
            deckModule.AddDeckList(product, newDeck.Name, currentLeader, () =>
            {
                new CardModule.AddSortedCardsCall(product2, 1, success2).Dispatch();
            });
        };

        new CardModule.AddSortedCardsCall(product, 1, success).Dispatch();
        // TestingModule is optional. When it is present, story progress is set to stage 100009 to
        // match the skipped tutorial.
        var testing = Melvezo.GameSystem.FindModule<TestingModule>();
        if (testing != null)
        {
            // 地域フラグのチュートリアルスキップに対して進行フラグを設定しておく
            testing.SetStoryProgress("story", 100009);
        }
        new TutorialModule.SkipAllCall().Dispatch();

        var unlockController = Melvezo.GameSystem.FindModule<ZenviRen.Unlock.UnlockController>();
        if (unlockController != null)
        {
            // Removing UnlockController and saving UnlockSkip=1 turns off unlock gating. The
            // main-menu switch below does not wait for the deck chain to finish.
            Melvezo.GameSystem.UnregisterModule(unlockController);
        }
        PlayerPrefs.SetInt("UnlockSkip", 1);
        PlayerPrefs.Save();

        new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
    }

    private void FinishTutorial()
    {
        // Steps in order: clear tutorial mode, save FINISHED, reload campaign progress, track
        // completion, then unregister this module. Unregistering last lets the earlier steps run
        // while the module is still registered.
        IsTutorial = false;

        progress = TutorialProgress.FINISHED;

        var campaignStageManager = CampaignStageDataManager;
        campaignStageManager.LoadProgress();

        if (!isAllSkipTutorial)
        {
            // The completion event is skipped when the player chose to skip the whole tutorial.
            var gtmEvent = new Melvezo.ToyModule.ZENMETIXTrackingEvent();
            gtmEvent.eventName = "Tutorial completion";
            gtmEvent.Dispatch();
        }

        Melvezo.GameSystem.UnregisterModule(this);
    }

    // デバッグ用。チュートリアルモードをオンオフ
    public static void ChangeTutorialMode_DEBUG()
    {
        // Flips only the static flag; the saved step and module registration stay as they are.
        IsTutorial = !IsTutorial;
    }

    //オートアサイン対象外(勝利条件から除外)になるキャンペーンステージのID群
    public int[] GetClearedCampaignStageIDs()
    {
        // Steps before CLEAR_FIRST_STAGE give [100000]; CLEAR_FIRST_STAGE and later give [100000,
        // 100001]. A saved value outside the enum, such as 7 after advancing past FINISHED,
        // matches neither branch and gives an empty array.
        var includeClearedStages = new List<int>();
        if (progress == TutorialProgress.STARTED
            || progress == TutorialProgress.SAW_COMICS
            || progress == TutorialProgress.CLEAR_COMICS_STAGE
            || progress == TutorialProgress.SAW_COMICS_P2) {
            includeClearedStages.Add(100000);
        }

        if (progress == TutorialProgress.CLEAR_FIRST_STAGE
            || progress == TutorialProgress.REGISTRATED
            || progress == TutorialProgress.FINISHED)
        {
            includeClearedStages.Add(100000);
            includeClearedStages.Add(100001);
        }

        return includeClearedStages.ToArray();
    }

    [Melvezo.Handler]
    private void OnTutorialProceed(TutorialProceed msg)
    {
        // Increments with no upper bound. Past FINISHED the saved value matches no case, so
        // TutorialStep does nothing.
        progress++;
        TutorialStep();
    }

    [Melvezo.Handler(Melvezo.HandlerPriority.Early)]
    private void WhenDuelStartInTutorial(MVStateModule.SwitchToDuel msg)
    {
        // Runs early on each duel switch and only moves the saved step; the duel itself goes
        // ahead. For example, STARTED with the split off becomes SAW_COMICS, and STARTED with the
        // split on jumps to SAW_COMICS_P2.
        if (progress == TutorialProgress.STARTED)
        {
            if (false == Melvezo.FeatureMatrix.Get<bool>("SplitCampaignComics01"))
            {
                // スキップしなかったので1つ先に進む
                progress++;
            }
            else
            {
                // comics 1
                progress = TutorialProgress.SAW_COMICS_P2;
            }
        }
        // A separate check rather than else: a duel started at CLEAR_COMICS_STAGE, before the
        // second comic runs its step, moves to SAW_COMICS_P2.
        if (progress == TutorialProgress.CLEAR_COMICS_STAGE)
        {
            // comics 2 前に戦闘状態になったので1つ先に進んで戦闘開始
            progress++;
        }
    }

    [Melvezo.Handler(Melvezo.HandlerPriority.Early)]
    private bool WhenDuelEndInTutorial(DuelSceneEndModule.DuelEndMessage msg)
    {
        // A null User marks a new player. Only new players are handled here, and the method
        // returns true for every duel they end.
        var serverDataModule = Melvezo.GameSystem.FindModule
            <MVTCG.Network.ServerDataModule>();
        // 新規ユーザーのみオンラインデータをゲームに渡していない。
        // つまりuser = nullなのが新規ユーザー
        if (serverDataModule.User == null)
        {
            if (msg.IsWin)
            {
                // A win at SAW_COMICS moves to CLEAR_COMICS_STAGE and plays the second comic. A
                // win at SAW_COMICS_P2 moves to CLEAR_FIRST_STAGE and opens the world map.
                if (progress == TutorialProgress.SAW_COMICS)
                {
                    progress++;
                    TutorialStep();
                    return true;
                }
                else if (progress == TutorialProgress.SAW_COMICS_P2)
                {
                    progress++;
                    TutorialStep();
                    return true;
                }
            }

            // guide to retry
            Melvezo.GameSystem.Dispatch(new MVStateModule.SwitchToWorldmap());

            return true;
        }
        // Players with server data are not handled here.
        return false;
    }
}

} // namespace ZenviRen
