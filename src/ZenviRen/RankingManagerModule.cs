/*
 * Starts a ranked match and exposes the player's stored season record for the ranking PvP mode.
 * Initiate reads the record through GetLastSeasonData. When PVPTierDataRepository.IsFirstTier
 * accepts that record, it asks the server for an AI duel and builds a RankingPVE duel from the
 * reply. Otherwise it hands off to matchmaking. A testing region adds message handlers that fire
 * server calls to change the win, loss or record counters.
 */
using System;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using EvtaRel.Duel;
using Melvezo;
using JetBrains.Annotations;
using static MVStateModule;
using MVTCG.Network;

namespace ZenviRen
{
    class RankingManagerModule : Module
    {
        [Injection] ServerDataModule serverData;

        /// <summary>
        /// Key under which GetLastSeasonData looks up the ranking PvP record among the user's
        /// season records.
        /// </summary>
        readonly string PVP_SEASON_KEY = "rankingPVP";
        
        public class ReadSeasonInfoComplete : MessageBase
        {
            public PVPSeason LastSeason;
            public ScheduleRow Schedule;
        }

        public class ReadRankingListComplete : MessageBase
        {
            public int? MyRank;
            public List<PVPRanker> TopRankers;
            public List<PVPRanker> NearbyRankers;
        }
        
        /// <summary>
        /// failCallback is called only when the AI start request fails; the matchmaking branch
        /// never invokes it.
        /// </summary>
        public void Initiate(Action failCallback)
        {
            if (PVPTierDataRepository.IsFirstTier(GetLastSeasonData()))
            {
                var deckModule = GameSystem.FindModule<DeckModule>();
                var rpcModule = GameSystem.FindModule<RPCModule>();
                // Sends the currently selected deck index; on success the server's room info and
                // serialized duel go to the duel factory as a RankingPVE duel, so this branch
                // plays against the AI.
                rpcModule.RankingPVP.StartAIAsync(deckModule.CurrentDeckIndex, result =>
                {
                    DuelScene.DuelFactory.CreatePvpDuel(DuelParameter.DuelType.RankingPVE, result.roomInfo,
                        result.serializedDuel);
                }, result =>
                {
                    Trace.Error("StartAIAsync is Failed:" + result.msg);
                    failCallback();
                });
            }
            else
            {
                // Any record that IsFirstTier rejects goes to matchmaking by dispatching a
                // SwitchToMatching message for RankingPVP.
                new SwitchToMatching(DuelParameter.DuelType.RankingPVP).Dispatch(null);
            }
        }

        public SeasonRecordRow GetLastSeasonData()
        {
            return serverData.User.SeasonRecord.ReadByKey(PVP_SEASON_KEY);
        }

        #region 테스팅 Handler

        public class IncreaseWinCall : MessageBase
        {
        };

        public class IncreaseLoseCall : MessageBase
        {
        };

        public class ClearRecordCall : MessageBase
        {
        };

        /// <summary>
        /// These handlers pass empty success and failure callbacks, so neither the server result
        /// nor an error is reported back.
        /// </summary>
        [Handler]
        void Handler(IncreaseWinCall msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.IncreaseRankingPVPWinAsync(result => { }, result => { });
        }

        [Handler]
        void Handler(IncreaseLoseCall msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.IncreaseRankingPVPLoseAsync(result => { }, result => { });
        }

        [Handler]
        void Handler(ClearRecordCall msg)
        {
            var rpcModule = GameSystem.FindModule<RPCModule>();
            rpcModule.Testing.ClearRankingPVPRecordAsync(result => { }, result => { });
        }

        #endregion
    }
}
