using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using Melvezo;
using ZenviRen;
using EvtaRel;
using EvtaRel.Duel;
using static ZenviRen.UI.UserProfile;
using ZenviRen.UI.MainMenu;
using ZenviRen.UI;
using ZenviRen.Cutscene;
using ZenviRen.AssetBundle;
using ZenviRen.Sound;
using Sirenix.Utilities;
using ZenviRen.Data;
using IxmeZa;
using DG.Tweening;
using UI = ZenviRen.UI;
using DuelScene = ZenviRen.DuelScene;
using Presentation = ZenviRen.Presentation;
using Worldmap = ZenviRen.Worldmap;

public partial class MVStateModule : Module
{
    #region Enum
    public enum State
    {
        Start,
        Reconnect,
        Loading,
        MainMenu,
        Matching,
        Duel,
        DuelResult,
        SpecialMission,
        Friend,
        DeckEditor,
        Shop,
        Worldmap,
        Roguelike,
        CampaignComics,
        SpecialMissionIntro,
        RankResult,
        RankStandby,
        EventMode,
        EventModeDaily,
        Battle,
        Guild,
        CardGet,
        Operation,
        Registration,
        ArenaPreparation,
        Decompose,
        CardBook,
        
        None,
    }

    /// <summary>
    /// Bit flags; All combines Scene and Cards only and leaves out Leaders.
    /// </summary>
    [System.Flags]
    private enum PreloadLevel
    {
        None = 0b000,
        Scene = 0b001,
        Cards = 0b010,
        Leaders = 0b100,
        All = 0b011,
    }
    #endregion

    #region Message
    public class AddHistory : MessageBase
    {
        public string Name; // Uniq
        public System.Action Action;
    }

    public class PopHistory : MessageBase { }

    public class ClearHistory : MessageBase
    {
        public bool IsForce; // Clear 래디
    }

    public partial class SwitchToState : MessageBase
    {
        public State State;
        public SwitchToState(State state) { State = state; }
    }

    public class StateSwitchComplete : MessageBase
    {
        public State State;
    }

    #region Go to pvp
    public class SwitchToMatching : SwitchToState
    {
        public DuelParameter.DuelType pvpType;

        public SwitchToMatching(DuelParameter.DuelType pvpType) : base(State.Matching)
        {
            this.pvpType = pvpType;
        }
    }
    #endregion // Go to pvp

    public class SwitchToDuel : MessageBase
    {
        public DuelParameter DuelParameter;
        public ZenviRen.DuelScene.DuelSceneParameter DuelSceneParameter;
    }

    public class SwitchToPvP : MessageBase
    {
        public DuelParameter DuelParameter;
        public ZenviRen.DuelScene.DuelSceneParameter DuelSceneParameter;
        public Duel Duel;
    }

    public class SwitchToRecoverDuel : MessageBase
    {
        public Duel Duel;
        public ZenviRen.DuelScene.DuelSceneParameter DuelSceneParameter;
        public EvtaRel.Duel.Scenario.Scenario Scenario;
    }
    public class SwitchToReplayDuel : MessageBase
    {
        public DuelParameter DuelParameter;
        public ZenviRen.DuelScene.DuelSceneParameter DuelSceneParameter;
        public List<ObserveAction> Actions;
        public bool IsObserveModeShowHand;
    }

    public class SwitchToDuelResult : MessageBase
    {
        public UI.PVP.ResultView.ShowResultView PvpData;
        public StageDataBase StageData;
        public bool IsWin;
        public DuelScene.DuelSceneParameter DsParam;
        public List<IEnumerable<ZenviRen.UI.MailRewardData>> Rewards;
        public string MyLeaderName;
        public string OpponentLeaderName;
        public string LastAttackerName;
        public UI.DeulResult.DuelResultUI.AdvancedArenaResultData AdvancedArenaResultData;        
    }

    public class SwitchToSpecialMission : SwitchToState
    {
        public int? StageId;
        public bool isOpenPopup;

        public SwitchToSpecialMission() : base(State.SpecialMission) { }
    }

    public class SwitchToShop : SwitchToState
    {
        public string ShopType;

        public SwitchToShop() : base(State.Shop) { }
    }

    public class SwitchToWorldmap : SwitchToState
    {
        public int? InitialStageID;
        public int? AutoStartStageID;    

        public SwitchToWorldmap() : base(State.Worldmap) { }
    }

    public class SwitchToRankResult : MessageBase
    {
        public UI.PVP.ResultView.ShowResultView PvpData;
        public bool IsWin;
        public bool LastWin;
        public PlayerNo MyPlayerNo;
        public DuelScene.PVPDuelSceneParameter DsParam;
        public System.TimeSpan ElapsedTime;
        public List<IEnumerable<ZenviRen.UI.MailRewardData>> Rewards;
    }

    public class SwitchToCampaignComics : MessageBase
    {
        public string SceneName;
        public int ComicsStageID;
        public System.Action NextAction;
    }

    public class SwitchToSpecialMissionIntro : MessageBase
    {
        public string SceneName;
        public System.Action NextAction;
        public int StageID;
    }

    public class SwitchToEventMode : SwitchToState
    {
        public string StageGroupId;
        public int? OpenPopupStageId;
        public bool IsDailyEvent;

        public SwitchToEventMode() : base(MVStateModule.State.EventMode) { }
    }

    public class SwitchToRoguelike : SwitchToState
    {
        public bool IsReset;

        public SwitchToRoguelike() : base(MVStateModule.State.Roguelike) { }
    }

    public class SwitchToOperation : SwitchToState
    {
        public int? StageId;
        public bool isOpenPopup;

        public SwitchToOperation() : base(State.Operation) { }
    }
    #endregion Message

    Melvezo.FSM<State> fsm = new Melvezo.FSM<State>();
    ModuleSet moduleSet = new ModuleSet();
    /// <summary>
    /// Two-way map between scene names and states; SpecialMissionIntro is absent because its scenes
    /// are matched by a name fragment instead.
    /// </summary>
    static BiDictionary<string, State> sceneNameStateMap; // 직접적으로 이어진 전이
    /// <summary>
    /// Read only when MainMenu is requested, to decide which screen to return to instead.
    /// </summary>
    State homeState = State.None; // 나중에 자동으로 Switch 돌아갈 State
    State prevState = State.None; // 이전 State
    bool useHistory = false;
    List<KeyValuePair<string, System.Action>> historyActions = new List<KeyValuePair<string, System.Action>>();

    public State CurrentState { get { return fsm.CurrentState; } }

    static MVStateModule()
    {
        sceneNameStateMap = new BiDictionary<string, State>();
        sceneNameStateMap.Add("StartScene", State.Start);
        sceneNameStateMap.Add("ReconnectScene", State.Reconnect);
        sceneNameStateMap.Add("MainMenuScene", State.MainMenu);
        sceneNameStateMap.Add("MatchingScene", State.Matching);
        sceneNameStateMap.Add("DuelScene", State.Duel);
        sceneNameStateMap.Add("DuelResultScene", State.DuelResult);
        sceneNameStateMap.Add("SpecialMissionScene", State.SpecialMission);
        sceneNameStateMap.Add("FriendScene", State.Friend);
        sceneNameStateMap.Add("DeckEditor", State.DeckEditor);
        sceneNameStateMap.Add("ShopScene", State.Shop);
        sceneNameStateMap.Add("WorldmapScene", State.Worldmap);
        sceneNameStateMap.Add("RoguelikeScene", State.Roguelike);
        sceneNameStateMap.Add("RankResultScene", State.RankResult);
        sceneNameStateMap.Add("RankStandbyScene", State.RankStandby);
        sceneNameStateMap.Add("EventModeScene", State.EventMode);
        sceneNameStateMap.Add("BattleScene", State.Battle);
        sceneNameStateMap.Add("GuildScene", State.Guild);
        sceneNameStateMap.Add("CardGetScene", State.CardGet);
        sceneNameStateMap.Add("OperationScene", State.Operation);
        sceneNameStateMap.Add("RegistrationScene", State.Registration);
        sceneNameStateMap.Add("ArenaPreparationScene", State.ArenaPreparation);
        sceneNameStateMap.Add("DecomposeScene", State.Decompose);
        sceneNameStateMap.Add("CardBookScene", State.CardBook);
    }

    public override void OnRegistered()
    {
        // Starts in Loading; if the active scene has no mapped state, the module stays in Loading.
        fsm.Setup(this, State.Loading);

        var current = SceneManager.GetActiveScene();

        State state = SceneNameToState(current.name);
        if (state == State.None)
            return;

        SwitchTo(state);
    }

