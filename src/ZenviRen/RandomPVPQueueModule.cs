/*
 * Runs the client side of a random PVP matchmaking queue over the InstantPVP RPC handler and
 * tracks progress in a small state machine. StartWait joins the queue with the current deck, a
 * found-match message sends a confirm, and a start message builds the duel. Self-cancel, opponent
 * cancel and opponent reject reset the state and switch to the main menu. An opponent concession
 * reports a finished duel and rejoins the queue. The back button's scene translation is locked on
 * a found match and unlocked on the start, opponent-cancel, reject and successful self-cancel
 * paths.
 */
using System;
using Melvezo;
using ZenviRen.UI;
using ZenviRen.DuelScene;
using ZenviRen.Protocol;
using EvtaRel.Duel;
using MVTCG.Network;

namespace ZenviRen
{
    internal class RandomPVPQueueModule : QueueModuleBase
    {
        /// <summary>
        /// Supplies the deck index sent with each wait request.
        /// </summary>
        [Melvezo.Injection]
        private DeckModule deckModule;

        /// <summary>
        /// Guards against duplicate requests: StartWait throws if the state is already Wait,
        /// OnFound throws if it is already Confirm and skips while Canceling, and Cancel proceeds
        /// only from Wait.
        /// </summary>
        private MatchState matchState;

        private static readonly string pvpVersion = "1";

        /// <summary>
        /// Registers a history entry whose back action is Cancel, so backing out withdraws from the
        /// queue, but only while in the Wait state.
        /// </summary>
        public override void OnRegistered()
        {
            new UIHistoryModule.PushHistory
            {
                Name = "Battle",
                NameKey = "Text/UIHistory/UIHistoryData/Name/Battle",
                IsHideBackButton = true,
                OnBack = Cancel
            }.Dispatch();
        }

        [Melvezo.Handler]
        private void OpponentConceded(ZenviRen.PVPOpponentConcededMessage msg)
        {
            UnityEngine.Debug.Log("InstantPVP OpponentConceded");
            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
            SilvervineRPC.InstantPVPHandler instantPVP = rpcModule.InstantPVP;
            // Reports the finished duel. On success the state is reset to None before rejoining,
            // because StartWait throws if it is still Wait. A failure is only logged and the state
            // is left as it was.
            DuelFinishRecord record = DuelEx.CreateFinishRecord(null);
            instantPVP.FinishDuelAsync(record, delegate (InstantPVP_FinishDuel.Ret result)
            {
                matchState = MatchState.None;
                StartWait();
            }, delegate (LogicError result)
            {
                Melvezo.Trace.Error("FinishDuelAsync is Failed:" + result.msg);
            });
        }

        [Melvezo.Handler]
        private void OnFound(ZenviRen.PVPMatchFoundMessage message)
        {
            UnityEngine.Debug.Log("InstantPVP Found(" + matchState + ")");
            // The lock is applied before the state checks, so it stays on even when a pending
            // cancel skips the confirm.
            new UIHistoryModule.SetBackButton
            {
                LockSceneTranslate = true
            }.Dispatch();
            if (matchState == MatchState.Confirm)
            {
                throw new Exception("이미 Confirm 상태 입니다.");
            }
            if (matchState == MatchState.Canceling)
            {
                UnityEngine.Debug.Log("InstantPVP Canceling : Can't Confirm");
                return;
            }
            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
            SilvervineRPC.InstantPVPHandler instantPVP = rpcModule.InstantPVP;
            instantPVP.ConfirmAsync(delegate (InstantPVP_Confirm.Ret result)
            {
                UnityEngine.Debug.Log("InstantPVP Confirmed");
            }, delegate (LogicError result)
            {
                Melvezo.Trace.Error("ConfirmAsync is Failed:" + result.msg);
            });
            // Set as soon as the request is sent rather than in the callback, so a repeated found
            // message throws even before the server answers.
            matchState = MatchState.Confirm;
        }

