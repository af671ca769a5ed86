/*
 * Gives client code typed entry points for the remote RankingArena calls: season info, entering
 * and leaving the match queue, confirming a match, reporting a finished duel, and reading
 * rankings, rewards and season records. Each method builds the matching RankingArena_*.Arg and
 * passes it, with the service name "RankingArena" and the call's name, to this.connection through
 * Send, which returns the Ret, or SendAsync, which reports through a success callback or a
 * LogicError callback. The handler keeps no queue or match state. It does not enforce the Wait,
 * Confirm, Cancel sequence described in the comments, and a call made in the wrong state is still
 * sent unchanged.
 */
namespace ZenviRen.Protocol
{
    using System;
    
    public partial class SilvervineRPC
    {
        public partial class RankingArenaHandler
        {
            /// <summary>
            /// Like every method in this handler, it is marked NoInlining and sends through
            /// this.connection.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_ReadSeasonInfo.Ret ReadSeasonInfo()
            {
                // Sends an empty Arg. The season data is whatever comes back in the Ret.
                return this.connection.Send<RankingArena_ReadSeasonInfo.Arg, RankingArena_ReadSeasonInfo.Ret>("RankingArena", "ReadSeasonInfo", new RankingArena_ReadSeasonInfo.Arg());
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ReadSeasonInfoAsync(Action<RankingArena_ReadSeasonInfo.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of ReadSeasonInfo.
                this.connection.SendAsync<RankingArena_ReadSeasonInfo.Arg, RankingArena_ReadSeasonInfo.Ret>("RankingArena", "ReadSeasonInfo", new RankingArena_ReadSeasonInfo.Arg(), callback, errorCallback);
            }
            /// <summary>
            /// 매칭큐에 들어간다.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_Wait.Ret Wait(int deckIndex)
            {
                // deckIndex is forwarded without a range check, so -1 or an index past the last
                // deck is sent as given. Nothing here records that the queue was entered, so
                // IsInQueue is the way to ask later.
                return this.connection.Send<RankingArena_Wait.Arg, RankingArena_Wait.Ret>("RankingArena", "Wait", new RankingArena_Wait.Arg(deckIndex));
            }
        
            /// <summary>
            /// 매칭큐에 들어간다.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void WaitAsync(int deckIndex, Action<RankingArena_Wait.Ret> callback, Action<LogicError> errorCallback)
            {
                // Same unchecked deckIndex as Wait. The result of entering the queue arrives only
                // through the delegates.
                this.connection.SendAsync<RankingArena_Wait.Arg, RankingArena_Wait.Ret>("RankingArena", "Wait", new RankingArena_Wait.Arg(deckIndex), callback, errorCallback);
            }
            /// <summary>
            /// 매칭큐에서 나가거나, 매칭이 잡힌 상태에서 DuelServer 접속 전에만 호출 가능
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_Cancel.Ret Cancel()
            {
                // Sends an empty Arg. This class cannot tell whether the caller is in one of the
                // states where the call is allowed, so it sends in every state.
                return this.connection.Send<RankingArena_Cancel.Arg, RankingArena_Cancel.Ret>("RankingArena", "Cancel", new RankingArena_Cancel.Arg());
            }
        
            /// <summary>
            /// 매칭큐에서 나가거나, 매칭이 잡힌 상태에서 DuelServer 접속 전에만 호출 가능
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void CancelAsync(Action<RankingArena_Cancel.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of Cancel. The same state rule applies, and this side does
                // not check it.
                this.connection.SendAsync<RankingArena_Cancel.Arg, RankingArena_Cancel.Ret>("RankingArena", "Cancel", new RankingArena_Cancel.Arg(), callback, errorCallback);
            }
            /// <summary>
            /// 서버로부터 DUEL 매칭 상태를 받아온 후, 수락 버튼을 눌렀을 때, 호출하는 프로토콜에 대한 요청이며, 상대방의 수락도 완료되어야 MatchOK로 상태가 넘어감. 제한시간 초과시 강제로 read.
            /// </summary> 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_Confirm.Ret Confirm()
            {
                // Takes no arguments and returns one Ret for this player's acceptance. Reaching
                // MatchOK also depends on the opponent, so the Ret may come back before the match
                // is fully confirmed.
                return this.connection.Send<RankingArena_Confirm.Arg, RankingArena_Confirm.Ret>("RankingArena", "Confirm", new RankingArena_Confirm.Arg());
            }
        
            /// <summary>
            /// 서버로부터 DUEL 매칭 상태를 받아온 후, 수락 버튼을 눌렀을 때, 호출하는 프로토콜에 대한 요청이며, 상대방의 수락도 완료되어야 MatchOK로 상태가 넘어감. 제한시간 초과시 강제로 read.
            /// </summary> 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ConfirmAsync(Action<RankingArena_Confirm.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of Confirm, reporting through callback or errorCallback.
                this.connection.SendAsync<RankingArena_Confirm.Arg, RankingArena_Confirm.Ret>("RankingArena", "Confirm", new RankingArena_Confirm.Arg(), callback, errorCallback);
            }
            /// <summary>
            /// FinishDuel is the only call here that carries a structured object rather than plain
            /// values.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_FinishDuel.Ret FinishDuel(DuelFinishRecord finishRecord)
            {
                // finishRecord is handed to the Arg constructor as is, with no null check, so
                // building the record is left entirely to the caller.
                return this.connection.Send<RankingArena_FinishDuel.Arg, RankingArena_FinishDuel.Ret>("RankingArena", "FinishDuel", new RankingArena_FinishDuel.Arg(finishRecord));
            }
        
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void FinishDuelAsync(DuelFinishRecord finishRecord, Action<RankingArena_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of FinishDuel, with the same finishRecord passed straight
                // into the Arg.
                this.connection.SendAsync<RankingArena_FinishDuel.Arg, RankingArena_FinishDuel.Ret>("RankingArena", "FinishDuel", new RankingArena_FinishDuel.Arg(finishRecord), callback, errorCallback);
            }
            /// <summary>
            /// 큐에 들어갔는지 확인 
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_IsInQueue.Ret IsInQueue()
            {
                // Sends an empty Arg. The answer comes only from the Ret, because the handler
                // keeps no local flag set by Wait or Cancel.
                return this.connection.Send<RankingArena_IsInQueue.Arg, RankingArena_IsInQueue.Ret>("RankingArena", "IsInQueue", new RankingArena_IsInQueue.Arg());
            }
        