    public override void Update()
    {
        fsm.Update();
    }

    public override void OnUnregistering()
    {
        fsm.Cleanup(advanceToEndState: true);
    }

    #region Get
    private static State SceneNameToState(string sceneName)
    {
        if (sceneNameStateMap.ContainsFirst(sceneName))
        {
            return sceneNameStateMap.ToSecond(sceneName);
        }
        else if (sceneName.Contains("SpecialMissionIntro"))
        {
            return State.SpecialMissionIntro;
        }
        else
            return State.None;
    }

    private static string StateToSceneName(State state)
    {
        if (sceneNameStateMap.ContainsSecond(state))
        {
            return sceneNameStateMap.ToFirst(state);
        }

        throw new System.InvalidOperationException();
    }
    #endregion

    #region History
    [Handler]
    void Handler(AddHistory msg)
    {
        {
            // Names are unique keys: adding an existing name replaces its action in place rather
            // than appending a duplicate.
            bool replaced = false;

            for (int idx = 0; idx < historyActions.Count; ++idx)
            {
                var pair = historyActions[idx];

                if (pair.Key == msg.Name)
                {
                    historyActions[idx] = new KeyValuePair<string, System.Action>(msg.Name, msg.Action);
                    replaced = true;
                    break;
                }
            }

            if (replaced == false)
            {
                historyActions.Add(new KeyValuePair<string, System.Action>(msg.Name, msg.Action));
            }
        }
    }

    [Handler]
    void Handler(PopHistory msg)
    {
        // Removing from an empty history is a no-op.
        if (historyActions.Count > 0)
            historyActions.RemoveAt(historyActions.Count - 1);
    }

    [Handler]
    void Handler(ClearHistory msg)
    {
        historyActions.Clear();

        // A forced clear also forgets the remembered home and previous state, so the next MainMenu
        // request lands on the main menu itself.
        if(msg.IsForce)
        {
            useHistory = false;
            prevState = State.None;
            homeState = State.None;
        }
    }

    [Handler]
    void Handler(Presentation.SceneTransition.CompletedTransition msg)
    {
        ExcuteHistory();
    }

    /// <summary>
    /// Runs once per redirect: the flag is cleared before the actions are called, so a later
    /// transition does not replay them unless a new redirect sets it.
    /// </summary>
    void ExcuteHistory()
    {
        if (useHistory == false)
            return;

        useHistory = false;

        // Actions run in the order they were added; a re-added name keeps its original position.
        foreach (var historyAction in historyActions)
        {
            historyAction.Value();
        }
    }
    #endregion

    #region Switch
    [Handler]
    void SwitchTo(SwitchToState msg)
    {
        // Cleared on every request; only a home redirect sets it again, so the stored history
        // actions replay only after a redirect to a remembered home.
        useHistory = false;

        // Only states reachable by a plain scene load are handled here; states that need extra
        // data are rejected below and must be reached through their dedicated message, which also
        // sets homeState itself.
        switch (msg.State)
        {
            case State.MainMenu:
                {
                    // Until the home-menu tutorial is cleared, MainMenu always wins: history is
                    // dropped and homeState is reset, so no remembered screen can pull the player
                    // away mid-tutorial.
                    if (ZenviRen.Data.DB.TutorialDataRepository.Cleared("Introduce_HomeMenu") == false)
                    {
                        historyActions.Clear();
                        homeState = State.MainMenu;
                        break;
                    }

                    // Each branch redirects MainMenu back to the remembered home screen unless the
                    // player just came from that same screen, which would otherwise bounce them
                    // straight back and make the menu unreachable.
                    if (prevState != State.SpecialMission && homeState == State.SpecialMission)
                    {
                        // 전투 -> 메뉴 -> 미션 -> 메뉴 -> SwitchTo미션
                        // 라는 과정을 거치면, 홈스테이트가 바뀌기 때문에 prevState를 체크해줍니다. 이를 방어하기 위해 해당 체크 문 입니다.
                        useHistory = true;
                        // The dedicated message performs its own scene transition, so this handler
                        // returns instead of also loading MainMenuScene.
                        new SwitchToSpecialMission().Dispatch();
                        return;
                    }
                    else if (prevState != State.Worldmap && homeState == State.Worldmap && prevState != State.Duel)
                    {
                        useHistory = true;
                        new SwitchToWorldmap().Dispatch();
                        return;
                    }
                    else if (prevState != State.EventMode && homeState == State.EventMode)
                    {
                        useHistory = true;
                        new SwitchToEventMode().Dispatch();

                        return;
                    }
                    else if (prevState != State.EventMode && homeState == State.EventModeDaily)
                    {
                        useHistory = true;
                        var switchToDailyEvent = new SwitchToEventMode();
                        switchToDailyEvent.IsDailyEvent = true;
                        switchToDailyEvent.Dispatch();

                        return;
                    }
                    else if (prevState != State.Operation && homeState == State.Operation)
                    {
                        useHistory = true;
                        msg.State = State.Operation;
                    }
                    else if (prevState != State.RankStandby && homeState == State.RankStandby)
                    {
                        var rankMod = GameSystem.FindModule<RankingArenaModule>();

                        // The rank lobby is only restored when the module exists and a season is
                        // running or the player is not on the last tier; otherwise home falls back
                        // to the main menu.
                        if (rankMod == null || (rankMod.IsLastTier() && !rankMod.IsRunningSeason(false)))
                        {
                            historyActions.Clear();
                            homeState = State.MainMenu;
                        }
                        else
                        {
                            useHistory = true;
                            msg.State = State.RankStandby;
                        }
                    }
                    else if (prevState != State.ArenaPreparation && homeState == State.ArenaPreparation)
                    {
                        var arenaModule = GameSystem.FindModule<ArenaModule>();

                        // Without an arena module or an available arena, the remembered arena
                        // screen is abandoned and home becomes the main menu.
                        if (arenaModule != null && arenaModule.IsAvailableArena())
                        {
                            useHistory = true;
                            msg.State = State.ArenaPreparation;
                        }
                        else
                        {
                            historyActions.Clear();
                            homeState = State.MainMenu;
                        }
                    }
                    else if (prevState != State.CardBook && homeState == State.CardBook)
                    {
                        useHistory = true;

                        msg.State = State.CardBook;
                    }
                    else
                    {
                        historyActions.Clear();
                        homeState = State.MainMenu;
                    }

                    break;
                }
            // These states load with no home or history bookkeeping.
            case State.Start:
            case State.Reconnect:
            case State.Friend:
            case State.DeckEditor:
            case State.Battle:
            case State.Guild:
            case State.Registration:
            case State.Decompose:
                break;
            // Entering one of these screens makes it the new home and drops the old history
            // actions, so returning to MainMenu later brings the player back here.
            case State.RankStandby:
            case State.Operation:
            case State.ArenaPreparation:
            case State.CardBook:
                {
                    historyActions.Clear();
                    homeState = msg.State;

                    break;
                }
            case State.Matching:
            case State.Duel:
            case State.DuelResult:
            case State.SpecialMission:
            case State.Shop:
            case State.Worldmap:
            case State.Roguelike:
            case State.CampaignComics:
            case State.SpecialMissionIntro:
            case State.RankResult:
            case State.EventMode:
            case State.CardGet:
                // These states carry parameters or set homeState in their own handlers, so a bare
                // SwitchToState for them is logged and ignored.
                Trace.Error("SwitchToState is Failed - 전용 메시지를 호출해야 합니다.");
                return;
            default:
                return;
        }


        // Only Duel, RankResult and Reconnect may be re-entered while already current; the flag is
        // passed through to the FSM switch.
        bool recurrentable = false;
        switch (msg.State)
        {
            case State.Duel:
            case State.RankResult:
            case State.Reconnect:
                recurrentable = true;
                break;
            default:
                break;
        }

        // Throws InvalidOperationException for any state without a scene entry, such as Loading,
        // EventModeDaily or SpecialMissionIntro.
        var nextSceneName = StateToSceneName(msg.State);

        // Menu buttons are updated before the transition starts, and again after load by
        // SwitchMainUI.
        SwitchButtonState(msg.State);

        // Out
        {
            var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
            transitMsg.NextSceneName = nextSceneName;
            // The FSM switches only after the new scene has loaded, so BeginState handlers
            // register their modules into the loaded scene.
            transitMsg.OnLoadComplete = () => SwitchTo(msg.State, recurrentable);
            transitMsg.Dispatch();
        }
    }

