/*
 * Offers the player a choice to resume or abandon an interrupted duel, either one saved locally as
 * a snapshot or one held on the server in a PVP room. The two Show methods open a confirm/cancel
 * dialogue. Confirming loads the duel: locally from the snapshot, or by fetching the serialized
 * duel from the server, rebuilding it and dispatching a switch to the recover-duel state.
 * Cancelling discards it: the snapshot is deleted, or the server duel is conceded and its finish
 * reported for the room's duel type. Server steps are chained callbacks, so each later request
 * runs only after the previous one answers.
 */
using System;
using System.Runtime.CompilerServices;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Scenario;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using ZenviRen.DuelScene;
using static ZenviRen.Protocol.SilvervineRPC;
using ZenviRen.Protocol;
using ZenviRen.Data;
using ZenviRen.UI.Modal;
using DG.Tweening;

using EvtaRel;
using MVTCG.Network;
using ToyModule = Melvezo.ToyModule;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    /// <summary>
    /// Holds no state; each handler looks up the modules it needs through GameSystem.FindModule
    /// when it runs.
    /// </summary>
    static class ResumeDuel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowResumeLocalDuelModal()
        {
            var desc = LocalizationDataRepository.TranslateText("Text/StartScene/Root/LoadSuspendDuelCanvas/Window/Title/54A1D738");
            // Confirm resumes from the local snapshot; cancel discards it and returns to the main
            // menu.
            var openMessage = new ModalModule.OpenDialogueMessage
            {
                Description = desc,
                ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel"),
                OnConfirmAction = OnLoadLocalDuel,
                OnCancelAction = OnCancleLocalDuel
            };
            openMessage.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowResumeServerDuelModal()
        {
            var description = string.Empty;
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // The dialogue text depends on the room's duel type, so the dialogue is built only
            // inside the success callback. Challenge rooms get the same text as the local resume
            // dialogue, and other types get a different description. If the room info cannot be
            // fetched, no dialogue is shown and the game goes straight to the main menu.
            rpc.PVPRoom.GetPVPRoomBasicInfoAsync(result =>
            {
                if (result.roomInfo.duelType == DuelType.Challenge)
                    description = LocalizationDataRepository.TranslateText("Text/StartScene/Root/LoadSuspendDuelCanvas/Window/Title/54A1D738");
                else
                    description = LocalizationDataRepository.TranslateText("Text/StartScene/Root/LoadSuspendDuelCanvas/Window/Description/22930BBE");
                var openMessage = new ModalModule.OpenDialogueMessage
                {
                    Description = description,
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                };
                openMessage.OnCancelAction = () => { OnCancelServerDuel(); };
                openMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");
                openMessage.OnConfirmAction = () => { OnLoadServerDuel(); };
                openMessage.Dispatch();
            }, result =>
            {
                SwitchToMainMenu();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SwitchToMainMenu()
        {
            // Shared exit for the cancel paths and for room-info failure; the placement request is
            // dispatched before the state switch.
            new ToyModule.CreateTapjoyPlacement {placementID = "EnterLobby1"}.Dispatch();
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnCancleLocalDuel()
        {
            // For a special-mission snapshot, the story module is also told about the cancel,
            // using the difficulty looked up from the snapshot's stage ID; its callbacks only log
            // a failure. An exception while reading the snapshot or cancelling still deletes the
            // snapshot, and the menu switch runs either way.
            try
            {
                var duel = DuelSnapshot.GetDuel();
                if (duel.DuelType == DuelParameter.DuelType.SpecialMission)
                {
                    var stageDifficulty = SpecialMissionDataManager.GetStageDifficultyByID(duel.StageID);
                    Melvezo.GameSystem.FindModule<StoryModule>().Cancel(DuelParameter.DuelType.SpecialMission, stageDifficulty, null, 
                        () => { }, () => { Trace.Error("StoryModule.CancelStory() is Failed"); });
                }
                DuelSnapshot.DeleteData();
            }
            catch (Exception)
            {
                DuelSnapshot.DeleteData();
            }
            SwitchToMainMenu();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnCancelServerDuel()
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();

            // The duel is fetched and rebuilt before conceding because FinishServerDuel needs the
            // duel object to build its finish record.
            rpc.PVPRoom.ResumeDuelAsync(result =>
            {
                var duel = DeserializeServerDuel(result.serializedDuel, ZenviRen.Data.DB.CardDataRepository, ZenviRen.Data.DB.TriggerDataRepository, new CardLevelEnhanceTable(CardLevelEnhanceDataRepository.EnhanceTable));
                rpc.PVPRoom.ConcedeAsync(concedeResult =>
                {
                    FinishServerDuel(duel);
                    SwitchToMainMenu();
                }, concedeResult =>
                {
                    // A concede failure with the message ALREADY_FINISHED skips reporting the
                    // finish. Any other concede failure still reports it, the same as success.
                    if (concedeResult.msg == "ALREADY_FINISHED")
                    {
                        SwitchToMainMenu();
                        return;
                    }

                    FinishServerDuel(duel);
                    SwitchToMainMenu();
                });
            }, result =>
            {
                // If the duel cannot be fetched, nothing is conceded or reported; the error is
                // logged and the menu opens.
                Trace.Error("ResumeDuelAsync is Failed:" + result.msg);
                SwitchToMainMenu();
            });

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void FinishServerDuel(Duel duel)
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();

            // The room type decides which service receives the finish. Each call's success
            // callback does nothing and failures are only logged. Types not listed in the switch
            // send nothing.
            rpc.PVPRoom.GetPVPRoomBasicInfoAsync(result =>
            {
                switch (result.roomInfo.duelType)
                {
                    case DuelType.Instant:
                        var record = DuelEx.CreateFinishRecord(duel);
                        rpc.InstantPVP.FinishDuelAsync(record, res =>
                        {
                            return;
                        }, res =>
                        {
                            Trace.Error("FinishDuelAsync is Failed:" + res.msg);
                        });
                        break;
                    case DuelType.Friend:
                        // Friend rooms report the finish without sending a record.
                        rpc.FriendPVP.FinishDuelAsync(res =>
                        {
                            return;
                        }, res =>
                        {
                            Trace.Error("FinishDuelAsync is Failed:" + res.msg);
                        });
                        break;
                    case DuelType.Ranking:
                    case DuelType.RankingAI:
                        var rankArenaModule = Melvezo.GameSystem.FindModule<RankingArenaModule>();
                        // Ranked rooms report to the arena service when the ranking module says
                        // the player is in the last tier, otherwise to ranked PVP; both build the
                        // record the same way.
                        if (rankArenaModule.IsLastTier())
                        {
                            var arenaRecord = DuelEx.CreateFinishRecord(duel);
                            rpc.RankingArena.FinishDuelAsync(arenaRecord, res =>
                            {
                                return;
                            }, res =>
                            {
                                Trace.Error("FinishDuelAsync is Failed:" + res.msg);
                            });
                        }
                        else
                        {
                            var rankRecord = DuelEx.CreateFinishRecord(duel);
                            rpc.RankingPVP.FinishDuelAsync(rankRecord, res =>
                            {
                                return;
                            }, res =>
                            {
                                Trace.Error("FinishDuelAsync is Failed:" + res.msg);
                            });
                        }
                        break;
                    case DuelType.Challenge:
                        var challengeRecord = DuelEx.CreateFinishRecord(duel);
                        // Challenge duels report an Advanced challenge with a Concede result; this
                        // method is reached only from the cancel path.
                        rpc.Challenge.FinishDuelAsync(ChallengeType.Advanced, PVPResult.Concede, challengeRecord, res =>
                        {
                            return;
                        }, res =>
                        {
                            Trace.Error("FinishDuelAsync is Failed:" + res.msg);
                        });
                        break;
                }
            }, result =>
            {
                Trace.Error("GetPVPRoomBasicInfoAsync is Failed:" + result.msg);
            });
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnLoadLocalDuel()
        {
            DuelSnapshot.LoadJsonDuel();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void OnLoadServerDuel()
        {
            var rpc = Melvezo.GameSystem.FindModule<RPCModule>();
            // On success, the player's arena info is read before the duel is rebuilt with the
            // current user ID, which decides which side of the room is this player. On failure,
            // the duel is abandoned through the cancel path, which fetches it once more and
            // concedes.
            rpc.PVPRoom.ResumeDuelAsync(result =>
            {
                var arenaModule = Melvezo.GameSystem.FindModule<ArenaModule>();
                arenaModule.ReadMyInfo();

                var userInfo = Melvezo.GameSystem.FindModule<ServerDataModule>();
                ResumeServerDuel(result.serializedDuel, result.roomInfo, userInfo.UserId);

            }, result =>
            {
                OnCancelServerDuel();

                Trace.Error("ResumeDuelAsync is Failed:" + result.msg);
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RecoverDuel(Duel duel, DuelSceneParameter dsParameter, Scenario scenario)
        {
            // The duel module is restored first, then the scene for the side given by
            // duel.MyPlayerNo.
            var duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
            duelModule.RecoverDuel(duel);

            var duelSceneModule = Melvezo.GameSystem.FindModule<DuelSceneMainModule>();
            duelSceneModule.RecoverDuel(duel.MyPlayerNo, dsParameter, scenario);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Duel DeserializeServerDuel(string json, ICardFactory cardFactory, TriggerTable triggerTable, CardLevelEnhanceTable enhanceTable)
        {
            DuelSnapshot.LoadAOTSettiing();

            // Type names in the JSON pick the concrete classes, and shared objects are restored by
            // reference, so polymorphic duel state and repeated references come back as one object
            // graph. The binder maps the written type names to types.
            var setting = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.All,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                SerializationBinder = new Duel.DuelSerializationBinder(),
            };

            // Rewrites assembly names inside embedded type names so they resolve to
            // Assembly-CSharp; for example "X, EvtaRel" becomes "X, Assembly-CSharp". Both the
            // bracket and quote endings are replaced because type names appear inside generic
            // argument brackets as well as at the end of a string.
            json = json.Replace("EvtaRel]", "Assembly-CSharp]");
            json = json.Replace("EvtaRel\"", "Assembly-CSharp\"");
            json = json.Replace("Melvezo.Core\"", "Assembly-CSharp\"");

            var duel = JsonConvert.DeserializeObject(json, setting) as Duel;

            // The factory and tables are attached after reading; the character loop below needs
            // the factory.
            duel.CardFactory = cardFactory;
            duel.TriggerTable = triggerTable;
            duel.CardEnhanceTable = enhanceTable;


            // Each battlefield character gets its card data looked up by the name in its card
            // description, then the description itself is set on it.
            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                string cardName = duel.FindCardDesc(character.CardId).Name;
                var cardData = cardFactory.GetCardData(cardName);

                character.CardData = cardData;
                character.SetCardDesc(duel.FindCardDesc(character.CardId));
            });

            return duel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ResumeServerDuel(string serializedDuel, PVPRoomInfo roomInfo, long id)
        {
            Duel duel = DeserializeServerDuel(serializedDuel, ZenviRen.Data.DB.CardDataRepository, ZenviRen.Data.DB.TriggerDataRepository, new CardLevelEnhanceTable(CardLevelEnhanceDataRepository.EnhanceTable));
            string myName = null;
            string opponentName = null;
            PVPUserInfo myInfo = null;
            DuelSceneParameter dsParameter = null;

            // The room lists two players; the one whose ID matches the current user is this
            // player. Only when that is player B is MyPlayerNo set to Player2; for player A the
            // deserialized value is kept.
            if (roomInfo.playerA.userId == id)
            {
                myName = roomInfo.playerA.userName;
                myInfo = roomInfo.playerA;
                opponentName = roomInfo.playerB.userName;
            }
            else
            {
                myName = roomInfo.playerB.userName;
                myInfo = roomInfo.playerB;
                opponentName = roomInfo.playerA.userName;

                duel.MyPlayerNo = PlayerNo.Player2;
            }

            // Challenge duels use the plain scene parameter with 0 as the third argument; other
            // types get the PVP variant carrying the room info.
            if (duel.DuelType == DuelParameter.DuelType.Challenge)
            {
                dsParameter = new DuelSceneParameter(myName, opponentName, 0);
            }
            else
            {
                dsParameter = new PVPDuelSceneParameter(myName, opponentName, roomInfo);
            }

            if (duel.DuelType == DuelParameter.DuelType.RankingPVP || duel.DuelType == DuelParameter.DuelType.RankingPVE)
            {
                // Ranked duels pick a battlefield background from the player's tier. A missing
                // record searches with an empty tier, and if no tier data is found the image is
                // left unset.
                var tier = myInfo.record == null ? string.Empty : myInfo.record.tier;
                var data = PVPTierDataRepository.Find(tier);
                if(data != null)
                {
                    dsParameter.BattlefieldImage = data.BattlefieldBackground;
                }
            }

            // The rebuilt duel and scene parameters travel with the state switch rather than being
            // recovered here directly.
            new MVStateModule.SwitchToRecoverDuel()
            {
                Duel = duel,
                DuelSceneParameter = dsParameter
            }.Dispatch();
        }

    }
}
