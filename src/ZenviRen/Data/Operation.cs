/*
 * Holds trial operation stages loaded from "StageTable/OperationData", keyed by stage ID, plus the
 * opponent decks and reset date read from StoryModule's TrialRow. InitStage or ResetStage must
 * finish first. They fill operationDecks, ResetDate and IsResettable, then call LoadProgress.
 * LoadProgress gives each stage its opponent by stage Number and sets clear states from the
 * highest finished trial stage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using ZenviRen.Protocol;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using IxmeZa;
using Newtonsoft.Json;
using UnityEngine;

namespace ZenviRen.Data
{

    public class OperationData : StageDataBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        OperationData()
        {
            // Gives an instance built here a ClearData object, so LoadProgress can set its State.
            ClearData = new StageClearData(0);
        }

        public string UserName { get; set; }
    }

    
    public class OperationDataManager
    {
        readonly string operationDataPath;
        
        /// <summary>
        /// Key: stageID, Value: OperationData
        /// </summary>
        public readonly Dictionary<int, OperationData> OperationDataTable;

        /// <summary>
        /// 표에 있는 모든 스테이지 ID (표 순서).
        /// </summary>
        public IEnumerable<int> OperationIDs => OperationDataTable.Keys;
        
        public EpochDate<EpochDateBorder.BorderTrial> ResetDate { get; private set; }
        
        ///<summary>
        ///true라면 자정, 첫 동기화, 게임시작 등의 이벤트에 리셋 요청을 보냄. false라면 서버에서만 리셋
        ///</summary>
        public bool IsResettable { get; private set; }

        public List<TrialOpponent> operationDecks { get; private set; }

        public OperationDataManager()
        {
            operationDataPath = "StageTable/OperationData";
            OperationDataTable = BundleResources.LoadEncodedJson<Dictionary<int, OperationData>>(operationDataPath, new StageDataConverter())
                ?? new Dictionary<int, OperationData>();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public OperationData GetOperationDataByID(int operationID)
        {
            return OperationDataTable[operationID];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetLastStageID()
        {
            // Relies on the dictionary's enumeration order to find the last stage; throws
            // InvalidOperationException if the table is empty.
            return OperationDataTable.Last().Value.ID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetOpponentLevel(string userName)
        {
            // operationDecks stays null until InitStage or ResetStage assigns it, so calling this
            // earlier throws.
            var opponent = operationDecks.Find(item => item.userName == userName);
            return opponent.level;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DeckInfo GetDeckInfo(string userName)
        {
            var opponent = operationDecks.Find(item => item.userName == userName);
            // The deck is stored as a JSON string and is deserialized again on every call.
            return JsonConvert.DeserializeObject<DeckInfo>(opponent.deck);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadProgress()
        {
            foreach (var pair in OperationDataTable)
            {
                // Number is treated as 1-based: the stage with Number 1 takes operationDecks[0],
                // so each Number must fall within 1..operationDecks.Count.
                pair.Value.UserName = operationDecks[pair.Value.Number - 1].userName;
            }

            var maxFinishedQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.Trial, StageDifficulty.Normal);

            if (maxFinishedQuery.Query(null))
            {
                var lastID = maxFinishedQuery.LastID;
                
                bool isNextToClear = false;

                // Assumes table order is play order. With stages 101, 102, 103 and lastID 101, the
                // result is 101 Cleared, 102 ToClear, 103 NotCleared.
                foreach (var pair in OperationDataTable)
                {
                    if (pair.Value.ID <= lastID)
                    {
                        pair.Value.ClearData.State = StageState.Cleared;
                    }
                    else if (isNextToClear)
                    {
                        //두 번째 이후의 StageState.ToClear
                        pair.Value.ClearData.State = StageState.NotCleared;
                    }
                    else
                    {
                        //가장 첫번째 StageState.ToClear
                        pair.Value.ClearData.State = StageState.ToClear;
                        isNextToClear = true;
                    }
                }
            }
            else
            {
                // Local Query면 나중에 세팅하고, 없으면 처음거 켜주기
                OperationDataTable.First().Value.ClearData.State = StageState.ToClear;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitStage(System.Action callback)
        {
            var storyModule = Melvezo.GameSystem.FindModule<StoryModule>();
            var serverDataModule = Melvezo.GameSystem.FindModule<MVTCG.Network.ServerDataModule>();
            // The account's timezone offset is used to compute the current reset-period date for
            // comparison with the row's resetDate.
            var timezoneOffset = serverDataModule.User.Account.TryRead().timezoneOffset;

            System.Action applyOperationInfo = () =>
            {
                TrialRow resetRow = storyModule.GetOperationInfo();
                operationDecks = JsonConvert.DeserializeObject<List<TrialOpponent>>(resetRow.opponentDecks);
                ResetDate = resetRow.resetDate;
                // True when the current period's date differs from the stored resetDate.
                IsResettable = EpochDate<EpochDateBorder.BorderTrial>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(System.DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC), timezoneOffset) != resetRow.resetDate;
                LoadProgress();
            };

            // Delegate combination runs applyOperationInfo before callback, so state is loaded before
            // the caller is notified.
            var onOperationReset = applyOperationInfo + callback;
            
            // If a TrialRow already exists, state is applied right away and the callback is
            // invoked directly. Otherwise a reset is requested and the row is read again inside
            // applyOperationInfo.
            TrialRow row = storyModule.GetOperationInfo();
            
            if (row != null)
            {
                operationDecks = JsonConvert.DeserializeObject<List<TrialOpponent>>(row.opponentDecks);
                ResetDate = row.resetDate;
                IsResettable = EpochDate<EpochDateBorder.BorderTrial>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(System.DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC), timezoneOffset) != row.resetDate;
                LoadProgress();
                callback.Invoke();
            }
            else
            {
                // The earlier read returned null, so the combined delegate loads the new row
                // before callback runs.
                storyModule.ResetOperation(onOperationReset);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetStage(System.Action callback)
        {
            var serverDataModule = Melvezo.GameSystem.FindModule<MVTCG.Network.ServerDataModule>();
            var timezoneOffset = serverDataModule.User.Account.TryRead().timezoneOffset;
            var storyModule = Melvezo.GameSystem.FindModule<StoryModule>();
            System.Action applyOperationInfo = () =>
            {
                TrialRow row = storyModule.GetOperationInfo();
                operationDecks = JsonConvert.DeserializeObject<List<TrialOpponent>>(row.opponentDecks);
                ResetDate = row.resetDate;
                IsResettable = EpochDate<EpochDateBorder.BorderTrial>.FromTimestamp(SilvervineServerEngine.Timestamp.FromDateTime(System.DateTime.UtcNow, SilvervineServerEngine.Timezone.UTC), timezoneOffset) != row.resetDate;
                LoadProgress();
            };
            
            // applyOperationInfo runs first in the combined delegate, so callback sees refreshed
            // data.
            var onOperationReset = applyOperationInfo + callback;
            
            // Requests a reset unconditionally; IsResettable is not checked here.
            storyModule.ResetOperation(onOperationReset);
        }
    }
}