    [Handler]
    void Handler(Presentation.SceneTransition.TransitSceneMessage msg)
    {
        new ChangePanelState { State = PanelState.DefaultFrame }.Dispatch();
        new ZenviRen.UI.MainMenu.BottomMainMenu.ChangePanelState
        {
            State = BottomMainMenu.PanelState.DefaultFrame
        }.Dispatch();
    }

    #endregion

    /// <summary>
    /// Records the state being entered as prevState before the FSM switches, so the MainMenu branch
    /// in the message handler compares against the last state actually entered, not the one being
    /// requested.
    /// </summary>
    void SwitchTo(State state, bool recurrentable = false)
    {
        prevState = state;

        do
        {
            fsm.SwitchTo(state, recurrentable);
            SwitchMainUI(state);
            SoundModule.OnStateSwitch(state);

            new UI.Modal.ModalModule.CloseAllPopup().Dispatch();
        } while (false);

        // Done
        new StateSwitchComplete { State = state }.Dispatch();
    }

    #region SwitchMainUI
    /// <summary>
    /// A state in the first list but not the second still returns true, so Friend and EventMode
    /// also show the main UI.
    /// </summary>
    public static bool IsShowMainUI(string sceneName)
    {
        bool isShowMainUI = false;
        var state = SceneNameToState(sceneName);
        switch (state)
        {
            case State.MainMenu:
            case State.SpecialMission:
            case State.Friend:
            case State.DeckEditor:
            case State.Shop:
            case State.Worldmap:
            case State.RankStandby:
            case State.EventMode:
            case State.Battle:
            case State.Guild:
            case State.Operation:
            case State.ArenaPreparation:
            case State.Decompose:
            case State.CardBook:
                isShowMainUI = true;
                break;
        }

        switch (state)
        {
            case State.MainMenu:
            case State.SpecialMission:
            case State.DeckEditor:
            case State.Shop:
            case State.Worldmap:
            case State.RankStandby:
            case State.Battle:
            case State.Guild:
            case State.Operation:
            case State.ArenaPreparation:
            case State.Decompose:
            case State.CardBook:
                isShowMainUI = true;
                break;
            default:
                break;
        }
        return isShowMainUI;
    }
    /// <summary>
    /// Does nothing when no MainUIModule is registered, including the history reset and button
    /// selection.
    /// </summary>
    void SwitchMainUI(State state)
    {
        var modUI = GameSystem.FindModule<MainUIModule>();
        if (modUI == null)
            return;

        switch (state)
        {
            case State.DuelResult:
            case State.RankResult:
                new Show { IsShow = false }.Dispatch();
                new ChangePanelState { State = PanelState.NoFrame }.Dispatch();
                new ZenviRen.UI.MainMenu.BottomMainMenu.ChangePanelState
                {
                    State = BottomMainMenu.PanelState.DefaultFrame
                }.Dispatch();
                break;
            case State.DeckEditor:
                new Show { IsShow = true }.Dispatch();
                new ChangePanelState { State = PanelState.DefaultFrame }.Dispatch();
                new ZenviRen.UI.MainMenu.BottomMainMenu.ChangePanelState
                {
                    State = BottomMainMenu.PanelState.NoShadow
                }.Dispatch();
                break;
            case State.RankStandby:
                new Show { IsShow = true }.Dispatch();
                new ZenviRen.UI.MainMenu.BottomMainMenu.ChangePanelState
                {
                    State = BottomMainMenu.PanelState.NoShadow
                }.Dispatch();
                break;
            case State.Guild:
            case State.ArenaPreparation:
                new Show { IsShow = true }.Dispatch();
                new ChangePanelState { State = PanelState.NoShadow }.Dispatch();
                new ZenviRen.UI.MainMenu.BottomMainMenu.ChangePanelState
                {
                    State = BottomMainMenu.PanelState.NoShadow
                }.Dispatch();
                break;
            case State.CardBook:
                new Show { IsShow = true }.Dispatch();
                new ChangePanelState { State = PanelState.NoShadow }.Dispatch();
                new ZenviRen.UI.MainMenu.BottomMainMenu.ChangePanelState
                {
                    State = BottomMainMenu.PanelState.DefaultFrame
                }.Dispatch();
                break;
            case State.MainMenu:
            case State.SpecialMission:
            case State.Friend:
            case State.Shop:
            case State.Worldmap:
            case State.EventMode:
            case State.Battle:
            case State.Operation:
            case State.Decompose:
                new Show { IsShow = true }.Dispatch();
                new ChangePanelState { State = PanelState.DefaultFrame }.Dispatch();
                new ZenviRen.UI.MainMenu.BottomMainMenu.ChangePanelState
                {
                    State = BottomMainMenu.PanelState.DefaultFrame
                }.Dispatch();
                break;
            default:
                new Show { IsShow = false }.Dispatch();
                new ChangePanelState { State = PanelState.DefaultFrame }.Dispatch();
                new ZenviRen.UI.MainMenu.BottomMainMenu.ChangePanelState
                {
                    State = BottomMainMenu.PanelState.DefaultFrame
                }.Dispatch();
                break;
        }

        // Full-screen flows such as loading, duels, results and cutscenes wipe the UI history
        // trail.
        switch (state)
        {
            case State.Start:
            case State.Reconnect:
            case State.Loading:
            case State.MainMenu:
            case State.Duel:
            case State.DuelResult:
            case State.CampaignComics:
            case State.SpecialMissionIntro:
            case State.RankResult:
            case State.Registration:
                new UI.UIHistoryModule.ClearHistory().Dispatch();
                break;
            default:
                break;
        }

        switch (state)
        {
            case State.Battle:
                new UIHistoryModule.PushHistory()
                {
                    Name = "Battle",
                    NameKey = "Text/UIHistory/UIHistoryData/Name/Battle",
                    IsHideBackButton = true,
                }.Dispatch();
                break;
            case State.DeckEditor:
                new UIHistoryModule.PushHistory()
                {
                    Name = "DeckEditor",
                    NameKey = "Text/UIHistory/UIHistoryData/Name/DeckEditor",
                    IsHideBackButton = true,
                }.Dispatch();
                break;
            case State.Guild:
                new UIHistoryModule.PushHistory()
                {
                    Name = "Guild",
                    NameKey = "Text/UIHistory/UIHistoryData/Name/Guild",
                    IsHideBackButton = true,
                }.Dispatch();
                break;
            case State.Shop:
                new UIHistoryModule.PushHistory()
                {
                    Name = "Shop",
                    NameKey = "Text/UIHistory/UIHistoryData/Name/Shop",
                    IsHideBackButton = true,
                }.Dispatch();
                break;
            case State.Worldmap:
                new UIHistoryModule.PushHistory()
                {
                    Name = "Campain",
                    NameKey = "Text/UIHistory/UIHistoryData/Name/WorldMap",
                    IsHideBackButton = GameSystem.FindModule<TutorialModule>().HideBackButton() || JoinBattleLineModule.IsTutorial,
                }.Dispatch();
                break;
            default: break;
        }

        switch (state)
        {
            case State.MainMenu:
            case State.SpecialMission:
            case State.DeckEditor:
            case State.Shop:
            case State.Worldmap:
            case State.RankStandby:
            case State.EventMode:
            case State.Battle:
            case State.Guild:
            case State.Operation:
            case State.ArenaPreparation:
            case State.Decompose:
            case State.CardBook:
                modUI.ShowMainMenu(ZenviRen.UI.MainMenu.State.Show);
                new ZenviRen.ReddotMessage.UpdateShopCall().Dispatch();
                break;
            case State.Friend:
                modUI.ShowMainMenu(ZenviRen.UI.MainMenu.State.Hide);
                break;
            case State.Matching:
            case State.Duel:
            case State.CampaignComics:
            case State.SpecialMissionIntro:
                // Hidden with the extra flag on screens that take the whole view.
                modUI.ShowMainMenu(ZenviRen.UI.MainMenu.State.Hide, true);
                break;
            default:
                modUI.ShowMainMenu(ZenviRen.UI.MainMenu.State.Hide);
                break;
        }

        SwitchButtonState(state);
    }