            /// <summary>
            /// 큐에 들어갔는지 확인 
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void IsInQueueAsync(Action<RankingArena_IsInQueue.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of IsInQueue.
                this.connection.SendAsync<RankingArena_IsInQueue.Arg, RankingArena_IsInQueue.Ret>("RankingArena", "IsInQueue", new RankingArena_IsInQueue.Arg(), callback, errorCallback);
            }
            /// <summary>
            /// 전체유저의 랭킹
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_ReadRanking.Ret ReadRanking()
            {
                // Takes no paging argument, unlike ReadTopRanking, so the whole result comes back
                // in one Ret.
                return this.connection.Send<RankingArena_ReadRanking.Arg, RankingArena_ReadRanking.Ret>("RankingArena", "ReadRanking", new RankingArena_ReadRanking.Arg());
            }
        
            /// <summary>
            /// 전체유저의 랭킹
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ReadRankingAsync(Action<RankingArena_ReadRanking.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of ReadRanking.
                this.connection.SendAsync<RankingArena_ReadRanking.Arg, RankingArena_ReadRanking.Ret>("RankingArena", "ReadRanking", new RankingArena_ReadRanking.Arg(), callback, errorCallback);
            }
            /// <summary>
            /// 100위 단위로 read
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_ReadTopRanking.Ret ReadTopRanking(int from)
            {
                // from is passed unchanged and is not rounded to the 100-rank block: from = 150 is
                // sent as 150, and 0 or a negative value is sent as is.
                return this.connection.Send<RankingArena_ReadTopRanking.Arg, RankingArena_ReadTopRanking.Ret>("RankingArena", "ReadTopRanking", new RankingArena_ReadTopRanking.Arg(from));
            }
        
