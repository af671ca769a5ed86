/*
 * Runs the client side of a ranked PVP matchmaking queue. A chore enters the queue with the
 * current deck, and server messages then move it through found, confirm, start or cancel. Every
 * server call goes to either the RankingArena or the RankingPVP RPC service, chosen again on each
 * call by whether the last season's data is the last tier. The isWaiting, isConfirmed and
 * isCanceling flags are shared by the public calls and the message handlers, and they decide which
 * of them may proceed. Outcomes end in a duel created from the start message or in a switch to the
 * RankStandby state.
 */
using System.Collections;
using ZenviRen.DuelScene;

using Melvezo;

using MVTCG.Network;
using EvtaRel.Duel;
using System;

using ZenviRen.Protocol;
using ZenviRen.UI;

using static ZenviRen.Protocol.SilvervineRPC;
using static ZenviRen.Data.DB;

namespace ZenviRen
{
    class RankQueuePVPModule : QueueModuleBase
    {
        [Injection]
        private RankingManagerModule rankManagerModule;
        /// <summary>
        /// Optional callbacks passed to Wait; each handler copies one, clears both fields, then
        /// invokes the copy, so a callback fires at most once per Wait.
        /// </summary>
        System.Action foundCallback;
        System.Action cancelCallback;
        /// <summary>
        /// Set by Wait to block a second Wait; cleared by Cancel and by the found, cancel and
        /// opponent-cancel handlers.
        /// </summary>
        bool isWaiting;
        /// <summary>
        /// Set by Confirm; while true, a second Confirm throws and Cancel only logs and returns.
        /// </summary>
        bool isConfirmed;
        /// <summary>
        /// Cleared only by a failed cancel reply or the next Wait, so after a successful cancel
        /// Confirm keeps returning early until Wait runs again.
        /// </summary>
        bool isCanceling;
        /// <summary>
        /// Created once at registration; StartWait checks IsExecuting so the chore never runs twice
        /// at once.
        /// </summary>
        Chore entryRankMatchChore;

        /// <summary>
        /// Carries the WaitAsync reply back to the waiting chore; FailReason holds the server's msg
        /// on failure and null on success.
        /// </summary>
        public class RankWaitResult : MessageBase
        {
            public bool Success;
            public string FailReason;
        }

        /// <summary>
        /// Pushes a UI history entry whose back action is Cancel, so going back from the screen
        /// cancels the queue, then builds the entry chore.
        /// </summary>
        public override void OnRegistered()
        {
            //주의!!
            //PVP매칭에서 잘못UI이동이 일어날 경우 무조건 매칭이 종료됩니다.
            UIHistoryModule.PushHistory pushData = new UIHistoryModule.PushHistory();
            pushData.Name = "Rank";
            pushData.NameKey = "Text/UIHistory/UIHistoryData/Name/Rank";
            pushData.OnBack = Cancel;
            pushData.Dispatch();
            this.entryRankMatchChore = Chore.Create(EntryRankMatchChore);
        }

        public override void StartWait()
        {
            if (this.entryRankMatchChore.IsExecuting == true)
            {
                return;
            }
            this.entryRankMatchChore.Execute();
        }