    private void SwitchButtonState(State state)
    {
        var modUI = GameSystem.FindModule<MainUIModule>();
        if (modUI == null)
            return;

        switch (state)
        {
            case State.SpecialMission:
                modUI.BackButton(ButtonType.Mission);
                break;
            case State.Friend:
                break;
            case State.DeckEditor:
                modUI.SelectButton(ButtonType.DeckEditor);
                break;
            case State.Shop:
                modUI.SelectButton(ButtonType.Shop);
                break;
            case State.Worldmap:
                modUI.BackButton(ButtonType.Mission);
                break;
            case State.Roguelike:
                break;
            case State.CampaignComics:
                break;
            case State.SpecialMissionIntro:
                break;
            case State.RankResult:
                break;
            case State.RankStandby:
                modUI.BackButton(ButtonType.Mission);
                break;
            case State.EventMode:
                modUI.BackButton(ButtonType.Mission);
                break;
            case State.EventModeDaily:
                break;
            case State.Battle:
                modUI.SelectButton(ButtonType.Battle);
                break;
            case State.Guild:
                modUI.SelectButton(ButtonType.Community);
                break;
            case State.CardGet:
                break;
            case State.Operation:
                modUI.BackButton(ButtonType.Mission);
                break;
            case State.Registration:
                break;
            case State.ArenaPreparation:
                modUI.BackButton(ButtonType.Mission);
                break;
            case State.Decompose:
                modUI.BackButton(ButtonType.Mission);
                break;
            case State.CardBook:
                modUI.BackButton(ButtonType.Mission);
                break;
            // MainMenu is handled through the default branch and selects the Mission button; other
            // unlisted states change no buttons.
            default:
                if (state == State.MainMenu)
                    modUI.SelectButton(ButtonType.Mission);
                break;
        }
    }
    #endregion

    #region Startup
    [FSM]
    void Start(Melvezo.BeginState e)
    {
        moduleSet.Register(new StartSceneModule());

        if (AssetBundleManager.Module != null)
            AssetBundleManager.Module.IsOnLoadingSteps = true;
    }

    [FSM]
    void Start(Melvezo.EndState e)
    {
        if (AssetBundleManager.Module != null)
            AssetBundleManager.Module.IsOnLoadingSteps = false;

        // If failed first asset bundle load, need to hide dummy popup; code below.
        new AssetBundleModule.CloseAssetBundleWaitingMessage().Dispatch();

        moduleSet.UnregisterAll();
    }

    [FSM]
    void Reconnect(Melvezo.BeginState e)
    {
        moduleSet.Register(new ReconnectSceneMainModule());
    }

    [FSM]
    void Reconnect(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }
    #endregion

    [FSM]
    void Loading(Melvezo.BeginState e)
    {
    }

    [FSM]
    void Loading(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }

    #region MainMenu
    [FSM]
    void MainMenu(Melvezo.BeginState e)
    {
        moduleSet.Register(new MainMenuModule());
        moduleSet.Register(new ZenviRen.UI.Friend.FriendUIModule());
        moduleSet.Register(new UI.MailBoxUIController());
        moduleSet.Register(new DeckSelector());
    }
    [FSM]
    void MainMenu(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }
    #endregion
    #region Matching
    [Handler]
    void OnSwitch(SwitchToMatching msg)
    {
        // Out : Prev State
        var nextSceneName = StateToSceneName(State.Matching);

        // The do/while(false) allows leaving early with break when State was cleared to None.
        do
        {
            if (msg.State == State.None) break;

            var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
            transitMsg.NextSceneName = nextSceneName;
            transitMsg.OnLoadComplete = () => SwitchTo(State.Matching);
            // In : Common
            transitMsg.OnTransitComplete = () =>
            {
                switch(msg.pvpType)
                {
                    case DuelParameter.DuelType.RandomPVP:
                        moduleSet.Register(new RandomPVPQueueModule());
                        new MatchingSceneMain.Initilize { TitleKey = "Text/UIHistory/UIHistoryData/Name/Battle" }.Dispatch();
                        break;
                    case DuelParameter.DuelType.RankingPVP:
                        moduleSet.Register(new RankQueuePVPModule());
                        new MatchingSceneMain.Initilize { TitleKey = "Text/UIHistory/UIHistoryData/Name/Rank" }.Dispatch();
                        break;
                    default:
                        // Only random and ranked PvP have queues; any other type throws inside the
                        // transition callback.
                        throw new System.ArgumentOutOfRangeException("pvp type", msg.pvpType, "error pvp type");
                }

                // Exactly one queue module is registered in the switch above, and this lookup
                // starts its wait.
                var queueModule = GameSystem.FindModule<QueueModuleBase>();
                queueModule.StartWait();
            };
            transitMsg.Dispatch();
        } while (false);
    }

    [FSM]
    void Matching(Melvezo.BeginState e)
    {
        Debug.Log("Matching state begin");
    }

    [FSM]
    void Matching(Melvezo.EndState e)
    {
        Debug.Log("Matching state end");
        moduleSet.UnregisterAll();
    }
    #endregion

#if MVSTATEMODULE_OTHER_CARDVIEW_API // Left out: written against another card-view API (CardViewType.Small, CardData.Find/GetView, CardViewImageRenderModule.RenderImage); nothing calls it.
    /// <summary>
    /// Renders each card's small view image, waits for its bundle, then marks every signal done; a
    /// card the manager abandons mid-load is skipped rather than blocking the signals.
    /// </summary>
    private IEnumerator PreloadingCardRTCachesChore(List<KeyValuePair<string, int>> myCards, List<ChoreSignal> signals)
    {
        foreach (var myCard in myCards)
        {
            EvtaRel.Data.CardViewType viewType = EvtaRel.Data.CardViewType.Small;
            EvtaRel.Data.CardData cardData = EvtaRel.Data.CardData.Find(myCard.Key);
            EvtaRel.Data.CardViewData cardView = cardData.GetView(viewType);

            int cardViewWidth = cardView.Width;
            int cardViewHeight = cardView.Height;

            var targetImgType = cardView.defaultSerializeFormat;
            CardDataImageResolution imageRes = CardDataImageResolution.Resolution_Mid;
            RenderTexture cachedRT = CardViewImageRenderModule.GetCachedOrCreateRenderTextureFor(viewType,
                cardData.Element, targetImgType, cardViewWidth, cardViewHeight);
            string cardViewPrefabName = cardView.GetViewPrefabName();
            string texAssetLoadPath = "cardview" + cardViewPrefabName + "render"
                + EvtaRel.Data.CardData.GetCardDataImageLoadFolderName(
                    myCard.Value.ToString(), imageRes, System.Enum.GetName(typeof(EvtaRel.Data.CardViewType), viewType),
                    targetImgType, cardData.Element);
            Melvezo.Trace.DebugLog("Pre-Caching Card Image for " + myCard.Key + ", Level: " + myCard.Value);
            CardViewImageRenderModule.RenderRequest renderReq = CardViewImageRenderModule.RenderImage(texAssetLoadPath,
                cardData.Element, cachedRT, targetImgType);
            while (renderReq.shouldWaitLoadAssetBundle)
            {
                if (AssetBundleManager.Module == null)
                {
                    Trace.DebugLog("Application is Quit << Break!", Trace.HighlightColor(Color.cyan));
                    break;
                }
                yield return null;
            }
        }

        foreach (var signal in signals)
        {
            signal.SetDone();
        }
    }
#endif

    private IEnumerator PreloadingHandsChore(List<KeyValuePair<string, int>> myCards)
    {
        var playerHand = Melvezo.GameSystem.FindModule<ZenviRen.DuelScene.MyPlayerHandModule>();
        playerHand.Preload(myCards);

        // PreloadEnd runs one update after Preload so the hand can use that frame.
        yield return Melvezo.WaitFor.Update();

        playerHand.PreloadEnd();
    }

    private System.Collections.Generic.List<KeyValuePair<string, int>> ConvertCards(System.Collections.Generic.List<CardInfo> myDeckCards)
    {
        // Each pair is card name and level; the level becomes part of the image load path.
        return myDeckCards.Convert(cardInfo =>
        {
            var info = (CardInfo)cardInfo;
            return new KeyValuePair<string, int>(info.CardName, info.Level);
        }).ToList();
    }

    private System.Collections.Generic.List<KeyValuePair<string, int>> ConvertCards(System.Collections.Generic.List<CardDesc> myDeckCards)
    {
        return myDeckCards.Convert(cardInfo =>
        {
            var info = (CardDesc)cardInfo;
            return new KeyValuePair<string, int>(info.Name, info.Level);
        }).ToList();
    }

