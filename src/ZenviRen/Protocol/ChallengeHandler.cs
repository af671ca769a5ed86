/*
 * Client stubs for the Challenge service. Each of its eight operations exists as a blocking call
 * that returns its Ret and as an Async call that hands the Ret to callback or a LogicError to
 * errorCallback. Every call builds a new Arg from its parameters and passes it, with "Challenge"
 * and the operation name, to the one connection given at construction. The handler keeps no state
 * between calls, so it does not order or check the start, resume and finish duel steps; any
 * sequencing is left to the caller and the service.
 */
using System;
using UnityEngine;
using EvtaRel;


namespace ZenviRen.Protocol
{
    public partial class SilvervineRPC
    {
        public class ChallengeHandler
        {
            /// <summary>
            /// In the shown code only the constructor assigns this field, so a handler stays bound
            /// to one connection and every method sends through it.
            /// </summary>
            ISilvervineConnection connection;
            public ChallengeHandler(ISilvervineConnection connection)
            {
                this.connection = connection;
            }

            public Challenge_ReadSeasonInfo.Ret ReadSeasonInfo(ChallengeType challengeType)
            {
                return connection.Send<Challenge_ReadSeasonInfo.Arg, Challenge_ReadSeasonInfo.Ret>("Challenge", "ReadSeasonInfo", new Challenge_ReadSeasonInfo.Arg(challengeType));
            }

            public void ReadSeasonInfoAsync(ChallengeType challengeType, Action<Challenge_ReadSeasonInfo.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Challenge_ReadSeasonInfo.Arg, Challenge_ReadSeasonInfo.Ret>("Challenge", "ReadSeasonInfo", new Challenge_ReadSeasonInfo.Arg(challengeType), callback, errorCallback);
            }

            /// <summary>
            /// challengeType and deckIndex go into the Arg unchanged. This method does no range
            /// check on deckIndex.
            /// </summary>
            public Challenge_StartDuel.Ret StartDuel(ChallengeType challengeType, int deckIndex)
            {
                return connection.Send<Challenge_StartDuel.Arg, Challenge_StartDuel.Ret>("Challenge", "StartDuel", new Challenge_StartDuel.Arg(challengeType, deckIndex));
            }

            public void StartDuelAsync(ChallengeType challengeType, int deckIndex, Action<Challenge_StartDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Challenge_StartDuel.Arg, Challenge_StartDuel.Ret>("Challenge", "StartDuel", new Challenge_StartDuel.Arg(challengeType, deckIndex), callback, errorCallback);
            }

            /// <summary>
            /// Takes only the challenge type and no deck index, so the request identifies the duel
            /// to resume by type alone.
            /// </summary>
            public Challenge_ResumeDuel.Ret ResumeDuel(ChallengeType challengeType)
            {
                return connection.Send<Challenge_ResumeDuel.Arg, Challenge_ResumeDuel.Ret>("Challenge", "ResumeDuel", new Challenge_ResumeDuel.Arg(challengeType));
            }

            public void ResumeDuelAsync(ChallengeType challengeType, Action<Challenge_ResumeDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Challenge_ResumeDuel.Arg, Challenge_ResumeDuel.Ret>("Challenge", "ResumeDuel", new Challenge_ResumeDuel.Arg(challengeType), callback, errorCallback);
            }

            /// <summary>
            /// Sends the outcome and the finish record together with the type in one request. The
            /// handler validates none of them.
            /// </summary>
            public Challenge_FinishDuel.Ret FinishDuel(ChallengeType challengeType, PVPResult result, DuelFinishRecord finishRecord)
            {
                return connection.Send<Challenge_FinishDuel.Arg, Challenge_FinishDuel.Ret>("Challenge", "FinishDuel", new Challenge_FinishDuel.Arg(challengeType, result, finishRecord));
            }

            public void FinishDuelAsync(ChallengeType challengeType, PVPResult result, DuelFinishRecord finishRecord, Action<Challenge_FinishDuel.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Challenge_FinishDuel.Arg, Challenge_FinishDuel.Ret>("Challenge", "FinishDuel", new Challenge_FinishDuel.Arg(challengeType, result, finishRecord), callback, errorCallback);
            }

            /// <summary>
            /// Unlike the other reads, this one selects the season by a string key rather than by
            /// ChallengeType.
            /// </summary>
            public Challenge_ReadRanking.Ret ReadRanking(string seasonKey)
            {
                return connection.Send<Challenge_ReadRanking.Arg, Challenge_ReadRanking.Ret>("Challenge", "ReadRanking", new Challenge_ReadRanking.Arg(seasonKey));
            }

            public void ReadRankingAsync(string seasonKey, Action<Challenge_ReadRanking.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Challenge_ReadRanking.Arg, Challenge_ReadRanking.Ret>("Challenge", "ReadRanking", new Challenge_ReadRanking.Arg(seasonKey), callback, errorCallback);
            }

            /// <summary>
            /// Sends a parameterless Arg, so the request itself names no challenge type or season.
            /// </summary>
            public Challenge_ReceiveReward.Ret ReceiveReward()
            {
                return connection.Send<Challenge_ReceiveReward.Arg, Challenge_ReceiveReward.Ret>("Challenge", "ReceiveReward", new Challenge_ReceiveReward.Arg());
            }

            public void ReceiveRewardAsync(Action<Challenge_ReceiveReward.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Challenge_ReceiveReward.Arg, Challenge_ReceiveReward.Ret>("Challenge", "ReceiveReward", new Challenge_ReceiveReward.Arg(), callback, errorCallback);
            }

            public Challenge_ReadRewardInfo.Ret ReadRewardInfo()
            {
                return connection.Send<Challenge_ReadRewardInfo.Arg, Challenge_ReadRewardInfo.Ret>("Challenge", "ReadRewardInfo", new Challenge_ReadRewardInfo.Arg());
            }

            public void ReadRewardInfoAsync(Action<Challenge_ReadRewardInfo.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Challenge_ReadRewardInfo.Arg, Challenge_ReadRewardInfo.Ret>("Challenge", "ReadRewardInfo", new Challenge_ReadRewardInfo.Arg(), callback, errorCallback);
            }

            /// <summary>
            /// Like ReadRewardInfo and ReceiveReward, it takes no parameters and sends a
            /// parameterless Arg.
            /// </summary>
            public Challenge_ReadSeasonRecord.Ret ReadSeasonRecord()
            {
                return connection.Send<Challenge_ReadSeasonRecord.Arg, Challenge_ReadSeasonRecord.Ret>("Challenge", "ReadSeasonRecord", new Challenge_ReadSeasonRecord.Arg());
            }

            public void ReadSeasonRecordAsync(Action<Challenge_ReadSeasonRecord.Ret> callback, Action<LogicError> errorCallback)
            {
                connection.SendAsync<Challenge_ReadSeasonRecord.Arg, Challenge_ReadSeasonRecord.Ret>("Challenge", "ReadSeasonRecord", new Challenge_ReadSeasonRecord.Arg(), callback, errorCallback);
            }
        }
    }
}