        /// <summary>
        /// Refused once confirmed or while a cancel is already in flight; otherwise drops
        /// callbacks, resets the flags and requests a cancel, and only a successful reply unlocks
        /// the back button and returns to RankStandby.
        /// </summary>
        public override void Cancel()
        {
            if (this.isConfirmed == true)
            {
                UnityEngine.Debug.Log("PVP Matching already Confirmed : Can't be Canceled");
                return;
            }

            if (this.isCanceling == true)
            {
                UnityEngine.Debug.Log("PVP Matching waiting canceling");
                return;
            }

            foundCallback = null;
            cancelCallback = null;
            isWaiting = false;
            isConfirmed = false;
            isCanceling = true;

            if (PVPTierDataRepository.IsLastTier(rankManagerModule.GetLastSeasonData()) == true)
            {
                //탑 랭크
                GameSystem.FindModule<RPCModule>().RankingArena.CancelAsync
                (
                    rslt =>
                    {
                        UIHistoryModule.SetBackButton setBackData = new UIHistoryModule.SetBackButton { LockSceneTranslate = false };
                        setBackData.Dispatch();
                        new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
                    },
                    rslt =>
                    {
                        Trace.Error("CancelAsync is Failed:" + rslt.msg);
                        // Clearing isCanceling on failure lets Cancel be retried.
                        this.isCanceling = false;
                    }
                );
            }
            else
            {
                GameSystem.FindModule<RPCModule>().RankingPVP.CancelAsync
                (
                    rslt =>
                    {
                        UIHistoryModule.SetBackButton setBackData = new UIHistoryModule.SetBackButton { LockSceneTranslate = false };
                        setBackData.Dispatch();
                        new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
                    },
                    rslt =>
                    {
                        Trace.Error("CancelAsync is Failed:" + rslt.msg);
                        this.isCanceling = false;
                    }
                );
            }
            // The chore is stopped right away, whether or not the cancel request later succeeds.
            this.entryRankMatchChore.Cancel();
        }

        /// <summary>
        /// Enters the queue with the selected deck and no callbacks, then suspends until Wait's
        /// reply handlers dispatch a RankWaitResult.
        /// </summary>
        IEnumerator EntryRankMatchChore()
        {
            DeckModule deckModule = GameSystem.FindModule<DeckModule>();
            Wait(deckModule.CurrentDeckIndex);
            ChoreSignalMessage<RankWaitResult> message = WaitFor.Message<RankWaitResult>(null);
            yield return message;
            // A failed wait request is rolled back through Cancel; on success the coroutine just
            // ends and the handlers below take over.
            if (message.Message.Success == false)
            {
                UnityEngine.Debug.LogWarningFormat("RankingPVP Wait Failed reason by - {0}", message.Message.FailReason);
                Cancel();
            }
        }

        /// <summary>
        /// Throws if a wait is already active; otherwise resets the other flags, stores the
        /// callbacks and turns either reply into a RankWaitResult message instead of acting on it
        /// directly.
        /// </summary>
        public void Wait(int deckIndex, System.Action foundCallback = null, System.Action cancelCallback = null)
        {
            if (isWaiting == true)
            {
                throw new Exception("Wait 중복");
            }
            isWaiting = true;
            isConfirmed = false;
            isCanceling = false;

            this.foundCallback = foundCallback;
            this.cancelCallback = cancelCallback;

            // Top tier players queue through RankingArena and others through RankingPVP; Cancel
            // and Confirm repeat this check, so they reach the same service while the tier result
            // is unchanged.
            if (PVPTierDataRepository.IsLastTier(rankManagerModule.GetLastSeasonData()) == true)
            {
                //탑 랭크
                GameSystem.FindModule<RPCModule>().RankingArena.WaitAsync
                (
                    deckIndex,
                    result =>
                    {
                        new RankQueuePVPModule.RankWaitResult { Success = true, FailReason = null }.Dispatch();
                    },
                    result => 
                    {
                        new RankQueuePVPModule.RankWaitResult { Success = false, FailReason = result.msg }.Dispatch();
                    }
                );
            }
            else
            {
                GameSystem.FindModule<RPCModule>().RankingPVP.WaitAsync
                (
                    deckIndex,
                    result =>
                    {
                        new RankQueuePVPModule.RankWaitResult { Success = true, FailReason = null }.Dispatch();
                    },
                    result => 
                    {
                        new RankQueuePVPModule.RankWaitResult { Success = false, FailReason = result.msg }.Dispatch();
                    }
                );
            }
        }