    /// <summary>
    /// Lowers background loading priority while the previous scene transitions out, raises it once
    /// the duel scene is ready, and restores the caller's priority after startDuel;
    /// preloadSceneName, waitPreload, preloadLevel and hasEntrance are accepted here but not read.
    /// </summary>
    IEnumerator TransitToDuel(string preloadSceneName, System.Collections.Generic.List<KeyValuePair<string, int>> handCards, Leader p1Leader, Leader p2Leader,
        System.Action<System.Action> startTransit, System.Action startDuel, bool waitPreload = true, PreloadLevel preloadLevel = PreloadLevel.All, bool hasEntrance = false)
    {
        UnityEngine.ThreadPriority priorityBeforePreload = UnityEngine.Application.backgroundLoadingPriority;

        bool sceneReady = false;

        UnityEngine.Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;

        // Runs inside the transition's completion; everything here happens once the new scene is
        // up.
        startTransit(() =>
        {
            // Sound Preload
            {
                var assetBundleModule = Melvezo.GameSystem.FindModule<AssetBundleModule>();
                var soundModule = Melvezo.GameSystem.FindModule<SoundModule>();
                // Leader voices are preloaded only when all bundles are ready; otherwise both
                // battle sound bundles load under the UsedInDuel key, which DuelResult unloads
                // later.
                if (assetBundleModule.CurrentStatus == AssetBundleModule.Status.ReadyFully)
                {
                    soundModule.PreloadVoices(new List<string> { p1Leader.Name, p2Leader.Name });
                    soundModule.LoadByBundleName("UsedInDuel", "sounds/prefabs/dynamic/battlecommon");
                }
                else
                {
                    soundModule.LoadByBundleName("UsedInDuel", "sounds/prefabs/dynamic/battlecommon");
                    soundModule.LoadByBundleName("UsedInDuel", "sounds/prefabs/dynamic/battle");
                }
            }

            Chore.Execute(PreloadingHandsChore(handCards));

            sceneReady = true;
            UnityEngine.Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.High;
        });

        // Polls each frame until the transition callback fires; if it never fires, the coroutine
        // never ends and the priority stays low.
        while (sceneReady == false)
            yield return null;

        startDuel();

        UnityEngine.Application.backgroundLoadingPriority = priorityBeforePreload;
    }

    #region Duel
    [Handler]
    private IEnumerator OnSwitch(SwitchToDuel msg)
    {
        var handCards = ConvertCards(msg.DuelParameter.GetDeckInfo(msg.DuelParameter.MyPlayerNo).Cards);
        var p1Leader = msg.DuelParameter.GetLeader(PlayerNo.Player1);
        var p2Leader = msg.DuelParameter.GetLeader(PlayerNo.Player2);

        // Out : Prev State
        System.Action<System.Action> startTransit = onComplete =>
        {
            new Presentation.SceneTransition.TransitSceneMessage
            {
                NextSceneName = StateToSceneName(State.Duel),
                OnLoadComplete = () =>
                {
                    // Core
                    {
                        // The FSM must enter Duel before duel modules are registered, because Duel
                        // BeginState registers the shared modules the type-specific ones join in
                        // the same set.
                        SwitchTo(State.Duel, true);

                        foreach (var module in ZenviRen.DuelScene.DuelFactory.CreateDuelModules(msg.DuelParameter.Type))
                        {
                            moduleSet.Register(module);
                        }

                        ZenviRen.DuelScene.DuelFactory.InitDuel(msg.DuelParameter, msg.DuelSceneParameter);
                    }
                },
                OnTransitComplete = () => onComplete()
            }.Dispatch();
        };

        System.Action startDuel = () =>
        {
            var mod = Melvezo.GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>();
            mod?.ShowDuelStartPresentation(() => ZenviRen.DuelScene.DuelFactory.StartDuel());
        };

        string preloadSceneName = "Duel";
        bool waitPreload = true;
        PreloadLevel preloadLevel = PreloadLevel.All;
        // Non-PVE duels use the simple preload settings, but TransitToDuel does not read them.
        if (msg.DuelParameter.Type != DuelParameter.DuelType.PVE)
        {
            preloadSceneName = "DuelSimple";
            preloadLevel = PreloadLevel.Scene;
            waitPreload = true;
        }

        yield return TransitToDuel(preloadSceneName, handCards, p1Leader, p2Leader, startTransit, startDuel, waitPreload, preloadLevel, false);
    }

    [Handler]
    private IEnumerator OnSwitch(SwitchToPvP msg)
    {
        var handCards = ConvertCards(msg.DuelParameter.GetDeckInfo(msg.DuelParameter.MyPlayerNo).Cards);
        var p1Leader = msg.DuelParameter.GetLeader(PlayerNo.Player1);
        var p2Leader = msg.DuelParameter.GetLeader(PlayerNo.Player2);

        System.Action<System.Action> startTransit = onComplete =>
        {
            new Presentation.SceneTransition.TransitSceneMessage
            {
                NextSceneName = StateToSceneName(State.Duel),
                OnLoadComplete = () =>
                {
                    // Core
                    {
                        SwitchTo(State.Duel, true);

                        foreach (var module in ZenviRen.DuelScene.DuelFactory.CreateDuelModules(msg.DuelParameter.Type))
                        {
                            moduleSet.Register(module);
                        }

                        switch (msg.DuelParameter.Type)
                        {
                            case DuelParameter.DuelType.RandomPVP:
                            case DuelParameter.DuelType.FriendPVP:
                            case DuelParameter.DuelType.RankingPVP:
                            case DuelParameter.DuelType.RankingPVE:
                                ZenviRen.DuelScene.DuelFactory.InitDuel(msg.DuelParameter, msg.DuelSceneParameter, msg.Duel);
                                break;
                            case DuelParameter.DuelType.Challenge:
                                ZenviRen.DuelScene.DuelFactory.InitDuel(msg.DuelParameter, msg.DuelSceneParameter);
                                break;
                            default:
                                Debug.LogError(msg.DuelParameter.Type + " NOT SUPPORTED");
                                break;
                        }
                    }

                    // The transition is released before the card preload finishes, so the duel
                    // start presentation runs from PreloadAsync instead of from startDuel, which
                    // is empty here.
                    onComplete();

                    // Background
                    {
                        Chore.Execute(PreloadAsync(msg.DuelParameter, () =>
                        {
                            var mod = Melvezo.GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>();
                            mod?.ShowDuelStartPresentation(() => ZenviRen.DuelScene.DuelFactory.StartDuel());
                        }
                        ));
                    }
                },
                OnTransitComplete = () => { },
                ManualWait = true
            }.Dispatch();
        };

        System.Action startDuel = () => { };

        yield return TransitToDuel("Duel", handCards, p1Leader, p2Leader, startTransit, startDuel);
    }

    [Handler]
    private IEnumerator OnSwitch(SwitchToRecoverDuel msg)
    {
        var loadedDuel = msg.Duel;
        var handCards = ConvertCards(loadedDuel.UserPlayer.GetDeck().GetCards());
        var p1Leader = loadedDuel.GetLeader(PlayerNo.Player1);
        var p2Leader = loadedDuel.GetLeader(PlayerNo.Player2);

        System.Action<System.Action> startTransit = onComplete =>
        {
            new Presentation.SceneTransition.TransitSceneMessage
            {
                NextSceneName = StateToSceneName(State.Duel),
                OnLoadComplete = () =>
                {
                    // Core
                    {
                        SwitchTo(State.Duel, true);

                        foreach (var module in ZenviRen.DuelScene.DuelFactory.CreateDuelModules(loadedDuel.DuelType))
                        {
                            moduleSet.Register(module);
                        }

                        ZenviRen.ResumeDuel.RecoverDuel(loadedDuel, msg.DuelSceneParameter, msg.Scenario);
                        // The recovered duel is paused until the transition finishes and the JSON
                        // snapshot is applied; startDuel then resumes it.
                        GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>().Pause();
                    }
                },
                OnTransitComplete = () =>
                {
                    ZenviRen.DuelSnapshot.ApplyJsonDuel(loadedDuel);
                    onComplete();
                }
            }.Dispatch();
        };

        System.Action startDuel = () => GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>().Resume();

        yield return TransitToDuel("Duel", handCards, p1Leader, p2Leader, startTransit, startDuel);
    }

