/*
 * Client-side logic for the ranking PvP arena: it wraps the arena RPCs, caches the latest season
 * and the player's season record, and decides which screens or callbacks to trigger. Each Init
 * method nests RPC reads so the caller's callback runs only after every step succeeds. A failure
 * handler only logs or shows a dialog, so a failed step ends the chain without calling back. The
 * time and phase checks read the cached lastSeason, so they reflect the most recent ReadSeasonInfo
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel;
using Melvezo;
using MVTCG.Network;
using ZenviRen.Protocol;
using static ZenviRen.Protocol.SilvervineRPC;
using ZenviRen.UI.Modal;
using static ZenviRen.Data.DB;
using ZenviRen.UI.RankingArena;
using ZenviRen.UI.Rank;
using ZenviRen;
using static Melvezo.ToyModule;
using SilvervineServerEngine;
using UnityEngine;

namespace ZenviRen
{
    public class RankingArenaModule : Module
    {
        /// <summary>
        /// Set in OnRegistered; IsLastTier reads it, so IsLastTier needs registration to have
        /// happened first.
        /// </summary>
        private ServerDataModule serverData;
        /// <summary>
        /// Cached by ReadSeasonInfo and InitRankingArenaResult. Stays null until the first season
        /// read succeeds, and IsAvailableTime treats null as outside the season.
        /// </summary>
        private PVPSeason lastSeason;

        /// <summary>
        /// Last record from a successful ReadSeasonRecord. InitRankingArenaResult passes it to
        /// notSeason, where it may be null or left over from an earlier read.
        /// </summary>
        private SeasonRecordRow myRecord;

        /// <summary>
        /// Key used to look up this mode's entry in the user's cached season records.
        /// </summary>
        private readonly string PVP_SEASON_KEY = "rankingPVP";

        public override void OnRegistered()
        {
            serverData = GameSystem.FindModule<ServerDataModule>();
        }

        #region message
        /// <summary>
        /// Decides from the cached season state, before any RPC. A closed season shows the UI with
        /// no end time and an empty list. An open season refreshes season info, then the ranking,
        /// before showing.
        /// </summary>
        [Handler]
        void Handler(RankPVPUI.ShowRankingArenaInfoUI msg)
        {
            if (!IsRunningSeason(false))
            {
                new RankingArenaInfoUI.Show
                {
                    EndTime = null,
                    Top100RankList = new List<RankingArenaScrollData>()
                }.Dispatch();
            }
            else
            {
                ReadSeasonInfo((seasonResult) =>
                {
                    ReadRanking(rankingResult =>
                    {
                        new RankingArenaInfoUI.Show
                        {
                            // Uses the last season's end time when it has one, otherwise the
                            // scheduled end time.
                            EndTime = seasonResult.lastSeason.endTime ?? seasonResult.schedule.endTime,
                            Top100RankList = rankingResult.topRankers.Select(x => new RankingArenaScrollData(x, rankingResult.userCaches[x.userId])).ToList()
                        }.Dispatch();
                    });
                });
            }
        }
        #endregion
        #region init
        /// <summary>
        /// The callback fires only for a player whose cached arena record is in the last tier;
        /// otherwise nothing happens.
        /// </summary>
        public void InitRankingArenaState(Action<RankingArena_ReadSeasonInfo.Ret, RankingArena_ReadRewardInfo.Ret> info)
        {
            if (IsLastTier())
            {
                ReadSeasonInfo(seasonResult =>
                {
                    ReadRewardInfo(rewardResult =>
                    {
                        info(seasonResult, rewardResult);
                    });
                });
            }
        }

        /// <summary>
        /// Reads the record, then season info, then ranking, passing only the record's tierScore.
        /// Because ReadSeasonRecord gets no fail action here, NOT_IN_SEASON ends the chain with no
        /// callback.
        /// </summary>
        public void InitRankingArenaInfo(Action<RankingArena_ReadSeasonInfo.Ret, RankingArena_ReadRanking.Ret, int> info)
        {
            if (IsRunningSeason(false))
            {
                ReadSeasonRecord(recordResult =>
                {
                    ReadSeasonInfo(seasonResult =>
                    {
                        ReadRanking(rankingResult =>
                        {
                            info(seasonResult, rankingResult, recordResult.tierScore);
                        });
                    });
                });
            }
        }

        /// <summary>
        /// Always refreshes season info first, so the time check below uses fresh start and end
        /// times.
        /// </summary>
        public void InitRankingArenaResult(Action<SeasonRecordRow, RankingArena_ReadRanking.Ret> info, Action<SeasonRecordRow> notSeason)
        {
            ReadSeasonInfo(seasonResult =>
            {
                lastSeason = seasonResult.lastSeason;

                if (lastSeason != null && lastSeason.endTime != null && lastSeason.endTime.HasValue)
                {
                    // The UTC end time is converted to device local time. A season ending at 15:00
                    // UTC on a UTC+9 device gives 00:00 local, so the push is set for 23:00 the
                    // previous local day.
                    var endTime = TimeZone.CurrentTimeZone.ToLocalTime(lastSeason.endTime.Value.ToDateTime(Timezone.UTC));
                    var setTime = endTime.AddHours(-1d);

                    var pushModule = new ToyLocalPush()
                    {
                        localPushType = LocalPushType.RankingArenaClose,
                        pushMsg = LocalizationDataRepository.TranslateText("Text/Push/RankingArenaEnd"),
                        sendTime = setTime
                    };
                    pushModule.Dispatch();
                    Debug.LogFormat("set push - arena(rankingPvP) season endtime alram : {0}", setTime);
                }

                // Inside the window, a NOT_IN_SEASON record error still routes to notSeason. Other
                // errors only log, and neither callback runs.
                if (IsAvailableTime())
                {
                    ReadSeasonRecord(recordResult =>
                    {
                        ReadRanking(rankingResult =>
                        {
                            info(recordResult, rankingResult);
                        });
                    }, () => { notSeason(myRecord); });
                }
                else
                {
                    notSeason(myRecord);
                }
            });
        }
        #endregion

        #region RPC
        /// <summary>
        /// Updates lastSeason before the caller's callback so checks made inside it see the new
        /// season. On failure it only logs.
        /// </summary>
        public void ReadSeasonInfo(Action<RankingArena_ReadSeasonInfo.Ret> success)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.RankingArena.ReadSeasonInfoAsync(result =>
            {
                lastSeason = result.lastSeason;
                success(result);
            }, result =>
            {
                Trace.Error("ReadSeasonInfoAsync is Failed: " + result.msg);
            });
        }

        /// <summary>
        /// fail runs only for NOT_IN_SEASON; any other error is logged and neither action runs.
        /// </summary>
        public void ReadSeasonRecord(Action<SeasonRecordRow> success, Action fail = null)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.RankingArena.ReadSeasonRecordAsync(result =>
            {
                myRecord = result.@record;
                success(result.@record);
            }, result =>
            {
                if (result.msg == "NOT_IN_SEASON")
                {
                    if (fail != null) fail();
                }
                else
                {
                    Trace.Error("ReadSeasonRecordAsync is Failed: " + result.msg);
                }
            });
        }

        /// <summary>
        /// NOT_IN_SEASON opens a dialog whose confirm returns to the main menu unless already
        /// there. success is not called.
        /// </summary>
        public void ReadRanking(Action<RankingArena_ReadRanking.Ret> success)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.RankingArena.ReadRankingAsync(result =>
            {
                success(result);
            }, result =>
            {
                if (result.msg == "NOT_IN_SEASON")
                {
                    new ModalModule.OpenDialogueMessage()
                    {
                        Description = LocalizationDataRepository.TranslateText("Text/CompetitiveArena/SeasonOverGotoMainMenu"),
                        ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                        OnConfirmAction = () =>
                        {
                            var state = GameSystem.FindModule<MVStateModule>();
                            if (state.CurrentState != MVStateModule.State.MainMenu)
                                new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                        }
                    }.Dispatch();
                }
                else
                {
                    Trace.Error("ReadRankingAsync is Failed: " + result.msg);
                }
            });
        }

        /// <summary>
        /// from is passed through unchanged to the RPC. Errors are handled the same way as in
        /// ReadRanking.
        /// </summary>
        public void ReadTopRanking(int from, Action<RankingArena_ReadTopRanking.Ret> success)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.RankingArena.ReadTopRankingAsync(from, result =>
            {
                success(result);
            }, result =>
            {
                if (result.msg == "NOT_IN_SEASON")
                {
                    new ModalModule.OpenDialogueMessage()
                    {
                        Description = LocalizationDataRepository.TranslateText("Text/CompetitiveArena/SeasonOverGotoMainMenu"),
                        ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                        OnConfirmAction = () =>
                        {
                            var state = GameSystem.FindModule<MVStateModule>();
                            if (state.CurrentState != MVStateModule.State.MainMenu)
                                new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                        }
                    }.Dispatch();
                }
                else
                {
                    Trace.Error("ReadTopRankingAsync is Failed: " + result.msg);
                }
            });
        }

        /// <summary>
        /// On failure it only logs, and success is not called.
        /// </summary>
        public void ReadRewardInfo(Action<RankingArena_ReadRewardInfo.Ret> success)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.RankingArena.ReadRewardInfoAsync(result =>
            {
                success(result);
            }, result =>
            {
                Trace.Error("ReadRewardInfoAsync is Failed: " + result.msg);
            });
        }

        /// <summary>
        /// The result body is ignored; success takes no arguments.
        /// </summary>
        public void ReceiveReward(Action success)
        {
            var rpc = GameSystem.FindModule<RPCModule>();
            rpc.RankingArena.ReceiveRewardAsync(result =>
            {
                success();
            }, result =>
            {
                Trace.Error("ReceiveRewardAsync is Failed: " + result.msg);
            });
        }
        #endregion

        #region util
        /// <summary>
        /// lastSeason.phase is read only after IsAvailableTime returns true, which cannot happen
        /// with a null lastSeason. With showMessage, a closed season also opens the
        /// return-to-main-menu dialog.
        /// </summary>
        public bool IsRunningSeason(bool showMessage)
        {
            var isOpen = IsAvailableTime() && (lastSeason.phase == SeasonPhase.Running);
            if (!isOpen && showMessage)
            {
                new ModalModule.OpenDialogueMessage()
                {
                    Description = LocalizationDataRepository.TranslateText("Text/CompetitiveArena/SeasonOverGotoMainMenu"),
                    ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm"),
                    OnConfirmAction = () =>
                    {
                        var state = GameSystem.FindModule<MVStateModule>();
                        if (state.CurrentState != MVStateModule.State.MainMenu)
                            new MVStateModule.SwitchToState(MVStateModule.State.MainMenu).Dispatch();
                    }
                }.Dispatch();
            }

            return isOpen;
        }

        /// <summary>
        /// Reads the locally cached server data, not an RPC, so it reflects whatever the user data
        /// last held.
        /// </summary>
        public bool IsLastTier()
        {
            var seasonRecord = serverData.User.SeasonRecord.ReadByKey(PVP_SEASON_KEY);
            return PVPTierDataRepository.IsLastTier(seasonRecord);
        }

        /// <summary>
        /// Missing start or end times default to the current time. Because both comparisons are
        /// strict, a null season or any missing bound gives false. For example, with a 10:00–12:00
        /// UTC season, 11:00 gives true and exactly 12:00 gives false.
        /// </summary>
        private bool IsAvailableTime()
        {
            // Uses the device clock in UTC, not a time reported by the server.
            var serverTime = Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC);
            var startTime = serverTime;
            var endTime = serverTime;
            if (lastSeason != null)
            {
                if (lastSeason.startTime != null)
                    startTime = lastSeason.startTime.Value;

                if (lastSeason.endTime != null)
                    endTime = lastSeason.endTime.Value;
            }

            return startTime < serverTime && serverTime < endTime;
        }
        #endregion
    }
}
