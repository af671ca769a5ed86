/*
 * Runs the main duel scene. On registration it sets up shared scheduling, handler and effect
 * services, and on unregistration it tears them down and unloads assets. Each frame it processes
 * input and dirty flags, but only while the duel is started. StartDuel and RecoverDuel both run
 * InitializeDuel first, then branch on Duel.DuelType to pick the background, the music and the PVE
 * or story setup. HUD helpers show and hide each side's board together with its leader info
 * button.
 */
using UnityEngine.UI;
using UnityEngine;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using ZenviRen.Data;
using ZenviRen.UI;
using ZenviRen.Presentation;
using System.Collections.Generic;
using System.Diagnostics;
using Sirenix.Utilities;
using Debug = UnityEngine.Debug;
using ZenviRen.Sound;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Scenario;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    public partial class DuelSceneMainModule : Module
    {
        /// <summary>
        /// The Duel property reads through this module, so anything that touches Duel needs it
        /// assigned.
        /// </summary>
        DuelModule duelModule;
        MatchingLineModule matchingLineModule;
        TurnMarkerController turnMarkerController;

        [Injection]
        StartPVEModule startPVEModule;
        [Injection]
        MyPlayerHandModule myPlayerHand;
        [Injection]
        DetailCardModule detailCardModule;
        [Injection]
        OpponentPlayerHandModule opponentPlayerHand;
        [Injection]
        BattlefieldModule battlefield;
        [Injection]
        HistoryModule historyModule;
        [Injection]
        LeaderInfoPopupModule leaderInfoPopup;
        /// <summary>
        /// Each SceneObject attribute names the hierarchy path used to find the object, so these
        /// strings must match the scene layout.
        /// </summary>
        [SceneObject("Front UI Layer/HUD_MyPlayer/Board")]
        public BattlefieldBoard MyPlayerHUD { get; private set; }
        [SceneObject("Back UI Layer/HUD_OpponentPlayer/Board")]
        public BattlefieldBoard OpponentPlayerHUD { get; private set; }
        [SceneObject("Back Layers/BFBackground")]
        public BattlefieldBackground Background { get; private set; }
        public OpponentPlayerHandModule OpponentPlayerHand { get { return opponentPlayerHand; } }
        [SceneObject("Back Layers")]
        Transform backLayersTransform;
        public BattlefieldModule Battlefield { get { return battlefield; } }
        [SceneObject("Front Layers")]
        Transform frontLayersTransform;
        public Transform FrontLayersTransform { get { return frontLayersTransform; } }
        /// <summary>
        /// Clearing duelStarted makes Update return early. Stopping the stopwatch keeps paused time
        /// out of the measured duel time.
        /// </summary>
        public void Pause()
        {
            duelStarted = false;
            stopwatch.Stop();
        }
        /// <summary>
        /// Undoes Pause. Any dirty flags set while paused are handled on the next Update.
        /// </summary>
        public void Resume()
        {
            duelStarted = true;
            stopwatch.Start();
        }

        public Duel Duel { get { return duelModule.Duel; } }
        CardView detailcardPrefab;

        [SceneObject("GameCamera")]
        Camera gameCamera;


        public DuelSceneParameter DuelSceneParameter { get; private set; }
        public PlayerNo MyPlayerNo { get; private set; }
        public PlayerNo OpponentPlayerNo { get { return MyPlayerNo.GetOppositePlayerNo(); } }
        public EndTurnButton EndTurnButton { get { return endTurnBtn; } }
        public PlayerNo CurrentTurnPlayerNo { get; private set; }

        bool isRemoveMode;
        bool duelStarted;
        /// <summary>
        /// Set on registration but not read by this class's Update.
        /// </summary>
        bool markForSlotGlowUpdate = false;
        /// <summary>
        /// Consumed and cleared by Update on the next frame while the duel is started.
        /// </summary>
        bool markForHandGlowUpdate = false;
        bool markForAttackButtonUpdate = false;

        int turn = 0;
        Phase phase = Phase.Unknown;
        PlayerNo side;
        bool isFinished;
        bool isWin;
        bool inputBlock;
        /// <summary>
        /// Stop does not reset a Stopwatch, so elapsed time accumulates across Pause and Resume
        /// cycles.
        /// </summary>
        Stopwatch stopwatch = new Stopwatch();
        public bool HasNoInputAfterActionCard { get; set; }
        Tween entranceSequence;

        BattlefieldEffect battlefieldEffect;

        /// <summary>
        /// Cleaned up on unregistration.
        /// </summary>
        readonly FSM<SlotEventState> slotEventFSM = new FSM<SlotEventState>();

        /// <summary>
        /// battlefieldEffect needs Background and frontLayersTransform, so the scene objects must
        /// already be bound when this runs.
        /// </summary>
        public override void OnRegistered()
        {
            Holder.Register();
            Scheduler.Register();
            Handlers.Register();
            EffectPrefabPool.Register();

            //최초 MarkForSlotUpdate를 게임이 시작되는 시점에 한다
            markForSlotGlowUpdate = true;
            // Makes the first started Update refresh which hand cards are disabled.
            markForHandGlowUpdate = true;
            // Orthographic sorting orders transparent objects by distance along the camera's view
            // direction rather than from the camera position.
            gameCamera.transparencySortMode = TransparencySortMode.Orthographic;

            battlefieldEffect = new BattlefieldEffect(Background, frontLayersTransform);
        }

        public override void OnUnregistering()
        {
            battlefieldEffect.UnregisterSelf();
            EffectPrefabPool.Unregister();
            EffectPrefabPool.Cleanup();
            IxmeZa.GradientEx.ClearTextureCache();

            // Runs after the effect pool and the gradient texture cache are cleared, so the assets
            // they released are no longer referenced and can be unloaded.
            Resources.UnloadUnusedAssets();
            Handlers.Unregister();
            Holder.Unregister();

            // Scheduler is cleared after unregistering, so pending scheduled work does not carry
            // over to a later registration.
            Scheduler.Unregister();
            Scheduler.Clear();
            slotEventFSM.Cleanup();
        }

        /// <summary>
        /// Nothing below runs before the duel starts or while it is paused, including Scheduler and
        /// Holder time.
        /// </summary>
        public override void Update()
        {
            if (!duelStarted)
                return;

            UpdateUserInput();

            if (markForHandGlowUpdate)
            {
                // The flag is cleared before the work runs, so a flag set again during the work
                // triggers another pass on the next frame.
                markForHandGlowUpdate = false;
                UpdateMyHandDisable();
            }

            if (markForAttackButtonUpdate)
            {
                markForAttackButtonUpdate = false;
                CheckAndShowEndTurnButton();
            }

            Scheduler.Update(Time.deltaTime);
            Holder.Update(Time.deltaTime);
        }

        public void StartDuel(PlayerNo myPlayerNo, DuelSceneParameter dsParam)
        {
            // Must come first because the switch below reads Duel.DuelType.
            InitializeDuel(myPlayerNo, dsParam);

            switch (Duel.DuelType)
            {
                // Networked and server-driven types change the background only when an image name
                // is given, start a random main playlist, and then announce readiness to the
                // entrance scene.
                case DuelParameter.DuelType.RandomPVP:
                case DuelParameter.DuelType.FriendPVP:
                case DuelParameter.DuelType.RankingPVP:
                case DuelParameter.DuelType.ServerPVE:
                case DuelParameter.DuelType.Challenge:
                case DuelParameter.DuelType.RankingPVE:
                    {
                        if(!dsParam.BattlefieldImage.IsNullOrEmpty())
                            Background.ChangeBackground(dsParam.BattlefieldImage);

                        SoundModule.PlayAnyMainDuelPlaylist();

                        //통신 PVP의 경우 결투 전 입장 연출이 보이기 시작한 후, 다른 이벤트들을 수신할 수 있도록 한다
                        new ZenviRen.PVPEntranceScene.EntranceMessage.PVPEntranceReady { DuelStarted = true }.Dispatch();
                    }
                    break;

                case DuelParameter.DuelType.PVE:
                    startPVEModule.SetupAiPractice(dsParam);
                    break;

                case DuelParameter.DuelType.CampaignStage:
                    {
                        // The casts to concrete stage types throw if the repository returns a
                        // different data type.
                        var stageData = (CampaignStageData)Data.DB.CampaignStageDataManager.GetStageDataByID(dsParam.StageId);
                        startPVEModule.SetupCampaign(stageData);
                    }
                    break;
                case DuelParameter.DuelType.OriginalStory:
                    {
                        var stageData = (EventModeStageData)Data.DB.EventModeDataRepository.GetStageData(dsParam.StageId);
                        startPVEModule.SetupOriginalStory(stageData);
                    }
                    break;

                case DuelParameter.DuelType.SpecialMission:
                    {
                        var stageData = (SpecialMissionData)Data.DB.SpecialMissionDataManager.GetMissionDataByID(dsParam.StageId);
                        startPVEModule.SetupSpecialMission(stageData);
                    }
                    break;

                // Trial only starts music. Types with no case skip setup and go straight to the
                // entrance presentation.
                case DuelParameter.DuelType.Trial:
                    SoundModule.PlayAnyMainDuelPlaylist();
                    break;
            }

            // Runs for every duel type after the switch.
            InitializeDuelEnterPresentation();
        }

        /// <summary>
        /// Rebuilds scene state for a duel already in progress. It restores the saved scenario into
        /// the module matching the duel type, then restores the button, hand and input state from
        /// Duel's current turn and phase.
        /// </summary>
        public void RecoverDuel(PlayerNo myPlayerNo, DuelSceneParameter dsParam, Scenario scenario)
        {
            InitializeDuel(myPlayerNo, dsParam);

            switch (Duel.DuelType)
            {
                case DuelParameter.DuelType.PVE:
                    {
                        var pvpeModule = GameSystem.FindModule<AIPracticeDuelModule>();
                        // The scenario is assigned before the recovery call so that recovery can
                        // use it.
                        pvpeModule.Scenario = scenario;
                        startPVEModule.RecoverAiPractice(dsParam);
                    }
                    break;

                case DuelParameter.DuelType.CampaignStage:
                    {
                        // dsParam must be a CampaignDuelSceneParameter here. Otherwise the as-cast
                        // yields null and reading StageId throws.
                        var campaignSceneParam = dsParam as CampaignDuelSceneParameter;
                        var storyDuelModule = GameSystem.FindModule<StoryDuelModule>();
                        storyDuelModule.Scenario = scenario;

                        var stageData = Data.DB.CampaignStageDataManager.GetStageDataByID(campaignSceneParam.StageId);
                        startPVEModule.RecoverCampaign(stageData, dsParam);
                    }
                    break;

                case DuelParameter.DuelType.OriginalStory:
                    {
                        //해당 데이터의 시나리오를 복원해주고, 이벤트 모드를 위한 보드 설정도 다시 해줍니다
                        var stroyDuelModule = GameSystem.FindModule<EventModeDuelModule>();
                        stroyDuelModule.Scenario = scenario;

                        var stageData = Data.DB.EventModeDataRepository.GetStageData(dsParam.StageId);
                        startPVEModule.RecoverOriginalStory(stageData, dsParam);
                    }
                    break;

                case DuelParameter.DuelType.SpecialMission:
                    {
                        // A direct cast, so a parameter of another type throws
                        // InvalidCastException.
                        var missionDuelSceneParam = (SpecialMissionDuelSceneParameter)dsParam;

                        //해당 데이터의 시나리오를 복원해줌
                        var storyDuelModule = GameSystem.FindModule<StoryDuelModule>();
                        storyDuelModule.Scenario = scenario;

                        //미션(스테이지) 데이터 검색
                        var stageData = Data.DB.SpecialMissionDataManager.GetMissionDataByID(missionDuelSceneParam.StageId);

                        //스테이지 데이터 + 듀얼파라미터 + 플레이어 정보 들을 넘겨서 미션 모듈 세팅
                        startPVEModule.RecoverSpecialMission(stageData, OpponentPlayerNo, missionDuelSceneParam);
                    }
                    break;

                case DuelParameter.DuelType.RandomPVP:
                case DuelParameter.DuelType.FriendPVP:
                case DuelParameter.DuelType.RankingPVP:
                case DuelParameter.DuelType.ServerPVE:
                case DuelParameter.DuelType.Challenge:
                case DuelParameter.DuelType.RankingPVE:
                    {
                        if (!dsParam.BattlefieldImage.IsNullOrEmpty())
                            Background.ChangeBackground(dsParam.BattlefieldImage);

                        // Unlike StartDuel, recovery plays the default combat playlist and
                        // dispatches no entrance readiness message.
                        SoundModule.PlayMainDuelPlaylist(SoundModule.ConvertPlaylistEnum(Playlist.CombatDefault));
                    }
                    break;
            }

            if (Duel.HasFlag(DuelFlag.DisableTurnSkipButton))
            {
                SetEndTurnButton(false);
            }

            // On my turn in the main phase, the hand is re-enabled, input is unlocked, and the
            // hand and end-turn button are refreshed immediately instead of waiting for the dirty
            // flags. On my turn in any other phase, neither branch changes IsMyTurnAndPhase.
            if (Duel.TurnSide == myPlayerNo)
            {
                if (Duel.Phase == Phase.MainPhase)
                {
                    myPlayerHand.IsMyTurnAndPhase = true;

                    var inputLock = new InputLock();
                    inputLock.Value = false;
                    inputLock.Dispatch();

                    UpdateMyHandDisable();
                    CheckAndShowEndTurnButton();
                }
            }
            else
            {
                // On the opponent's turn, the gradient is enabled only if the camera has a
                // ColorGradingCamera component.
                var colorGradingCamera = gameCamera.GetComponent<ColorGradingCamera>();
                if (colorGradingCamera != null)
                {
                    colorGradingCamera.EnableGradientColor();
                }

                myPlayerHand.IsMyTurnAndPhase = false;
            }

            // Set from the turn side alone, so it is true on my turn in any phase.
            detailCardModule.IsMyPlayerMyMainTurn = Duel.TurnSide == MyPlayerNo;

            // Dispatched last so this lock overrides the unlock sent above during my main phase.
            if (Duel.HasFlag(DuelFlag.DisableUseHand))
            {
                var inputLock = new InputLock();
                inputLock.Value = true;
                inputLock.Dispatch();
            }
        }

        public void EnableRemoveMode()
        {
            isRemoveMode = true;
        }

        public void UpdateSlotGlowForForceCharacter()
        {
            var players = new List<PlayerNo>();
            players.Add(PlayerNo.Player1);
            players.Add(PlayerNo.Player2);

            foreach (var i in players)
            {
                // Each slot's enable state follows whether it can battle the force character.
                Battlefield.ForEachSlot(x =>
                {
                    x.MarkForUpdate_Enable(x.CanBattleForceCharacter);
                });
            }
        }

        public void UpdateSlotGlowForForceRemoveCharacter()
        {
            var players = new List<PlayerNo>();
            players.Add(PlayerNo.Player1);
            players.Add(PlayerNo.Player2);

            foreach (var i in players)
            {
                Battlefield.ForEachSlot(x =>
                {
                    // Each slot's enable state follows whether it can be removed by force.
                    x.MarkForUpdate_Enable(x.CanRemovedByForce);
                });
            }
        }

        public void ShowHUD(bool isOpponent, bool isEffect, bool isDirect)
        {
            // isDirect takes precedence over isEffect. If both are false, the plain show is used.
            var view = isOpponent ? OpponentPlayerHUD : MyPlayerHUD;
            if (isDirect)
                view.DirectShow();
            else if (isEffect)
                view.ShowEffect();
            else
                view.SimpleShow();

            ShowLeaderInfoButton(isOpponent);
        }

        public void ShowLeaderInfoButton(bool isOpponent)
        {
            // The button stays untouched when the checks below reject it.
            if (!IsShowLeaderInfoButton())
                return;

            var obj = !isOpponent ? ShowMyLeaderInfoButton : ShowOppoLeaderInfoButton;

            obj.SetActive(true);
            // The object is activated before its StateSelector is switched to Show.
            var fsm = obj.GetComponent<ZenviRen.UI.StateSelector.StateSelector_V3>();
            fsm.Set("Show");
        }

        /// <summary>
        /// Decides whether leader info is worth showing. Example: in a campaign duel where my
        /// leader's Desc is empty and its DescKey is missing from localization, the answer depends
        /// on the opponent leader's Desc or localized DescKey.
        /// </summary>
        bool IsShowLeaderInfoButton()
        {
            if (Duel.HasFlag(DuelFlag.DisableLeaderInfo))
                return false;

            // Any non-campaign duel, or a leader with an inline description, passes without a
            // repository lookup.
            if (Duel.DuelType != DuelParameter.DuelType.CampaignStage ||
                Battlefield.MyLeader.Desc.IsNullOrEmpty() == false)
                return true;

            var leaderData = LeaderDataRepository.Find(Battlefield.MyLeader.Name);
            // An unknown leader name rejects the button outright and skips the opponent checks.
            if (leaderData == null)
                return false;

            //장군정보 팝업창에서 상대방 장군정보 표시 로직 변경에 따라 분기처리 추가
            if (leaderData.DescKey.IsNullOrEmpty() == false
                && LocalizationDataRepository.Contains(leaderData.DescKey))
                return true;

            // Only reached in campaign duels where my leader has no usable description.
            if (Battlefield.OpponentLeader.Desc.IsNullOrEmpty() == false)
                return true;

            var oppoLeaderData = LeaderDataRepository.Find(Battlefield.OpponentLeader.Name);
            if (oppoLeaderData == null)
                return false;

            return oppoLeaderData.DescKey.IsNullOrEmpty() == false
                && LocalizationDataRepository.Contains(oppoLeaderData.DescKey);
        }

        public void HideHUD(bool isOpponent, bool isEffect)
        {
            var view = isOpponent ? OpponentPlayerHUD : MyPlayerHUD;
            if (isEffect)
                view.HideEffect();
            else
                view.SimpleHide();

            // The button is deactivated whether or not it was shown, with no StateSelector
            // transition.
            var obj = !isOpponent ? ShowMyLeaderInfoButton : ShowOppoLeaderInfoButton;

            obj.SetActive(false);
        }
    }
}
