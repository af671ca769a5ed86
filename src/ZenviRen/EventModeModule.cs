/*
 * Runs the event-stage server calls (start, finish, cancel) and answers two queries about the
 * current user's event-stage progress today. Each call looks up RPCModule when it runs and sends
 * the reply to the caller's success or fail callback. The query handlers read records from the
 * injected ServerDataModule and compare each record's day with the current event-stage day.
 */
using System;
using System.Collections.Generic;
using ZenviRen.Protocol;
using EvtaRel;
using Melvezo;
using MVTCG.Network;

namespace ZenviRen
{
    internal class EventModeModule : Module
    {
        /// <summary>
        /// Gives both query handlers the user, its EventStageRecord table and its account timezone
        /// offset.
        /// </summary>
        [Injection]
        private ServerDataModule serverData;
        
        /// <summary>
        /// The stage id is sent as its decimal string, so 7 becomes "7". Reply data is ignored. On
        /// error, fail runs first and then error.msg is logged.
        /// </summary>
        public void Start(int stageId, int deckIndex, System.Action success, System.Action fail)
        {
            var result = GameSystem.FindModule<RPCModule>();
            result.EventStage.StartAsync(
                stageId.ToString(),
                deckIndex,
                loginRet => {
                    success();
                },
                error => {
                    fail();
                    Trace.Error("EventMode.StartAsync is Failed:" + error.msg);
                }
                );
        }

        /// <summary>
        /// Uses the same callback pattern as Start, and passes stars through unchanged.
        /// </summary>
        public void Finish(int stageId, DuelFinishRecord duelFinishRecord, List<bool> stars, System.Action success, System.Action fail)
        {
            var result = GameSystem.FindModule<RPCModule>();
            result.EventStage.FinishAsync(
                stageId.ToString(),
                duelFinishRecord,
                stars,
                loginRet => {
                    success();
                },
                error => {
                    fail();
                    Trace.Error("EventMode.FinishAsync is Failed:" + error.msg);
                }
                );
        }
        
        public void Cancel(System.Action success, System.Action fail)
        {
            var result = GameSystem.FindModule<RPCModule>();
            result.EventStage.CancelAsync(
                loginRet => {
                    success();
                },
                error => {
                    fail();
                    Trace.Error("EventMode.CancelAsync is Failed:" + error.msg);
                }
                );
        }

        /// <summary>
        /// ClearCount is filled only when the handler returns true.
        /// </summary>
        public class GetClearCountQuery : QueryBase
        {
            public int StageId;

            [QueryReply]
            public int ClearCount;
        }

        [Handler]
        private bool OnQuery(GetClearCountQuery query)
        {
            // A record counts only if its day equals today's event-stage day, taken from UTC now
            // and the account timezone offset. A null user, a missing record or a record from an
            // earlier day returns false with no reply.
            if(serverData.User?.EventStageRecord.ReadByKey(query.StageId.ToString()) is EventStageRecordRow eventStageRecordRow &&
                eventStageRecordRow.today == EpochDate<EpochDateBorder.BorderEventStage>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC), serverData.User.Account.TryRead().timezoneOffset))
            {
                query.ClearCount = eventStageRecordRow.todayProgress;
                return true;
            }
            return false;
        }

        public class GetClearedLastStageId : QueryBase
        {
            public string StageGroupId;

            [QueryReply] 
            public int ClearedLastStageId;
        }

        [Handler]
        private bool OnQuery(GetClearedLastStageId query)
        {
            bool result = false;

            if (serverData.User == null)
            {
                return result;
            }

            // Stage ids are checked in list order, stopping at the first one not cleared today.
            // For example, with 101, 102 and 103, where only 101 and 102 are cleared, the reply is
            // 102 and the result is true. If 101 is not cleared, or the list is empty, the result
            // is false.
            foreach (var StageId in Data.DB.EventModeDataRepository.GetStageGroupData(query.StageGroupId).StageIdList)
            {
                if (serverData.User.EventStageRecord.ReadByKey(StageId.ToString()) is EventStageRecordRow eventStageRecordRow &&
                    eventStageRecordRow.today == EpochDate<EpochDateBorder.BorderEventStage>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC), serverData.User.Account.TryRead().timezoneOffset)
                 && eventStageRecordRow.todayProgress > 0)
                {
                    query.ClearedLastStageId = StageId;
                    result = true;
                    continue;
                }

                return result;
            }
            return result;
        }
    }
}
