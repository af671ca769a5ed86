/*
 * Builds the duel setup for each game mode, hands it to the scene through a switch event, and
 * later sets up and starts the duel once that scene is running. Each entry point works out both
 * leaders, their HP, decks, AI modes, AI scores and starting resources. It packs these into
 * two-element arrays, where index 0 is always Player1, and passes them to
 * DuelParameterFactory.Create. It then dispatches SwitchToPvP or SwitchToDuel. Story, trial and
 * event entry points first start a session through a module and build the duel only in its success
 * callback. AI practice first makes an RPC call. CreateDuelModules chooses the helper modules for
 * each duel type, InitDuel loads or creates the duel and attaches any scenario, and StartDuel then
 * begins play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.Cutscene;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.Roguelike;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.AI;
using EvtaRel.Duel.Scenario;
using Melvezo;
using static Melvezo.ToyModule;

using static MVStateModule;
using MVTCG.Network;
using Sirenix.Utilities;
using UnityEngine;
using static ZenviRen.Protocol.SilvervineRPC;

namespace ZenviRen.DuelScene
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// Holds no state of its own. Every method reads shared modules through GameSystem.FindModule
    /// and reads data repositories through the static import of DB, so the results depend on
    /// whatever those modules hold when the method is called.
    /// </summary>
    public static class DuelFactory
    {
        /// <summary>
        /// Sets up a PvP duel whose state comes from the server as serializedDuel, rather than
        /// building a fresh duel from decks. The room's player A is always slot Player1 and player
        /// B is always Player2. The local user is placed in one of those slots by matching user
        /// IDs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreatePvpDuel(DuelParameter.DuelType duelType, PVPRoomInfo roomInfo, string serializedDuel)
        {
            // An empty string is only logged here. The method goes on and still passes the string
            // to DeserializeServerDuel further down.
            if (serializedDuel.IsNullOrEmpty())
            {
                Debug.LogError("serializedDuel IsNullOrEmpty");
            }

            var trackingEvent = new Melvezo.ToyModule.ZENMETIXTrackingEvent();
            trackingEvent.eventName = "PvP match start";
            trackingEvent.Dispatch();

            // Stays 0 if the module lookup or the UserId read throws. In that case the user ID
            // check below fails unless playerA.userId is also 0, so the local user ends up as
            // Player2.
            var myServerId = 0L;

            try
            {
                var serverData = GameSystem.FindModule<ServerDataModule>();
                myServerId = serverData.UserId;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }

            // Deck infos are taken in room order, A then B, whoever the local user is. They go
            // into the arrays below in that same order.
            var playerA = roomInfo.playerA.deckInfo;
            var playerB = roomInfo.playerB.deckInfo;
            PlayerNo myPlayerNo;
            string myName;
            string opponentName;
            PVPUserInfo userInfo;
            DuelSceneParameter duelSceneParameter;

            // Example: if the room has playerA.userId 42 and the local UserId is 42, the user is
            // Player1 and the names and record are read from playerA. Any other ID selects playerB
            // and Player2.
            if (roomInfo.playerA.userId == myServerId)
            {
                myPlayerNo = PlayerNo.Player1;
                myName = roomInfo.playerA.userName;
                opponentName = roomInfo.playerB.userName;
                userInfo = roomInfo.playerA;
            }
            else
            {
                myPlayerNo = PlayerNo.Player2;
                myName = roomInfo.playerB.userName;
                opponentName = roomInfo.playerA.userName;
                userInfo = roomInfo.playerB;
            }

            // The scene parameter always receives the local user's name first and the opponent's
            // name second. This differs from the duel arrays, which follow room order.
            duelSceneParameter = new PVPDuelSceneParameter(myName, opponentName, roomInfo);

            // Only ranking modes change the battlefield image, and they use the local user's tier.
            // A null record looks up an empty tier string. If Find returns null, the scene
            // parameter keeps its default background.
            if (duelType == DuelParameter.DuelType.RankingPVP || duelType == DuelParameter.DuelType.RankingPVE)
            {
                var tier = userInfo.record != null ? userInfo.record.tier : string.Empty;
                var tierData = PVPTierDataRepository.Find(tier);

                if (tierData != null)
                {
                    duelSceneParameter.BattlefieldImage = tierData.BattlefieldBackground;
                }
            }

            // Because the argument is passed as out, the value after the call is whatever
            // TryGetValue assigns. The 1000 written on the line above does not carry into the
            // call.
            var defaultHp = 1000;
            CommonConstants.TryGetValue("LeaderHpDefault", out defaultHp);

            var initialResourceDefaultValue = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out initialResourceDefaultValue);

            // Despite the "my" and "oppo" names, these values are built from room player A and
            // player B. This keeps them in the same A, B order as the slot arrays. Each player's
            // HP is scaled from the shared default, that player's own userLevel and the leader's
            // default HP.
            var myLeaderData = LeaderDataRepository.Find(playerA.LeaderCard);
            var myLeader = LeaderDataRepository.CreateLogicLeader(playerA.LeaderCard, myLeaderData.DefaultHp, myLeaderData.LeaderSkillUsable);
            var myHp = DuelParameterFactory.GetPlayerHp(defaultHp, roomInfo.playerA.userLevel, myLeader.DefaultLeaderHp);
            var opponentLeaderData = LeaderDataRepository.Find(playerB.LeaderCard);
            var oppoLeader = LeaderDataRepository.CreateLogicLeader(playerB.LeaderCard, opponentLeaderData.DefaultHp, opponentLeaderData.LeaderSkillUsable);
            var oppoHp = DuelParameterFactory.GetPlayerHp(defaultHp, roomInfo.playerB.userLevel, oppoLeader.DefaultLeaderHp);

            // Slot 0 never uses AI. Slot 1 is driven by the Challenge AI only for RankingPVE and
            // is human-controlled otherwise. Each score is looked up from its matching mode so the
            // two arrays stay aligned.
            var mode1 = AIMode.Disable;
            var score1 = AIDataRepository.GetAIScore(mode1);
            var mode2 = duelType == DuelParameter.DuelType.RankingPVE ? AIMode.Challenge : AIMode.Disable;
            var score2 = AIDataRepository.GetAIScore(mode2);
            // Every array is indexed by slot, so element 0 belongs to Player1 (room player A) and
            // element 1 to Player2 (room player B). Both players start with the same resource
            // value.
            var duelParameter = DuelParameterFactory.Create(duelType, myPlayerNo, new[] { myLeader, oppoLeader }, new[] { myHp, oppoHp }, new[] { playerA, playerB }, new[] { mode1, mode2 }, new[] { score1, score2}, 0, new[] { initialResourceDefaultValue, initialResourceDefaultValue }, 2);

            // Rebuilds the duel from the server's serialized form, using the card, trigger and
            // card-level-enhance data it needs to resolve cards.
            var duel = ResumeDuel.DeserializeServerDuel(serializedDuel, CardDataRepository, TriggerDataRepository, new CardLevelEnhanceTable(CardLevelEnhanceDataRepository.EnhanceTable));

            // Set after deserialization so that the restored duel knows which side the local user
            // controls.
            duel.MyPlayerNo = myPlayerNo;

            // SwitchToPvP carries the already-built Duel as well as both parameter objects. The
            // AI-driven arena duel further down also uses this switcher, but without a Duel.
            var switcher = new SwitchToPvP();
            switcher.DuelParameter = duelParameter;
            switcher.DuelSceneParameter = duelSceneParameter;
            switcher.Duel = duel;
            switcher.Dispatch();
        }

        /// <summary>
        /// Returns the server-side user name. If the module lookup or the property read throws, it
        /// logs the exception and returns "Player", so callers always get a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetUserName()
        {
	        try
	        {
		        var serverData = GameSystem.FindModule<ServerDataModule>();
		        return serverData.UserName;
	        }
	        catch (Exception e)
	        {
		        Debug.Log(e);
		        return "Player";
	        }
        }

        /// <summary>
        /// Chooses the scene parameter subclass for each scripted mode, and all of them are keyed
        /// by the stage ID. CampaignStage, SpecialMission and OriginalStory each get their own
        /// type. Every other type, including Roguelike, falls back to the base DuelSceneParameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static DuelSceneParameter CreateScriptedDuelSceneParameter(DuelParameter.DuelType duelType, string myName, string opponentName, StageDataBase stageData)
        {
	        switch (duelType)
	        {
		        case DuelParameter.DuelType.CampaignStage:
			        return new CampaignDuelSceneParameter(myName, opponentName, stageData.ID);

		        case DuelParameter.DuelType.SpecialMission:
			        return new SpecialMissionDuelSceneParameter(myName, opponentName, stageData.ID);

		        case DuelParameter.DuelType.OriginalStory:
			        return new EventModeDuelSceneParameter(myName, opponentName, stageData.ID);

		        default:
			        return new DuelSceneParameter(myName, opponentName, stageData.ID);
	        }
        }

        /// <summary>
        /// Builds the duel for any stage-driven mode from stage data. The switch fills in the
        /// user-side locals (leader, name, deck, HP) and the opponent-side locals for each type.
        /// Every branch assigns playerBAIMode, because it is declared without a value and the
        /// compiler needs it definitely assigned before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CreateScriptedDuel(DuelParameter.DuelType duelType, StageDataBase stageData)
        {
            EvtaRel.Duel.Leader player0 = null;
            EvtaRel.Duel.Leader player1 = null;
            string playerAName = null;
            DeckInfo playerADeck = null;
            DeckInfo playerBDeck = null;
            var userLevelModule = GameSystem.FindModule<UserLevelDataModule>();
            var playerAHp = 0;
            AIMode playerBAIMode;

            switch (duelType)
            {
                case DuelParameter.DuelType.SpecialMission:
                    {
                        // A scripted deck prepared in DeckModule takes priority. If there is none,
                        // the deck last used for this duel type is loaded.
                        var deckInfo = GameSystem.FindModule<DeckModule>().ScriptedDeckInfo;

                        if (deckInfo == null)
                        {
                            deckInfo = RecentDeckHandler.LoadDeck(duelType);
                        }

                        // playerAName briefly holds the leader card ID, falling back to "Me", so
                        // it can be used for the leader lookup. GetUserName replaces it further
                        // down before it reaches the scene.
                        playerAName = !deckInfo.LeaderCard.IsNullOrEmpty() ? deckInfo.LeaderCard : "Me";
                        var leaderDataValue = LeaderDataRepository.Find(playerAName);
                        player0 = LeaderDataRepository.CreateLogicLeader(playerAName, leaderDataValue.DefaultHp, leaderDataValue.LeaderSkillUsable);

                        // With no opponent leader configured, the leader is still created, but
                        // with an empty ID and 0 HP. The opponent's actual duel HP comes from
                        // stageData.OpponentLife when the arrays are built.
                        var player1Hp = stageData.OpponentLeader.IsNullOrEmpty() ? 0 : LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp;
                        var opponentLeaderSkillParam = stageData.GetOpponentLeaderSkillParam();
                        player1 = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, player1Hp, stageData.OpponentLeaderSkillUsable,opponentLeaderSkillParam);
                        playerAName = GetUserName();
                        playerADeck = deckInfo;
                        playerBDeck = stageData.OpponentDeck;

                        // Special mission HP scales the shared default with the user's level,
                        // unlike campaign stages, which take MyLife as it is.
                        var defaultHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
                        playerAHp = DuelParameterFactory.GetPlayerHp(defaultHp, userLevelModule.Level, player0.DefaultLeaderHp);
                        playerBAIMode = AIMode.Default;
                        break;
                    }

                case DuelParameter.DuelType.CampaignStage:
                    {
                        // Deck precedence: the stage's own MyDeck, then the scripted deck from
                        // DeckModule, then the "Sandbag(Test)" initial deck if the deck is still
                        // null.
                        if (!stageData.MyDeck.IsNullOrEmpty())
                        {
                            playerADeck = new DeckInfo(stageData.MyDeck, (string)null);
                        }
                        else
                        {
                            playerADeck = GameSystem.FindModule<DeckModule>().ScriptedDeckInfo;
                        }

                        if (playerADeck == null)
                        {
                            playerADeck = InitialDeckDataRepository.Get("Sandbag(Test)");
                        }

                        // Leader precedence: the stage's MyLeader, then the chosen deck's leader
                        // card, then "Me" if both are empty.
                        var leaderName = !stageData.MyLeader.IsNullOrEmpty() ? stageData.MyLeader : playerADeck.LeaderCard;
                        playerAName = !leaderName.IsNullOrEmpty() ? leaderName : "Me";
                        var leaderData = LeaderDataRepository.Find(playerAName);
                        player0 = LeaderDataRepository.CreateLogicLeader(playerAName, leaderData.DefaultHp, leaderData.LeaderSkillUsable);

                        var player1Hp = stageData.OpponentLeader.IsNullOrEmpty() ? 0 : LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp;
                        // If the stage names no opponent leader, "Me" is used as the opponent's
                        // leader ID, while its HP stays 0.
                        var opponentName = !stageData.OpponentLeader.IsNullOrEmpty() ? stageData.OpponentLeader : "Me";
                        var opponentLeaderSkillParam = stageData.GetOpponentLeaderSkillParam();
                        player1 = LeaderDataRepository.CreateLogicLeader(opponentName, player1Hp, stageData.OpponentLeaderSkillUsable,opponentLeaderSkillParam);

                        playerAName = GetUserName();

                        playerBDeck = stageData.OpponentDeck;

                        // Campaign stages use the stage's MyLife directly, with no level scaling.
                        playerAHp = stageData.MyLife;

                        playerBAIMode = AIMode.Default;
                    }
                    break;

                case DuelParameter.DuelType.OriginalStory:
                    {
                        // If the stage has no fixed deck, the user's currently selected deck is
                        // used. Otherwise the stage deck is paired with the stage's own leader.
                        if (stageData.MyDeck.IsNullOrEmpty())
                        {
	                        var deckModule = GameSystem.FindModule<DeckModule>();
                            playerADeck = deckModule.CurrentDeckInfo;
                        }
                        else
                        {
                            playerADeck = new DeckInfo(stageData.MyDeck, stageData.MyLeader);
                        }

                        var leaderData = LeaderDataRepository.Find(playerADeck.LeaderCard);
                        player0 = LeaderDataRepository.CreateLogicLeader(playerADeck.LeaderCard, leaderData.DefaultHp, leaderData.LeaderSkillUsable);
                        playerAName = GetUserName();
                        var defaultHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
                        playerAHp = DuelParameterFactory.GetPlayerHp(defaultHp, userLevelModule.Level, player0.DefaultLeaderHp);

                        // This branch looks up the opponent leader without the empty-name check
                        // that the other branches use before Find.
                        var oppoLeaderData = LeaderDataRepository.Find(stageData.OpponentLeader);
                        var opponentLeaderSkillParam = stageData.GetOpponentLeaderSkillParam();
                        player1 = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, oppoLeaderData.DefaultHp, stageData.OpponentLeaderSkillUsable ,opponentLeaderSkillParam);
                        playerBDeck = stageData.OpponentDeck;
                        playerBAIMode = AIMode.Default;
                        break;
                    }

                case DuelParameter.DuelType.Roguelike:
                    {
                        // Roguelike runs take both the deck and the HP (MaxHp) from the run's
                        // saved user status, not from the stage or the user's level.
                        var roguelikeModule = GameSystem.FindModule<RoguelikeModule>();
                        playerADeck = roguelikeModule.UserStatus.DeckInfo;
                        var roguelikeLeaderData = LeaderDataRepository.Find(playerADeck.LeaderCard);
                        player0 = LeaderDataRepository.CreateLogicLeader(playerADeck.LeaderCard, roguelikeLeaderData.DefaultHp, roguelikeLeaderData.LeaderSkillUsable);
                        playerAName = GetUserName();
                        playerAHp = roguelikeModule.UserStatus.MaxHp;
                        var player1HpValue = stageData.OpponentLeader.IsNullOrEmpty() ? 0 : LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp;
                        // The opponent leader here is built without the extra skill parameter that
                        // the mission, campaign and event branches pass.
                        player1 = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, player1HpValue, stageData.OpponentLeaderSkillUsable);
                        playerBDeck = stageData.OpponentDeck;
                        playerBAIMode = AIMode.Default;
                        break;
                    }

                default:
                    {
                        // Any other type uses the stage's MyLeader or "Me". The second check on
                        // the next line can only ever see a non-empty value.
                        var leaderName = !stageData.MyLeader.IsNullOrEmpty() ? stageData.MyLeader : "Me";
                        playerAName = !leaderName.IsNullOrEmpty() ? leaderName : "Me";
                        var leaderDataValue = LeaderDataRepository.Find(playerAName);
                        player0 = LeaderDataRepository.CreateLogicLeader(playerAName, leaderDataValue.DefaultHp, leaderDataValue.LeaderSkillUsable);

                        var player1Hp = stageData.OpponentLeader.IsNullOrEmpty() ? 0 : LeaderDataRepository.Find(stageData.OpponentLeader).DefaultHp;
                        player1 = LeaderDataRepository.CreateLogicLeader(stageData.OpponentLeader, player1Hp, stageData.OpponentLeaderSkillUsable);
                        playerAName = GetUserName();

                        playerADeck = new DeckInfo(stageData.MyDeck, (string)null);
                        playerBDeck = stageData.OpponentDeck;
                        // Here the stage's MyLife replaces the shared constant as the base that
                        // GetPlayerHp scales with user level and leader HP.
                        playerAHp = DuelParameterFactory.GetPlayerHp(stageData.MyLife, userLevelModule.Level, player0.DefaultLeaderHp);
                        playerBAIMode = AIMode.Default;
                        break;
                    }
            }

            var playerResource = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out playerResource);

            var initialResourceA = 0;
            var initialResourceB = 0;

            // CampaignStage stages with ID up to 100002 force both sides to 0 starting resources.
            // Any other stage uses its own value, or the shared default when that value is 0.
            // Example: stage 100002 gives 0 and 0. Stage 100003 with MyInitialResource 0 and
            // OpponentInitialResource 3 gives playerResource and 3.
            if(duelType == DuelParameter.DuelType.CampaignStage && stageData.ID <= 100002)
            {
                initialResourceA = 0;
                initialResourceB = 0;
            }
            else
            {
                // Because 0 means "use the default", a stage outside that early campaign range
                // cannot ask for exactly 0 starting resources.
                initialResourceA = stageData.MyInitialResource != 0 ? stageData.MyInitialResource : playerResource;
                initialResourceB = stageData.OpponentInitialResource != 0 ? stageData.OpponentInitialResource : playerResource;
            }

            PlayerNo myPlayerNo;
            EvtaRel.Duel.Leader[] leaders;
            int[] hps;
            DeckInfo[] playerDeckInfo;
            AIMode[] modes;
            int[] initialResources;

            // MeFirst decides the slots. When it is true, the user is Player1 and every array
            // starts with the user's values. When it is false, all five arrays are swapped
            // together so that index 0 is the opponent. The opponent's HP always comes from
            // stageData.OpponentLife, not the leader HP computed above.
            if (stageData.MeFirst)
            {
                myPlayerNo = PlayerNo.Player1;
                leaders = new[] { player0, player1 };
                hps = new[] { playerAHp, stageData.OpponentLife };
                playerDeckInfo = new[] { playerADeck, playerBDeck };
                modes = new[] { AIMode.Disable, playerBAIMode };
                initialResources = new[] { initialResourceA, initialResourceB };
            }
            else
            {
                myPlayerNo = PlayerNo.Player2;
                leaders = new[] { player1, player0 };
                hps = new[] { stageData.OpponentLife, playerAHp };
                playerDeckInfo = new[] { playerBDeck, playerADeck };
                modes = new[] { playerBAIMode, AIMode.Disable };
                initialResources = new[] { initialResourceB, initialResourceA };
            }

            // The AI scores are read from modes after the swap, so each score lines up with the
            // slot whose mode it belongs to.
            var duelParameter = DuelParameterFactory.Create(duelType, myPlayerNo, leaders, hps, playerDeckInfo, modes, new[] { AIDataRepository.GetAIScore(modes[0]), AIDataRepository.GetAIScore(modes[1]) }, 0, initialResources, stageData.InitialFieldResource);

            // Assigned after Create, so the stage ID is on the parameter object that the switcher
            // carries.
            duelParameter.stageID = stageData.ID;

            // The opponent name is always null for scripted duels. The scene parameter gets the
            // user's account name, not the leader ID that playerAName held earlier.
            var duelSceneParameter = CreateScriptedDuelSceneParameter(duelType, playerAName, null, stageData);

            var switcher = new SwitchToDuel();
            switcher.DuelParameter = duelParameter;
            switcher.DuelSceneParameter = duelSceneParameter;
            switcher.Dispatch();
        }

        /// <summary>
        /// Starts a story session through StoryModule with the user's current deck index. It builds
        /// nothing itself; the caller's success action runs once StoryModule reports success. The
        /// failure callback is empty, so a failed start has no effect here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateStoryDuel(DuelParameter.DuelType duelType, StageDifficulty difficulty, int stageID, Action success)
        {
            var onFailed = new Action(() =>
            {

            });

            var deckModule = GameSystem.FindModule<DeckModule>();

            var storyModule = GameSystem.FindModule<StoryModule>();
            storyModule.Start(duelType, difficulty, stageID, deckModule.CurrentDeckIndex, () => success(), onFailed);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateDuel(SpecialMissionData smData)
        {
            // Difficulty for a special mission is looked up from its ID. Campaign stages below
            // always use Normal.
            var difficulty = SpecialMissionDataManager.GetStageDifficultyByID(smData.ID);

            // Deferred until StoryModule reports success, so the duel is only built after the
            // session has started.
            Action success = delegate
            {
                CreateScriptedDuel(DuelParameter.DuelType.SpecialMission, smData);
            };

            CreateStoryDuel(DuelParameter.DuelType.SpecialMission, difficulty, smData.ID, success);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateDuel(CampaignStageData csData)
        {
            var difficulty = StageDifficulty.Normal;

            Action success = delegate
            {
                CreateScriptedDuel(DuelParameter.DuelType.CampaignStage, csData);
            };

            CreateStoryDuel(DuelParameter.DuelType.CampaignStage, difficulty, csData.ID, success);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateDuel(EventModeStageData eventModeStageData)
        {
            // Event-mode stages are started through EventModeModule, not StoryModule. On success
            // they are built as OriginalStory scripted duels, and the failure callback does
            // nothing.
            var eventModeModule = GameSystem.FindModule<EventModeModule>();
            var deckModule = GameSystem.FindModule<DeckModule>();

            eventModeModule.Start(eventModeStageData.ID, deckModule.CurrentDeckIndex, () => CreateScriptedDuel(DuelParameter.DuelType.OriginalStory, eventModeStageData),
                () =>
                {

                });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateDuel(OperationData opData)
        {
            // Operation stages start as a Trial story session and then go through
            // CreateChallengeDuel, not CreateScriptedDuel.
            var onSuccess = new Action(() =>
            {
                CreateChallengeDuel(opData);
            });

            CreateStoryDuel(DuelParameter.DuelType.Trial, StageDifficulty.Normal, opData.ID, onSuccess);
        }

        /// <summary>
        /// Roguelike stages skip any session start call and build the scripted duel immediately.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateDuel(RoguelikeStageData roguelikeStageData)
        {
            CreateScriptedDuel(DuelParameter.DuelType.Roguelike, roguelikeStageData);
        }

        /// <summary>
        /// Builds a Trial duel against a stored opponent, with the user always in slot Player1.
        /// When the AutoPVE config is on, the user's side is played by AI in Always mode. The
        /// opponent uses Challenge AI unless a non-empty OpponentAIMode config value overrides it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateChallengeDuel(OperationData opData)
        {
            DuelParameter.DuelType duelType;
            AIMode aiModePlayer0, aiModePlayer1;

            duelType = DuelParameter.DuelType.Trial;
            aiModePlayer0 = GameSystem.IsConfigOn("AutoPVE") ? AIMode.Always : AIMode.Disable;
            aiModePlayer1 = AIMode.Challenge;

            if (Melvezo.GameSystem.Config.Contain("OpponentAIMode"))
            {
                var configModeString = Melvezo.GameSystem.Config.Get("OpponentAIMode");
                if (!configModeString.IsNullOrEmpty())
                {
                    aiModePlayer1 = configModeString.ConvertConfigModeString();
                }
            }

            // Uses only the scripted deck from DeckModule. Unlike CreateScriptedDuel, this method
            // has no fallback if that deck is null.
            var deckInfo = GameSystem.FindModule<DeckModule>().ScriptedDeckInfo;

            var userLevelModule = GameSystem.FindModule<UserLevelDataModule>();

            // The opponent's deck and level are both looked up from OperationDataManager by
            // opData.UserName.
            var aiOppoDeck = OperationDataManager.GetDeckInfo(opData.UserName);

            // Despite its name, this constant is the HP base for both players. Each side is then
            // scaled by its own level and leader HP.
            var opponentLeaderDefault = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
            var playerALeaderData = LeaderDataRepository.Find(deckInfo.LeaderCard);
            var playerALeaderInfo = LeaderDataRepository.CreateLogicLeader(deckInfo.LeaderCard, playerALeaderData.DefaultHp, playerALeaderData.LeaderSkillUsable);
            var playerALife = DuelParameterFactory.GetPlayerHp(opponentLeaderDefault, userLevelModule.Level, playerALeaderInfo.DefaultLeaderHp);
            var playerBLeaderData = LeaderDataRepository.Find(aiOppoDeck.LeaderCard);
            var playerBLeaderInfo = LeaderDataRepository.CreateLogicLeader(aiOppoDeck.LeaderCard, playerBLeaderData.DefaultHp, playerBLeaderData.LeaderSkillUsable);
            var opponentLevel = OperationDataManager.GetOpponentLevel(opData.UserName);
            var playerBLife = DuelParameterFactory.GetPlayerHp(opponentLeaderDefault, opponentLevel, playerBLeaderInfo.DefaultLeaderHp);

            var commonConstantResourceValue = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out commonConstantResourceValue);

            // A stage value of 0 means "use the shared default". Any other value is used as it is.
            var player0Resource = opData.MyInitialResource != 0 ? opData.MyInitialResource : commonConstantResourceValue;
            var player1Resource = opData.OpponentInitialResource != 0 ? opData.OpponentInitialResource : commonConstantResourceValue;

            var duelParameter = DuelParameterFactory.Create(duelType, PlayerNo.Player1, new[] { playerALeaderInfo, playerBLeaderInfo }, new[] { playerALife, playerBLife }, new[] { deckInfo, aiOppoDeck }, new[] { aiModePlayer0, aiModePlayer1 }, new[] { AIDataRepository.GetAIScore(aiModePlayer0), AIDataRepository.GetAIScore(aiModePlayer1) }, 0, new[] { player0Resource, player1Resource }, opData.InitialFieldResource);
            duelParameter.stageID = opData.ID;

            // Read straight from ServerDataModule instead of through GetUserName, so there is no
            // "Player" fallback here.
            var name = GameSystem.FindModule<ServerDataModule>().UserName;

            var duelSceneParameter = new OperationDuelSceneParameter(name,opData.UserName,opData.ID);

            var switcher = new SwitchToDuel();
            switcher.DuelParameter = duelParameter;
            switcher.DuelSceneParameter = duelSceneParameter;
            switcher.Dispatch();
        }

        /// <summary>
        /// Builds an arena duel against another user's stored deck, with AI playing the opponent
        /// and the user always in slot Player1. When AutoPVE is on, the user's side uses Default AI
        /// here, where Trial uses Always and AI practice uses Challenge. The opponent defaults to
        /// Arena AI, and OpponentAIMode can override it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateDuel(ChallengeUserInfo arenaUser, ChallengeSeasonRecordRow myInfo)
        {
            var opponentDeck = arenaUser.deck;
            var opponentName = arenaUser.userName;
            var duelType = DuelParameter.DuelType.Challenge;
            var aiModePlayerA = GameSystem.IsConfigOn("AutoPVE") ? AIMode.Default : AIMode.Disable;
            var aiModePlayerB = AIMode.Arena;

            if (Melvezo.GameSystem.Config.Contain("OpponentAIMode"))
            {
                var configModeString = Melvezo.GameSystem.Config.Get("OpponentAIMode");
                if (!configModeString.IsNullOrEmpty())
                {
                    aiModePlayerB = configModeString.ConvertConfigModeString();
                }
            }

            var eventStorageParameter = new Melvezo.ToyModule.ZENMETIXTrackingEvent();
            eventStorageParameter.eventName = "PvE match start";
            eventStorageParameter.Dispatch();

            var deckModule = GameSystem.FindModule<DeckModule>();
            var userLevelModule = GameSystem.FindModule<UserLevelDataModule>();
            var defaultHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
            var myDeck = deckModule.CurrentDeckInfo;
            var leaderData = LeaderDataRepository.Find(myDeck.LeaderCard);
            var playerALeaderInfo = LeaderDataRepository.CreateLogicLeader(myDeck.LeaderCard, leaderData.DefaultHp, leaderData.LeaderSkillUsable);
            var playerAHp = DuelParameterFactory.GetPlayerHp(defaultHp, userLevelModule.Level, playerALeaderInfo.DefaultLeaderHp);
            // The opponent's HP scales from the same default by the arena user's own level.
            var oppoLeaderData = LeaderDataRepository.Find(opponentDeck.LeaderCard);
            var leaderInfo = LeaderDataRepository.CreateLogicLeader(opponentDeck.LeaderCard, oppoLeaderData.DefaultHp, oppoLeaderData.LeaderSkillUsable);
            var hp = DuelParameterFactory.GetPlayerHp(defaultHp, arenaUser.userLevel, leaderInfo.DefaultLeaderHp);
            var defaultResourceValue = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out defaultResourceValue);

            // If ArenaModule has no tier, the tier comes from the season record. If that record is
            // null, it comes from the Icon of the first tier entry. First throws if GetAllTierData
            // is empty.
            var myTier = GameSystem.FindModule<ArenaModule>().MyTier;
            if (myTier.IsNullOrEmpty())
            {
                var defaultTierIcon = AdvancedArenaDataRepository.GetAllTierData().First().Icon;
                myTier = myInfo != null ? myInfo.tier : defaultTierIcon;
            }

            // With no season record, the user's displayed score is 0. The opponent's score and
            // tier come straight from the arena user info.
            var myTierInfo = new ChallengeDuelSceneParameter.TierInfo { Score = myInfo == null ? 0 : myInfo.tierScore, Tier = myTier };
            var opponentTierInfo = new ChallengeDuelSceneParameter.TierInfo { Score = arenaUser.score, Tier = arenaUser.tier };
            var duelSceneParameter = new ChallengeDuelSceneParameter(GetUserName(), opponentName, myTierInfo, opponentTierInfo);

            // The arena duel is dispatched through SwitchToPvP, with no Duel object set. The
            // current deck is saved as the last Challenge deck only after the dispatch.
            var duelParameter = DuelParameterFactory.Create(duelType, PlayerNo.Player1, new[] { playerALeaderInfo, leaderInfo }, new[] { playerAHp, hp }, new[] { myDeck, opponentDeck }, new[] { aiModePlayerA, aiModePlayerB }, new[] { AIDataRepository.GetAIScore(aiModePlayerA), AIDataRepository.GetAIScore(aiModePlayerB) }, 0, new[] { defaultResourceValue, defaultResourceValue }, 2);

            var switcher = new SwitchToPvP();
            switcher.DuelParameter = duelParameter;
            switcher.DuelSceneParameter = duelSceneParameter;
            switcher.Dispatch();
            RecentDeckHandler.SaveCurrentDuel(myDeck, DuelParameter.DuelType.Challenge);
        }

        /// <summary>
        /// Asks the server to start AI practice with the current deck index. The duel is built only
        /// in the success callback, and the callback's result is not used. A failure only reaches
        /// OnLogicError, which writes a trace.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CreateDuel(bool isAtAIPractice)
        {
            var deckModule = GameSystem.FindModule<DeckModule>();
            var index = deckModule.CurrentDeckIndex;
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Story.StartAIPracticeAsync(index, result => CreateDuelInternal(isAtAIPractice), OnLogicError);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnLogicError(LogicError result)
        {
	        Trace.Error("AIPractice Start is Failed " + result.msg);
        }

        /// <summary>
        /// Builds the AI-practice duel once the server has agreed to it. The type is PVE, or
        /// ServerPVE when EnableServerPVE is on. This matters because CreateDuelModules and
        /// StartDuel treat the two types differently.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void CreateDuelInternal(bool isAtAIPractice)
        {
            var duelType = DuelParameter.DuelType.PVE;
            var enableServerPve = GameSystem.IsConfigOn("EnableServerPVE");
            if (enableServerPve)
            {
	            duelType = DuelParameter.DuelType.ServerPVE;
            }
            // When AutoPVE is on, the user's side uses Challenge AI. The opponent uses AIPractice
            // AI, and OpponentAIMode can override it.
            var aiModePlayer0 = GameSystem.IsConfigOn("AutoPVE") ? AIMode.Challenge : AIMode.Disable;
            var aiModePlayer1 = AIMode.AIPractice;

            if (Melvezo.GameSystem.Config.Contain("OpponentAIMode"))
            {
                var configModeString = Melvezo.GameSystem.Config.Get("OpponentAIMode");
                if (!configModeString.IsNullOrEmpty())
                {
                    aiModePlayer1 = configModeString.ConvertConfigModeString();
                }
            }
            var eventStorageParameter = new Melvezo.ToyModule.ZENMETIXTrackingEvent();
            eventStorageParameter.eventName = "PvE match start";
            eventStorageParameter.Dispatch();
            DuelSceneParameter duelSceneParameter;
            // The tutorial uses a scene parameter stored under the tutorial practice ID. A normal
            // practice duel uses an empty default one.
            if (isAtAIPractice)
            {
	            duelSceneParameter = DuelSceneParameterDataRepository.Get(JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID);
            }
            else
            {
	            duelSceneParameter = new DuelSceneParameter();
            }

            var userLevelModule = GameSystem.FindModule<UserLevelDataModule>();
            var deckModule = GameSystem.FindModule<DeckModule>();
            var deckInfo = deckModule.CurrentDeckInfo;
            var defaultHp = CommonConstants.GetOrDefault("LeaderHpDefault", 1000);
            var playerALeaderData = LeaderDataRepository.Find(deckInfo.LeaderCard);
            var playerALeaderInfo = LeaderDataRepository.CreateLogicLeader(deckInfo.LeaderCard, playerALeaderData.DefaultHp, playerALeaderData.LeaderSkillUsable);
            var playerALife = DuelParameterFactory.GetPlayerHp(defaultHp, userLevelModule.Level, playerALeaderInfo.DefaultLeaderHp);
            EvtaRel.Duel.Leader leaderInfo = null;
            DeckInfo opponentDeckInfo = null;
            int hp;
            // Both cases build the AI leader from the user's own leader card, with the bool flag
            // choosing the tutorial variant. A missing StarterDeck is only logged, and the null
            // deck still goes into the array.
            if (isAtAIPractice)
            {
                leaderInfo = AILeaderFactory.CreateAILeader(deckInfo.LeaderCard, true);
                opponentDeckInfo = InitialDeckDataRepository.Get("StarterDeck");
                if (opponentDeckInfo == null)
                {
                    Debug.LogError("StarterDeck is not available");
                }
                // The opponent's level has a floor of 5 for HP scaling. Example: a level-2 user
                // faces an opponent scaled as level 5, and a level-8 user faces one scaled as
                // level 8.
                hp = DuelParameterFactory.GetPlayerHp(defaultHp, Mathf.Max(userLevelModule.Level, 5), leaderInfo.DefaultLeaderHp);
            }
            else
            {
                leaderInfo = AILeaderFactory.CreateAILeader(deckInfo.LeaderCard, false);
                // Outside the tutorial, the opponent's deck is chosen by the AI leader's name.
                opponentDeckInfo = InitialDeckDataRepository.GetAIPracticeDeck(leaderInfo.Name);
                hp = DuelParameterFactory.GetPlayerHp(defaultHp, Mathf.Max(userLevelModule.Level, 5), leaderInfo.DefaultLeaderHp);
            }

            var defaultResourceValue = 1;
            CommonConstants.TryGetValue("InitialResourceDefault", out defaultResourceValue);
            var duelParameter = DuelParameterFactory.Create(duelType, PlayerNo.Player1, new[] { playerALeaderInfo, leaderInfo }, new[] { playerALife, hp }, new[] { deckInfo, opponentDeckInfo }, new[] { aiModePlayer0, aiModePlayer1 }, new[] { AIDataRepository.GetAIScore(aiModePlayer0), AIDataRepository.GetAIScore(aiModePlayer1) }, 0, new[] { defaultResourceValue, defaultResourceValue }, 2);

            var switcher = new SwitchToDuel();
            switcher.DuelParameter = duelParameter;
            switcher.DuelSceneParameter = duelSceneParameter;
            switcher.Dispatch();
        }

        /// <summary>
        /// Builds the module list for a duel type in three separate passes. First, exactly one mode
        /// module is added, and any type not listed throws ArgumentOutOfRangeException. Next,
        /// AIModule is added for types with an AI side. Then ObjectiveController is added for types
        /// that have objectives. TurnMarkerController is always added last.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<IModule> CreateDuelModules(DuelParameter.DuelType type)
        {
            var modules = new List<IModule>();
            switch (type)
            {
                case DuelParameter.DuelType.RandomPVP:
                    modules.Add(new RandomPvpModule());
                    break;

                case DuelParameter.DuelType.FriendPVP:
                    modules.Add(new FriendPvpModule());
                    break;

                case DuelParameter.DuelType.RankingPVP:
                    modules.Add(new RankingPVPModule());
                    break;

                case DuelParameter.DuelType.RankingPVE:
                    modules.Add(new RankingPVEModule());
                    break;

                case DuelParameter.DuelType.SpecialMission:
                case DuelParameter.DuelType.CampaignStage:
                case DuelParameter.DuelType.Trial:
                    modules.Add(new StoryDuelModule());
                    break;

                case DuelParameter.DuelType.OriginalStory:
                    modules.Add(new EventModeDuelModule());
                    break;

                case DuelParameter.DuelType.PVE:
                    modules.Add(new AIPracticeDuelModule());
                    break;

                case DuelParameter.DuelType.ServerPVE:
                    modules.Add(new ServerPveModule());
                    break;

                case DuelParameter.DuelType.Challenge:
                    modules.Add(new ArenaDuelModule());
                    break;

                case DuelParameter.DuelType.Roguelike:
                    modules.Add(new RoguelikeDuelModule());
                    break;

                case DuelParameter.DuelType.Replay:
                    modules.Add(new ObserverDuelModule());
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }

            // Example: CampaignStage yields StoryDuelModule, AIModule, ObjectiveController and
            // TurnMarkerController. RandomPVP yields only RandomPvpModule and
            // TurnMarkerController. Replay gets no AIModule.
            switch (type)
            {
                case DuelParameter.DuelType.PVE:
                case DuelParameter.DuelType.ServerPVE:
                case DuelParameter.DuelType.SpecialMission:
                case DuelParameter.DuelType.CampaignStage:
                case DuelParameter.DuelType.OriginalStory:
                case DuelParameter.DuelType.Trial:
                case DuelParameter.DuelType.Challenge:
                case DuelParameter.DuelType.Roguelike:
                case DuelParameter.DuelType.RankingPVE:
                    modules.Add(new AIModule());
                    break;
            }

            // RankingPVP gets objectives but no AI. PVE, ServerPVE and Roguelike get AI but no
            // objectives.
            switch (type)
            {
                case DuelParameter.DuelType.RankingPVP:
                case DuelParameter.DuelType.SpecialMission:
                case DuelParameter.DuelType.CampaignStage:
                case DuelParameter.DuelType.OriginalStory:
                case DuelParameter.DuelType.Trial:
                case DuelParameter.DuelType.Challenge:
                case DuelParameter.DuelType.RankingPVE:
                    modules.Add(new ObjectiveController(type));
                    break;
            }

            modules.Add(new TurnMarkerController());
            return modules;
        }

        /// <summary>
        /// Loads an already-built duel, such as one deserialized from the server, into DuelModule
        /// and starts the scene. A null duel is only logged and still reaches RecoverDuel. Reading
        /// AIModes[0] and [1] assumes the two-slot arrays built above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitDuel(DuelParameter duelParameter, DuelSceneParameter duelSceneParameter, Duel duel)
        {
	        if (duel == null)
	        {
		        Debug.LogError("Duel == null");
	        }

	        Debug.Log("P1 : " + duelParameter.AIModes[0].ToString() + ", P2 : " + duelParameter.AIModes[1].ToString());
            var duelModule = GameSystem.FindModule<DuelModule>();
	        duelModule.RecoverDuel(duel);

            // Observe data is saved only when the SaveObserveData config is on.
            if (GameSystem.Config.GetBool("SaveObserveData"))
            {
	            GameSystem.FindModule<ObserveDataModule>().SetDuelParameter(duelParameter);
            }

            // The scene starts from the user's slot in the parameter object, not from the duel's
            // own MyPlayerNo.
            var duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
            duelSceneMainModule.StartDuel(duelParameter.MyPlayerNo, duelSceneParameter);
        }

        /// <summary>
        /// Creates a new duel from the parameter object and, when DuelModule is a
        /// ScenarioDuelModule, attaches a scenario and dialogues read by stage ID. The second
        /// JsonParse argument depends on the type: mission number, chapter number, event stage
        /// number, roguelike stage number, or 0 for the tutorial. Types without a case leave
        /// Scenario unset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
	    public static void InitDuel(DuelParameter duelParameter, DuelSceneParameter duelSceneParameter)
        {
                Debug.Log("P1 : " + duelParameter.AIModes[0].ToString() + ", P2 : " + duelParameter.AIModes[1].ToString());
		        var duelModule = GameSystem.FindModule<DuelModule>();
                duelModule.CreateDuel(duelParameter);
			    var scenarioModule = duelModule as ScenarioDuelModule;
			    if (scenarioModule != null)
                {
                    var duel = duelModule.Duel;
                    Dictionary<string, string> dialoguesDataSource;
                    Scenario scenario;
                    switch (duel.DuelType)
                    {
                        case DuelParameter.DuelType.SpecialMission:
                        {
                            dialoguesDataSource = DialougeFactory.DialoguesJsonParse(duel.StageID);
                            var stageMissionData = SpecialMissionDataManager.GetMissionDataByID(duel.StageID);
                            scenario = StageScenarioFactory.JsonParse(duel.StageID, stageMissionData.Number, duel.MyPlayerNo);
                            scenarioModule.Scenario = scenario;
                            duel.Dialogues = dialoguesDataSource;
                            break;
                        }
                        case DuelParameter.DuelType.CampaignStage:
                        {
                            dialoguesDataSource = DialougeFactory.DialoguesJsonParse(duel.StageID);
                            var chapterNum = CampaignStageDataManager.GetChapterNumByStageID(duel.StageID);
                            scenario = StageScenarioFactory.JsonParse(duel.StageID, chapterNum, duel.MyPlayerNo);
                            scenarioModule.Scenario = scenario;
                            duel.Dialogues = dialoguesDataSource;
                            break;
                        }
                        case DuelParameter.DuelType.PVE:
                            {
                            // PVE gets the tutorial scenario only when the ScenarioAiPractice
                            // feature value is 0 and the opponent leader passes IsSHIELDHumanoid.
                            // StartDuel checks the same two conditions before it calls
                            // StartScenario.
                            if (Melvezo.FeatureMatrix.Get("ScenarioAiPractice") == 0)
                            {
                                var isSHIELDHumanoid = AILeaderFactory.IsSHIELDHumanoid(duel.OpponentPlayer.Leader);
                                if (isSHIELDHumanoid)
                                {
                                    var tutorialStageId = JoinBattleLineModule.TUTORIAL_AI_PRACTICE_ID;
                                    dialoguesDataSource = DialougeFactory.DialoguesJsonParse(tutorialStageId);
                                    scenario = StageScenarioFactory.JsonParse(tutorialStageId, 0, duel.MyPlayerNo);
                                    scenarioModule.Scenario = scenario;
                                    duel.Dialogues = dialoguesDataSource;
                                }
                            }
                            break;
                            }
                        case DuelParameter.DuelType.OriginalStory:
                        {
                            dialoguesDataSource = DialougeFactory.DialoguesJsonParse(duel.StageID);
                            var currentEventModeStageData = EventModeDataRepository.GetStageData(duel.StageID);
                            scenario = StageScenarioFactory.JsonParse(duel.StageID, currentEventModeStageData.Number, duel.MyPlayerNo);
                            scenarioModule.Scenario = scenario;
                            duel.Dialogues = dialoguesDataSource;
                            break;
                        }
                    case DuelParameter.DuelType.Roguelike:
                        {
                            dialoguesDataSource = DialougeFactory.DialoguesJsonParse(duel.StageID);
                            var stageData = RoguelikeDataRepository.GetStageData(duel.StageID);
                            scenario = StageScenarioFactory.JsonParse(duel.StageID, stageData.Number, duel.MyPlayerNo);
                            scenarioModule.Scenario = scenario;
                            duel.Dialogues = dialoguesDataSource;
                            break;
                        }
                    }
                }

                // As in the other overload, observe data is saved only when the SaveObserveData
                // config is on.
                if (GameSystem.Config.GetBool("SaveObserveData"))
                {
	                GameSystem.FindModule<ObserveDataModule>().SetDuelParameter(duelParameter);
                }

                var duelSceneMainModule = GameSystem.FindModule<DuelSceneMainModule>();
                duelSceneMainModule.StartDuel(duelParameter.MyPlayerNo, duelSceneParameter);
        }

        /// <summary>
        /// Runs the attached scenario and then starts play for every scenario type except
        /// CampaignStage, which this method leaves unstarted. The module must be a
        /// ScenarioDuelModule, because the as cast yields null otherwise and ProcessScenario would
        /// then throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void StartScenario(DuelModule duelMain)
        {
            var eventModeDuelModule = duelMain as ScenarioDuelModule;
            eventModeDuelModule.ProcessScenario();
            if (duelMain.Duel.DuelType != DuelParameter.DuelType.CampaignStage)
            {
                duelMain.StartDuel();
            }
        }

        /// <summary>
        /// Begins play once the duel exists, routing by duel type. With no DuelModule it logs a
        /// warning and returns. Types with no case, such as Replay, do nothing here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void StartDuel()
        {
            var duelMain = GameSystem.FindModule<DuelModule>();
            if (duelMain == null)
            {
	            UnityEngine.Debug.LogWarning("StartDuel.DuelModule is null");
                return;
            }

            var duel = duelMain.Duel;
            var type = duel.DuelType;
            switch (type)
            {
                case DuelParameter.DuelType.RandomPVP:      duelMain.StartDuel(); break;
                case DuelParameter.DuelType.FriendPVP:      duelMain.StartDuel(); break;
                case DuelParameter.DuelType.RankingPVP:     duelMain.StartDuel(); break;

                // PVE uses the scenario path only under the same feature-flag and leader check
                // that InitDuel used to attach a scenario. Every PVE path adds DisableKO when
                // BattleTestMode is on, and AddIfNotExist keeps repeated calls from adding a
                // duplicate flag.
                case DuelParameter.DuelType.PVE:
                    if (Melvezo.FeatureMatrix.Get("ScenarioAiPractice") == 0)
                    {
                        var isSHIELDHumanoid = AILeaderFactory.IsSHIELDHumanoid(duel.OpponentPlayer.Leader);
                        if (isSHIELDHumanoid)
                        {
                            if (Melvezo.GameSystem.Config.GetBool("BattleTestMode"))
                            {
                                Melvezo.ListExtMethod.AddIfNotExist<DuelFlag>(duelMain.Duel.Flags, DuelFlag.DisableKO);
                            }
                            StartScenario(duelMain);
                        }
                        else
                        {
                            if (Melvezo.GameSystem.Config.GetBool("BattleTestMode"))
                            {
                                Melvezo.ListExtMethod.AddIfNotExist<DuelFlag>(duelMain.Duel.Flags, DuelFlag.DisableKO);
                            }
                            duelMain.StartDuel();
                        }
                    }
                    else
                    {
                        if (Melvezo.GameSystem.Config.GetBool("BattleTestMode"))
                        {
                            Melvezo.ListExtMethod.AddIfNotExist<DuelFlag>(duelMain.Duel.Flags, DuelFlag.DisableKO);
                        }
                        duelMain.StartDuel();
                    }
                    break;

                // These AI-opponent types honour BattleTestMode by adding DisableKO before play
                // starts.
                case DuelParameter.DuelType.Trial:
                case DuelParameter.DuelType.Challenge:
                case DuelParameter.DuelType.RankingPVE:
                    if (Melvezo.GameSystem.Config.GetBool("BattleTestMode"))
                    {
                        Melvezo.ListExtMethod.AddIfNotExist<DuelFlag>(duelMain.Duel.Flags, DuelFlag.DisableKO);
                    }
                    duelMain.StartDuel();
                    break;

                // ServerPVE starts directly, without the BattleTestMode DisableKO flag.
                case DuelParameter.DuelType.ServerPVE:
	                duelMain.StartDuel();
	                break;

                // Stage-driven types always go through StartScenario and never get the DisableKO
                // test flag. Of these, CampaignStage is the only one whose play is not started
                // there.
                case DuelParameter.DuelType.SpecialMission:
                case DuelParameter.DuelType.CampaignStage:
                case DuelParameter.DuelType.OriginalStory:
                case DuelParameter.DuelType.Roguelike:
	                StartScenario(duelMain);
	                break;
            }
        }
    }
}