    [Handler]
    private IEnumerator OnSwitch(SwitchToReplayDuel msg)
    {
        var handCards = ConvertCards(msg.DuelParameter.GetDeckInfo(msg.DuelParameter.MyPlayerNo).Cards);
        var p1Leader = msg.DuelParameter.GetLeader(PlayerNo.Player1);
        var p2Leader = msg.DuelParameter.GetLeader(PlayerNo.Player2);

        System.Action<System.Action> startTransit = onComplete =>
        {
            new Presentation.SceneTransition.TransitSceneMessage
            {
                NextSceneName = StateToSceneName(State.Duel),
                OnLoadComplete = () =>
                {
                    // Core
                    {
                        SwitchTo(State.Duel, true);

                        foreach (var module in ZenviRen.DuelScene.DuelFactory.CreateDuelModules(DuelParameter.DuelType.Replay))
                        {
                            moduleSet.Register(module);
                        }

                        var observerMod = GameSystem.FindModule<ObserverDuelModule>();
                        observerMod.SetDuel(msg.Actions, msg.IsObserveModeShowHand);

                        ZenviRen.DuelScene.DuelFactory.InitDuel(msg.DuelParameter, msg.DuelSceneParameter);
                    }
                },
                OnTransitComplete = () => onComplete()
            }.Dispatch();
        };

        System.Action startDuel = () =>
        {
            var mod = GameSystem.FindModule<ZenviRen.DuelScene.DuelSceneMainModule>();
            // Skips the start when the duel scene module is absent, such as after leaving the
            // scene during the transition.
            if (mod == null)
                return;

            GameSystem.FindModule<ObserverDuelModule>().StartDuel();
        };

        yield return TransitToDuel("Duel", handCards, p1Leader, p2Leader, startTransit, startDuel);
    }

    [FSM]
    void Duel(Melvezo.BeginState e)
    {
        Debug.Log("Duel state begin");

        // Snapshots every tween alive before the duel so Duel EndState can tell duel tweens apart
        // from earlier ones.
        DOTweenEx.PushTweenSet(new System.Collections.Generic.HashSet<DG.Tweening.Tween>(DOTweenEx.GetAllTweens()));

        moduleSet.Register(new HistoryModule());
        moduleSet.Register(new ZenviRen.DuelScene.StartPVEModule());

        // Core
        moduleSet.Register(new ZenviRen.Cutscene.CutsceneController());
        moduleSet.Register(new ZenviRen.UI.DetailCardModule());
        moduleSet.Register(new ZenviRen.DuelScene.BattlefieldModule());
        moduleSet.Register(new ZenviRen.DuelScene.MyPlayerHandModule());
        moduleSet.Register(new ZenviRen.DuelScene.OpponentPlayerHandModule());
        moduleSet.Register(new ZenviRen.DuelScene.LeaderInfoPopupModule());
        moduleSet.Register(new ZenviRen.DuelScene.DuelSceneMainModule());

        // The use guide registers only when the ActionCardPreview feature value is 0.
        if ((int)FeatureMatrix.Get("ActionCardPreview") == 0)
            moduleSet.Register(new ZenviRen.DuelScene.UseGuideModule());

        moduleSet.Register(new ZenviRen.DuelScene.MatchingLineModule());

        moduleSet.Register(new ZenviRen.DuelScene.AllOutAttackOptionModule());
        moduleSet.Register(new ZenviRen.DuelScene.AllOutAttackModule());

        moduleSet.Register(new ZenviRen.DuelScene.ConditionPresentationModule());

        moduleSet.Register(new ZenviRen.DebugMenu.DebugMenuController());
        moduleSet.Register(new ZenviRen.BattlefieldInformation.BfInformationModule());

        // Factories
        moduleSet.Register(new ZenviRen.DuelScene.TriggerShotFactory());
        moduleSet.Register(new ZenviRen.DuelScene.CombatShotFactory());
        moduleSet.Register(new ZenviRen.DuelScene.PresentationShotFactory());
        moduleSet.Register(new ZenviRen.DuelScene.PresentationInterpreter());

        moduleSet.Register(new ZenviRen.DuelScene.TriggerShotModule());

        // Duel End
        moduleSet.Register(new ZenviRen.DuelScene.DuelSceneEndModule());
        moduleSet.Register(new ZenviRen.GyroModule());
        moduleSet.Register(new ZenviRen.DuelScene.QuitApplicationOnDuelModule());

        if (GameSystem.Config.GetBool("SaveObserveData", false))
            moduleSet.Register(new ZenviRen.ObserveDataModule());

        if (GameSystem.Config.GetBool("ShowDuelLog", false))
            moduleSet.Register(new ZenviRen.DuelLogModule());
    }

    [FSM]
    void Duel(Melvezo.EndState e)
    {
        Debug.Log("Duel state end");
        moduleSet.UnregisterAll();
        GameSystem.UnregisterModule<NewEntranceModule>();

        // Kills only tweens that were not in the set pushed at duel start; tweens alive before
        // the duel are in that set and are left running.
        var leftTweenSet = DOTweenEx.PopTweenSet();

        foreach (var tween in DOTweenEx.GetAllTweens())
        {
            do
            {
                if (leftTweenSet.Contains(tween)) break;

                tween.Kill();
            } while (false);
        }
    }
    #endregion Duel

    #region DuelResult
    [Handler]
    void OnSwitch(SwitchToDuelResult msg)
    {
        // Out : Prev State
        {
            var nextSceneName = StateToSceneName(State.DuelResult);
            var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
            transitMsg.NextSceneName = nextSceneName;
            transitMsg.OnLoadComplete = () =>
            {
                // Core
                {
                    SwitchTo(State.DuelResult, false);

                    moduleSet.Register(new UI.PVP.ResultView());
                    moduleSet.Register(new UI.PlayRewardModule());
                    moduleSet.Register(new UI.DuelResultSceneModule(
                        msg.PvpData,
                        msg.StageData,
                        msg.IsWin,
                        msg.MyLeaderName,
                        msg.LastAttackerName,
                        msg.DsParam,
                        msg.Rewards,
                        msg.AdvancedArenaResultData));
                }
            };
            transitMsg.Dispatch();
        }
    }

    [FSM]
    void DuelResult(Melvezo.BeginState e)
    {
        Debug.Log("DuelResult state begin");

        // DuelEnd에서 일어났어야 하는 내용, 근데 비동기인가보다.
        {
            var soundMod = GameSystem.FindModule<SoundModule>();
            soundMod.UnLoadByKeywordAndUrgent("UsedInDuel");
        }
    }

    [FSM]
    void DuelResult(Melvezo.EndState e)
    {
        Debug.Log("DuelResult state end");

        moduleSet.UnregisterAll();
    }
    #endregion DuelResult

    #region SpecialMission
    [Handler]
    void OnSwitch(SwitchToSpecialMission msg)
    {
        // Out : Prev State
        {
            // The handler's own constructor sets State to SpecialMission, so this only returns
            // when a caller cleared State to None.
            if (msg.State == State.None) return;
            // Becomes home before the load, so a later MainMenu request returns here.
            homeState = State.SpecialMission;

            var nextSceneName = StateToSceneName(State.SpecialMission);

            var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
            transitMsg.NextSceneName = nextSceneName;
            transitMsg.OnLoadComplete = () =>
            {
                // Core
                {
                    SwitchTo(State.SpecialMission);
                }

                // Common
                {
                    // A null stage ID just opens the mission scene without highlighting a stage.
                    if (msg.StageId.HasValue)
                    {
                        new ZenviRen.SpecialMissionMessage.ShowSpecialMissionAddIcon()
                        { StageID = msg.StageId.Value, IsOpenPopup = msg.isOpenPopup }.Dispatch();
                    }
                }
            };

            transitMsg.Dispatch();
        }
    }

    [FSM]
    void SpecialMission(Melvezo.BeginState e)
    {
        Debug.Log("SpecialMission state begin");
        moduleSet.Register(new ZenviRen.SpecialMissionSceneModule());
        moduleSet.Register(new ZenviRen.SpecialMissionCollection());
        moduleSet.Register(new UI.SpecialMission.InstantCompleteModule());
    }

    [FSM]
    void SpecialMission(Melvezo.EndState e)
    {
        Debug.Log("SpecialMission state end");
        moduleSet.UnregisterAll();
    }
    #endregion SpecialMission
	
    #region Deck
    [FSM]
    void DeckEditor(Melvezo.BeginState e)
    {
        Debug.Log("DeckEditor state begin");

        moduleSet.Register(new ZenviRen.GyroModule());
        moduleSet.Register(new DeckSelector());
        moduleSet.Register(new ZenviRen.DeckEditor.DeckEditorModule());
    }
    [FSM]
    void DeckEditor(Melvezo.EndState e)
    {
        Debug.Log("DeckEditor state end");
        moduleSet.UnregisterAll();
    }
    #endregion