        /// <summary>
        /// A second call throws; during a cancel it only logs and returns, leaving isConfirmed
        /// false.
        /// </summary>
        public void Confirm()
        {
            if (isConfirmed == true)
            {
                throw new Exception("Confirm 중복");
            }
            else if (isCanceling == true)
            {
                UnityEngine.Debug.Log("Waiting Canceling");
                return;
            }
            isConfirmed = true;

            if (PVPTierDataRepository.IsLastTier(rankManagerModule.GetLastSeasonData()) == true)
            {
                //탑 랭크
                GameSystem.FindModule<RPCModule>().RankingArena.ConfirmAsync
                (
                    result =>
                    {
                        //MATCH CONFIRM
                    },
                    result =>
                    {
                        // isConfirmed stays true after a failed confirm, so Cancel keeps refusing
                        // until a handler resets the flag.
                        Trace.Error("ConfirmAsync is Failed:" + result.msg);
                    }
                );
            }
            else
            {
                GameSystem.FindModule<RPCModule>().RankingPVP.ConfirmAsync
                (
                    result =>
                    {
                        //MATCH CONFIRM
                    },
                    result =>
                    {
                        Trace.Error("ConfirmAsync is Failed:" + result.msg);
                    }
                );
            }
        }

        /// <summary>
        /// Locks scene translation so UI navigation cannot leave the match, consumes the found
        /// callback and then confirms automatically.
        /// </summary>
        [Handler]
        void OnFound(RankingPVPMatchFoundMessage message)
        {
            UnityEngine.Debug.Log("RankingPVP Found");
            UIHistoryModule.SetBackButton setBackData = new UIHistoryModule.SetBackButton { LockSceneTranslate = true };
            setBackData.Dispatch();

            System.Action callback = this.foundCallback;
            foundCallback = null;
            cancelCallback = null;

            isWaiting = false;
            // isConfirmed is reset before Confirm, so a flag left over from an earlier match does
            // not make Confirm throw.
            isConfirmed = false;

            if (callback != null) callback();
            Confirm();
        }

        /// <summary>
        /// Unlike the opponent-cancel handler, this one leaves the back button lock as it is.
        /// </summary>
        [Handler]
        void OnCancel(RankingPVPMatchCancelMessage message)
        {
            UnityEngine.Debug.Log("RankingPVP Cancel");
            System.Action callback = this.cancelCallback;
            cancelCallback = null;
            foundCallback = null;

            isWaiting = false;
            isConfirmed = false;

            if (callback != null) callback();
            new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
        }

        [Handler]
        void OnOpponentCancel(RankingPVPMatchOpponentCancelMessage msg)
        {
            UnityEngine.Debug.Log("RankingPVP OpponentCancel");
            UIHistoryModule.SetBackButton setBackData = new UIHistoryModule.SetBackButton { LockSceneTranslate = false };
            setBackData.Dispatch();
            System.Action callback = this.cancelCallback;
            foundCallback = null;
            cancelCallback = null;

            isWaiting = false;
            isConfirmed = false;

            if (callback != null)
            {
                callback();
            }
            new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
        }

        /// <summary>
        /// Releases the scene lock and passes the room info and serialized duel to DuelFactory;
        /// none of the flags are reset here.
        /// </summary>
        [Handler]
        private void OnStart(RankingPVPMatchStartMessage message)
        {
            UnityEngine.Debug.Log("RankingPVP Start");
            UIHistoryModule.SetBackButton setBackData = new UIHistoryModule.SetBackButton { LockSceneTranslate = false };
            setBackData.Dispatch();
            DuelFactory.CreatePvpDuel(DuelParameter.DuelType.RankingPVP, message.RoomInfo, message.SerializedDuel);
        }
        [Handler]
        void OnOpponentRejectMessage(RankingPVPMatchOpponentRejectMessage msg)
        {
            // Only the scene lock and isConfirmed are reset here before returning to the lobby.
            UIHistoryModule.SetBackButton setBackData = new UIHistoryModule.SetBackButton { LockSceneTranslate = false };
            setBackData.Dispatch();
            isConfirmed = false;
            new MVStateModule.SwitchToState(MVStateModule.State.RankStandby).Dispatch();
        }
    }
}