        [Melvezo.Handler]
        private void OnCancel(ZenviRen.PVPMatchCancelMessage message)
        {
            UnityEngine.Debug.Log("InstantPVP Cancel(" + matchState + ")");
            // Unlike the opponent-cancel and reject handlers, this leaves the back-button lock as
            // it is.
            matchState = MatchState.None;
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        [Melvezo.Handler]
        private void OnCancel(ZenviRen.PVPMatchOpponentCancelMessage message)
        {
            UnityEngine.Debug.Log("InstantPVP OpponentCancel(" + matchState + ")");
            new UIHistoryModule.SetBackButton
            {
                LockSceneTranslate = false
            }.Dispatch();
            matchState = MatchState.None;
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        [Melvezo.Handler]
        private void OnStart(ZenviRen.PVPMatchStartMessage message)
        {
            UnityEngine.Debug.Log("InstantPVP Start(" + matchState + ")");
            new UIHistoryModule.SetBackButton
            {
                LockSceneTranslate = false
            }.Dispatch();
            // The duel is built from the server's room info and serialized duel, and the
            // back-button unlock is dispatched both before and after it.
            DuelFactory.CreatePvpDuel(DuelParameter.DuelType.RandomPVP, message.RoomInfo, message.SerializedDuel);
            matchState = MatchState.None;
            new UIHistoryModule.SetBackButton
            {
                LockSceneTranslate = false
            }.Dispatch();
        }

        [Melvezo.Handler]
        private void OnOpponentRejectMessage(ZenviRen.PVPMatchOpponentRejectMessage msg)
        {
            UnityEngine.Debug.Log("InstantPVP OpponentReject(" + matchState + ")");
            new UIHistoryModule.SetBackButton
            {
                LockSceneTranslate = false
            }.Dispatch();
            matchState = MatchState.None;
            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
        }

        public override void StartWait()
        {
            UnityEngine.Debug.Log("StartWait()");
            if (matchState == MatchState.Wait)
            {
                throw new Exception("이미 Wait 상태 입니다.");
            }
            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
            SilvervineRPC.InstantPVPHandler instantPVP = rpcModule.InstantPVP;
            // The state becomes Wait right after the request is issued. A failed wait is only
            // logged, so the state stays Wait and a second StartWait would throw.
            int currentDeckIndex = deckModule.CurrentDeckIndex;
            instantPVP.WaitAsync(currentDeckIndex, pvpVersion, delegate (InstantPVP_Wait.Ret result)
            {
            }, delegate (LogicError result)
            {
                Melvezo.Trace.Error("WaitAsync is Failed:" + result.msg);
            });
            matchState = MatchState.Wait;
        }

        public override void Cancel()
        {
            UnityEngine.Debug.Log("Cancel()");
            if (matchState != MatchState.Wait)
            {
                UnityEngine.Debug.Log("matchState != MatchState.Wait");
                return;
            }
            // Marking Canceling before the request makes a found message that arrives in the
            // meantime skip its confirm.
            matchState = MatchState.Canceling;
            RPCModule rpcModule = GameSystem.FindModule<RPCModule>();
            SilvervineRPC.InstantPVPHandler instantPVP = rpcModule.InstantPVP;
            instantPVP.CancelAsync(delegate (InstantPVP_Cancel.Ret result)
            {
                UnityEngine.Debug.Log("InstantPVP Cancel SUCCESS");
                new UIHistoryModule.SetBackButton
                {
                    LockSceneTranslate = false
                }.Dispatch();
                new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
            }, delegate (LogicError result)
            {
                // A failed cancel restores Wait so Cancel can be tried again.
                matchState = MatchState.Wait;
                UnityEngine.Debug.Log("InstantPVP Cancel FAILED : " + result.msg);
            });
        }

        private enum MatchState
        {
            None = 0,
            Wait = 1,
            Confirm = 2,
            Accept = 3,
            Start = 4,
            Canceling = 5
        }
    }
}