    #region Shop
    [Handler]
    void OnSwitch(SwitchToShop msg)
    {
        // Out : Prev State
        {
            if (msg.State == State.None) return;

            var nextSceneName = StateToSceneName(State.Shop);

            var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
            transitMsg.NextSceneName = nextSceneName;
            transitMsg.OnLoadComplete = () =>
            {
                // Core
                {
                    SwitchTo(State.Shop);
                }

                // Common
                {
                    var mod = Melvezo.GameSystem.FindModule<UI.Shop.ShopSceneModule>();
                    // ShopSceneModule is registered by Shop BeginState during SwitchTo, so it must
                    // run before this lookup.
                    mod.Initialize(msg.ShopType, true);
                }
            };
            // The transition waits to be released, presumably by the shop module after Initialize;
            // without a release the screen stays in transition.
            transitMsg.ManualWait = true;
            transitMsg.Dispatch();
        }
    }

    [FSM]
    void Shop(Melvezo.BeginState e)
    {
        moduleSet.Register(new UI.MailBoxUIController());
        moduleSet.Register(new UI.Shop.ShopSceneModule());
        Debug.Log("Shop state begin");
    }

    [FSM]
    void Shop(Melvezo.EndState e)
    {
        Debug.Log("Shop state end");
        moduleSet.UnregisterAll();
    }
    #endregion Shop

    #region Worldmap
    [Handler]
    void OnSwitch(SwitchToWorldmap msg)
    {
        {
            if (msg.State == State.None) return;

            homeState = State.Worldmap;
            var nextSceneName = StateToSceneName(State.Worldmap);

            var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
            transitMsg.NextSceneName = nextSceneName;
            transitMsg.OnLoadComplete = () =>
            {
                // Core
                {
                    SwitchTo(State.Worldmap);
                    var mod = Melvezo.GameSystem.FindModule<Worldmap.WorldmapMainModule>();
                    // InitialStageID may be null; the world map module decides the default stage.
                    mod.Initialize(msg.InitialStageID);
                }
            };

            transitMsg.OnTransitComplete = () =>
            {
                // Common
                {
                    // Auto-start waits until the transition finishes, so the stage starts on a
                    // fully shown map.
                    if (msg.AutoStartStageID.HasValue)
                    {
                        var mod = Melvezo.GameSystem.FindModule<Worldmap.WorldmapMainModule>();
                        mod.StartStage(msg.AutoStartStageID.Value);
                    }
                }
            };

            transitMsg.Dispatch();
        }
    }

    [FSM]
    void Worldmap(Melvezo.BeginState e)
    {
        Debug.Log("Worldmap state begin");

        moduleSet.Register(new Worldmap.WorldmapMainModule());
    }

    [FSM]
    void Worldmap(Melvezo.EndState e)
    {
        Debug.Log("Worldmap state end");
        moduleSet.UnregisterAll();
    }
    #endregion Worldmap
	
    #region Arena
    [FSM]
    void RankStandby(Melvezo.BeginState e)
    {
        Debug.Log("RankStandby state begin");
        moduleSet.Register(new UI.PVP.RankStandbySceneModule());
    }
    
    [FSM]
    void RankStandby(Melvezo.EndState e)
    {
        Debug.Log("RankStandby state end");
        moduleSet.UnregisterAll();
    }
    #endregion

    #region RankResult
    [Handler]
    public void OnSwitch(SwitchToRankResult msg)
    {
        // Out : Prev State
        {
            var nextSceneName = StateToSceneName(State.RankResult);
            var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
            transitMsg.NextSceneName = nextSceneName;
            transitMsg.OnLoadComplete = () =>
            {
                // Core
                {
                    SwitchTo(State.RankResult);

                    moduleSet.Register(new UI.PVP.ResultView());
                    moduleSet.Register(new UI.PlayRewardModule());
                    moduleSet.Register(new UI.Rank.RankResultSceneModule(
                        msg.IsWin, msg.LastWin, msg.MyPlayerNo, msg.DsParam, msg.ElapsedTime, msg.Rewards, msg.PvpData));
                }
            };
            transitMsg.Dispatch();
        }
    }

    [FSM]
    void RankResult(Melvezo.BeginState e)
    {
        Debug.Log("RankResult state begin");
    }

    [FSM]
    void RankResult(Melvezo.EndState e)
    {
        Debug.Log("RankResult state end");

        moduleSet.UnregisterAll();
    }
    #endregion
	
    #region Friend
    [FSM]
    void Friend(Melvezo.BeginState e)
    {
        Debug.Log("Community state begin");
    }
    [FSM]
    void Friend(Melvezo.EndState e)
    {
        Debug.Log("Community state end");
        moduleSet.UnregisterAll();
    }
    #endregion

    #region CampaignComics
    /// <summary>
    /// After a comic, starts the next campaign stage only if it exists and is not yet cleared;
    /// otherwise returns to the world map centred on the current stage.
    /// </summary>
    void SelectNextBehavior(int currentStageID)
    {
        // Campaign End.
        if (ZenviRen.Data.DB.CampaignStageDataManager.ContainsStageData(currentStageID + 1) == false
            || ZenviRen.Data.DB.CampaignStageDataManager.IsStageCleared(currentStageID + 1))
        {
            new SwitchToWorldmap
            {
                InitialStageID = currentStageID
            }.Dispatch();
        }
        else
        {
            var stageData = ZenviRen.Data.DB.CampaignStageDataManager.GetStageDataByID(currentStageID + 1);
            ZenviRen.DuelScene.DuelFactory.CreateDuel(stageData);
        }
    }

    [Handler]
    void OnSwitch(SwitchToCampaignComics msg)
    {
        // The main UI is hidden before the scene transition so menu bars are not visible over the
        // comic while it loads.
        SwitchMainUI(State.CampaignComics);

        new Presentation.SceneTransition.TransitSceneMessage
        {
            NextSceneName = msg.SceneName,
            OnLoadComplete = () =>
            {
                // Core
                {
                    SwitchTo(State.CampaignComics);
                    var cutsceneMod = Melvezo.GameSystem.FindModule<ComicsBookModule>();
                    cutsceneMod.InitStageInfo(EvtaRel.Duel.DuelParameter.DuelType.CampaignStage, msg.ComicsStageID);
                        
                    // Start
                    if(msg.NextAction != null)
                    {
                        cutsceneMod.Play(msg.NextAction);
                    }
                    else
                    {
                        cutsceneMod.Play(() =>
                        {
                            SelectNextBehavior(msg.ComicsStageID);
                        });
                    }
                    
                }
            }
        }.Dispatch();
    }

    [FSM]
    void CampaignComics(Melvezo.BeginState e)
    {
        Debug.Log("CampaignComics state begin");

        moduleSet.Register(new ZenviRen.Cutscene.ComicsTransitionModule());
        moduleSet.Register(new ComicsBookModule());
    }

    [FSM]
    void CampaignComics(Melvezo.EndState e)
    {
        Debug.Log("CampaignComics state end");
        moduleSet.UnregisterAll();
    }
    #endregion CampaignComics

    #region SpecialMissionIntro
    [Handler]
    void OnSwitch(SwitchToSpecialMissionIntro msg)
    {
        SwitchMainUI(State.SpecialMissionIntro);

        new Presentation.SceneTransition.TransitSceneMessage
        {
            NextSceneName = msg.SceneName,
            OnLoadComplete = () =>
            {
                // Core
                {
                    SwitchTo(State.SpecialMissionIntro);
                    var cutsceneMod = GameSystem.FindModule<ComicsBookModule>();
                    cutsceneMod.InitStageInfo(EvtaRel.Duel.DuelParameter.DuelType.SpecialMission, msg.StageID);
                    // Unlike campaign comics there is no fallback; NextAction is passed as given,
                    // even when null.
                    cutsceneMod.Play(msg.NextAction);
                }
            }
        }.Dispatch();
    }

    [FSM]
    void SpecialMissionIntro(Melvezo.BeginState e)
    {
        Debug.Log("SpecialMissionIntro state begin");
        moduleSet.Register(new ZenviRen.Cutscene.ComicsTransitionModule());
        moduleSet.Register(new ComicsBookModule());
    }

    [FSM]
    void SpecialMissionIntro(Melvezo.EndState e)
    {
        Debug.Log("SpecialMissionIntro state end");
        moduleSet.UnregisterAll();
    }
    #endregion SpecialMissionIntro