            /// <summary>
            /// 100위 단위로 read
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ReadTopRankingAsync(int from, Action<RankingArena_ReadTopRanking.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of ReadTopRanking, with the same unadjusted from.
                this.connection.SendAsync<RankingArena_ReadTopRanking.Arg, RankingArena_ReadTopRanking.Ret>("RankingArena", "ReadTopRanking", new RankingArena_ReadTopRanking.Arg(from), callback, errorCallback);
            }
            /// <summary>
            /// 시즌 보상을 받습니다. 랭킹이 없을 수도 있으니 null-safe하게 처리하시면 됩니다.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_ReceiveReward.Ret ReceiveReward()
            {
                // Sends an empty Arg and returns the Ret exactly as Send gives it. No null
                // handling is added here, so any null checks on the result belong in the caller.
                return this.connection.Send<RankingArena_ReceiveReward.Arg, RankingArena_ReceiveReward.Ret>("RankingArena", "ReceiveReward", new RankingArena_ReceiveReward.Arg());
            }
        
            /// <summary>
            /// 시즌 보상을 받습니다. 랭킹이 없을 수도 있으니 null-safe하게 처리하시면 됩니다.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ReceiveRewardAsync(Action<RankingArena_ReceiveReward.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of ReceiveReward. The callback receives the same Ret,
                // which may be null, and should handle it the same way.
                this.connection.SendAsync<RankingArena_ReceiveReward.Arg, RankingArena_ReceiveReward.Ret>("RankingArena", "ReceiveReward", new RankingArena_ReceiveReward.Arg(), callback, errorCallback);
            }
            /// <summary>
            /// 시즌 보상 정보를 가져옴
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_ReadRewardInfo.Ret ReadRewardInfo()
            {
                // Sends an empty Arg under "ReadRewardInfo". This is a separate request from
                // ReceiveReward.
                return this.connection.Send<RankingArena_ReadRewardInfo.Arg, RankingArena_ReadRewardInfo.Ret>("RankingArena", "ReadRewardInfo", new RankingArena_ReadRewardInfo.Arg());
            }
        
            /// <summary>
            /// 시즌 보상 정보를 가져옴
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ReadRewardInfoAsync(Action<RankingArena_ReadRewardInfo.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of ReadRewardInfo.
                this.connection.SendAsync<RankingArena_ReadRewardInfo.Arg, RankingArena_ReadRewardInfo.Ret>("RankingArena", "ReadRewardInfo", new RankingArena_ReadRewardInfo.Arg(), callback, errorCallback);
            }
            /// <summary>
            /// 시즌별 듀얼 기록.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public RankingArena_ReadSeasonRecord.Ret ReadSeasonRecord()
            {
                // Sends an empty Arg, so it cannot pick a single season. Any per-season breakdown
                // is inside the returned Ret.
                return this.connection.Send<RankingArena_ReadSeasonRecord.Arg, RankingArena_ReadSeasonRecord.Ret>("RankingArena", "ReadSeasonRecord", new RankingArena_ReadSeasonRecord.Arg());
            }
        
            /// <summary>
            /// 시즌별 듀얼 기록.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void ReadSeasonRecordAsync(Action<RankingArena_ReadSeasonRecord.Ret> callback, Action<LogicError> errorCallback)
            {
                // The asynchronous form of ReadSeasonRecord, and the last call in this handler.
                this.connection.SendAsync<RankingArena_ReadSeasonRecord.Arg, RankingArena_ReadSeasonRecord.Ret>("RankingArena", "ReadSeasonRecord", new RankingArena_ReadSeasonRecord.Arg(), callback, errorCallback);
            }
            
        }
    }
}