    [Handler]
    void OnSwitch(SwitchToEventMode msg)
    {
        // Out : Prev State
        {
            if (msg.State == State.None) return;

            // Daily and normal events share one scene, so the daily flag is stored in homeState to
            // be restored on return.
            homeState = msg.IsDailyEvent ? State.EventModeDaily : State.EventMode;
            var nextSceneName = StateToSceneName(State.EventMode);

            var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
            transitMsg.NextSceneName = nextSceneName;
            transitMsg.OnLoadComplete = () =>
            {
                // Core
                {
                    SwitchTo(State.EventMode);
                    // Registered after SwitchTo so EventMode EndState unregisters it with the rest
                    // of the set.
                    moduleSet.Register(new UI.EventModeSceneModule(msg.IsDailyEvent));
                }
            };
            transitMsg.OnTransitComplete = () =>
            {
                // Common
                {
                    // Opens a stage group only when one is given; OpenPopupStageId may be null.
                    if (StringExtMethod.IsNullOrEmpty(msg.StageGroupId) == false)
                    {
                        new UI.EventModeSceneModule.OpenEventStage
                        {
                            StageGroupId = msg.StageGroupId,
                            OpenPopupStageId = msg.OpenPopupStageId
                        }.Dispatch();
                    }
                }
            };
            transitMsg.ManualWait = true;
            transitMsg.Dispatch();
        }
    }

    [FSM]
    void EventMode(Melvezo.BeginState e)
    {
        Debug.Log("EventMode state begin");
    }

    [FSM]
    void EventMode(Melvezo.EndState e)
    {
        Debug.Log("EventMode state end");
        moduleSet.UnregisterAll();
    }

    [Handler]
    void OnSwitch(SwitchToRoguelike msg)
    {
        {
            // 이벤트 시나리오 중간에 앱이 종료되면, "Roguelike" 씬을 로딩할 때 문제가 발생함.
            // v3.05.001 버전 이벤트를 수정하면서 이를 해결하기 위해 아래 코드를 작성함.
            if(msg.IsReset)
            {
                GameSystem.UnregisterModule<ZenviRen.Roguelike.RoguelikeModule>();
            }

            SwitchMainUI(State.Roguelike);

            // Unlike other screens, the FSM switches before the scene loads, so BeginState runs
            // while the previous scene is still present.
            SwitchTo(State.Roguelike);

            {
                var nextSceneName = StateToSceneName(State.Roguelike);
                var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
                transitMsg.NextSceneName = nextSceneName;
                transitMsg.Dispatch();
            }
        }
    }

    [FSM]
    void Roguelike(Melvezo.BeginState e)
    {
        Debug.Log("Roguelike state begin");

        var roguelikeMod = GameSystem.FindModule<ZenviRen.Roguelike.RoguelikeModule>();

        if (roguelikeMod == null)
        {
            roguelikeMod = new ZenviRen.Roguelike.RoguelikeModule();
            // Registered with GameSystem, not moduleSet, so it survives Roguelike EndState and
            // keeps progress across visits until a reset.
            GameSystem.RegisterModule(roguelikeMod, ModulePriority.Default);
        }
        roguelikeMod.SetupNextEventPage();
    }

    [FSM]
    void Roguelike(Melvezo.EndState e)
    {
        Debug.Log("Roguelike state end");
        moduleSet.UnregisterAll();
    }

    [FSM]
    void Battle(Melvezo.BeginState e)
    {
        Debug.Log("Battle state begin");
        
        moduleSet.Register(new UI.Battle.BattleModule());
        moduleSet.Register(new DeckSelector());
    }

    [FSM]
    void Battle(Melvezo.EndState e)
    {
        Debug.Log("Battle state end");
        moduleSet.UnregisterAll();
    }

    [FSM]
    void Guild(Melvezo.BeginState e)
    {
        moduleSet.Register(new GuildModule());

        moduleSet.Register(new GuildChatModule());
        moduleSet.Register(new UI.Guild.GuildSceneModule());
        moduleSet.Register(new UI.Guild.GuildChatUIModule());
    }

    [FSM]
    void Guild(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }

    #region Operation
    [Handler]
    void OnSwitch(SwitchToOperation msg)
    {
        if (msg.State == State.None) return;
        var nextSceneName = StateToSceneName(State.Operation);

        var transitMsg = new Presentation.SceneTransition.TransitSceneMessage();
        transitMsg.NextSceneName = nextSceneName;
        transitMsg.OnTransitComplete = () =>
        {
            // Operation icons show after the transition finishes, and only when a stage ID was
            // given.
            if (msg.StageId != null)
            {
                new ZenviRen.OperationMessage.ShowOperationAddIcon()
                { StageID = msg.StageId.Value, IsOpenPopup = msg.isOpenPopup }.Dispatch();
            }
        };
        transitMsg.OnLoadComplete = () =>
        {
            SwitchTo(State.Operation);
        };
        transitMsg.Dispatch();
    }

    [FSM]
    void Operation(Melvezo.BeginState e)
    {
        moduleSet.Register(new ZenviRen.OperationScene.OperationSceneController());
    }

    [FSM]
    void Operation(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }
    #endregion //Operation

    [FSM]
    void Registration(Melvezo.BeginState e)
    {
        moduleSet.Register(new ZenviRen.Cutscene.CutsceneController());
        moduleSet.Register(new ZenviRen.RegistrationSceneModule());
    }


    [FSM]
    void Registration(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }

    [FSM]
    void ArenaPreparation(Melvezo.BeginState e)
    {
        moduleSet.Register(new ZenviRen.AdvancedArenaScene());
    }

    [FSM]
    void ArenaPreparation(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }

    [FSM]
    void Decompose(Melvezo.BeginState e)
    {
        moduleSet.Register(new ZenviRen.DecomposeSceneModule());
    }

    [FSM]
    void Decompose(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }

    [FSM]
    void CardBook(Melvezo.BeginState e)
    {
        moduleSet.Register(new ZenviRen.CardBookSceneModule());
    }

    [FSM]
    void CardBook(Melvezo.EndState e)
    {
        moduleSet.UnregisterAll();
    }

    #region Private
    /// <summary>
    /// Preloads the deck into the hand (the Mid-size image pre-render is left out in this build),
    /// waits one update after the hand preload, then
    /// calls onWaitFinish before PreloadEnd so the duel start presentation begins first.
    /// </summary>
    IEnumerator PreloadAsync(DuelParameter duelParameter, System.Action onWaitFinish)
    {
        var myDeck = ConvertCards(duelParameter.GetDeckInfo(duelParameter.MyPlayerNo).Cards);
#if MVSTATEMODULE_OTHER_CARDVIEW_API // Left out: pre-renders the deck through another card-view API (CardViewType.Mid, CardData.Find/GetView, CardViewImageRenderModule.RenderImage); the hand preload below still runs.
        foreach (var cardByCount in myDeck)
        {
            var handType = EvtaRel.Data.CardViewType.Mid;

            EvtaRel.Data.CardData cardData = EvtaRel.Data.CardData.Find(cardByCount.Key);
            EvtaRel.Data.CardViewData cardView = cardData.GetView(handType);

            int cardViewWidth = cardView.Width;
            int cardViewHeight = cardView.Height;

            var targetImgType = cardView.defaultSerializeFormat;
            // Mid resolution when the view allows it, otherwise Low.
            var imageRes = (int)CardDataImageResolution.Resolution_Mid <= (int)cardView.maxQuality ? CardDataImageResolution.Resolution_Mid : CardDataImageResolution.Resolution_Low;
            var cachedRT = CardViewImageRenderModule.GetOrCreateCachedRenderTexture(cardView.designType, cardData.Element, targetImgType, cardViewWidth, cardViewHeight);
            string cardViewPrefabName = cardView.prefabName;
            string texAssetLoadPath = "cardview" + cardViewPrefabName + "render" + EvtaRel.Data.CardData.GetCardDataImageLoadFolderName(cardByCount.Value.ToString(), imageRes, handType.ToString(), targetImgType, cardData.Element);

            var renderReq = CardViewImageRenderModule.RenderImage(texAssetLoadPath, cardData.Element, cachedRT, targetImgType);
            // Waits while the bundle is loading; stops waiting if the asset bundle manager
            // disappears, which happens on quit.
            while (renderReq.shouldWaitLoadAssetBundle)
            {
                if(AssetBundleManager.Module == null)
                {
                    Trace.DebugLog("Application is Quit << Break!", Trace.HighlightColor(Color.cyan));
                    break;
                }
                yield return null;
            }
        }
#endif

        var playerHand = Melvezo.GameSystem.FindModule<ZenviRen.DuelScene.MyPlayerHandModule>();
        playerHand.Preload(myDeck);

        yield return Melvezo.WaitFor.Update();

        onWaitFinish();
        playerHand.PreloadEnd();
    }
    #endregion
}
