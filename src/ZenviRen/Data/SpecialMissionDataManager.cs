/*
 * Loads the special mission and chapter tables from encoded JSON resources, links each chapter to
 * the missions in its ID range, and works out each mission's clear state from the server's
 * highest-finished query. LoadMissionData must run before LoadChapterData, since chapter linking
 * reads MissionDataTable. LoadProgress needs both tables, and it writes ClearData.State onto the
 * shared mission objects. The lookup helpers scan chapter ID ranges to find a mission's chapter,
 * order and difficulty. An "update_story" message whose changed keys start with "special" reruns
 * LoadProgress.
 */
using Melvezo;
using MVTCG.Network;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZenviRen.Data {
    public class SpecialMissionDataManager {

        private readonly string missionDataPath = @"StageTable/SpecialMissionData";
        /// <summary>
        /// Keyed by mission ID; the same mission objects are also held in each chapter's Missions
        /// list, so state set here is seen through chapters too.
        /// </summary>
        public Dictionary<int, SpecialMissionData> MissionDataTable;

        private readonly string chapterDataPath = @"StageTable/SpecialMissionChapterData";
        /// <summary>
        /// Each chapter covers the inclusive mission ID range MissionIDFrom..MissionIDTo for one
        /// Difficulty.
        /// </summary>
        public Dictionary<int, SpecialMissionChapterData> ChapterDataTable;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadMissionData() {
            // The converter fills each entry's opponent deck from its flat numbered card fields.
            MissionDataTable = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<int, SpecialMissionData>>(missionDataPath, new StageDataConverter());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadChapterData() {
            ChapterDataTable = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<int, SpecialMissionChapterData>>(chapterDataPath);

            //Arrange MissonData
            foreach(var item in ChapterDataTable) {
                var chapterData = item.Value;
                // Rebuilt on every call, so reloading does not duplicate missions.
                chapterData.Missions = new List<SpecialMissionData>();

                var missionFrom = chapterData.MissionIDFrom;
                // Inclusive range; IDs absent from MissionDataTable are skipped, e.g. From 10, To
                // 12 with 11 missing gives missions 10 and 12.
                for(; missionFrom <= chapterData.MissionIDTo; ++missionFrom) {
                    if(MissionDataTable.ContainsKey(missionFrom)) {
                        chapterData.Missions.Add(MissionDataTable[missionFrom]);
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadProgress () {
            // Each difficulty is handled on its own, with its own first and last ID from the
            // chapter ranges.
            foreach(StageDifficulty difficulty in (StageDifficulty[])Enum.GetValues (typeof(StageDifficulty))) {
                var firstID = GetFirstStageID (difficulty);
                var lastStageID = GetLastStageID (difficulty);
                var lastID = 0;

                var query = new StoryHistoryModule.GetMaxFinishedQuery(EvtaRel.Duel.DuelParameter.DuelType.SpecialMission, difficulty);

                // Query decides whether the server reports a highest finished stage for this
                // difficulty; LastID is read only after it succeeds.
                if (query.Query ()) {
                    lastID = query.LastID;

                    var firstToClear = false;
                    // Every ID from first to last must exist in MissionDataTable, or the indexer
                    // throws KeyNotFoundException. Example: first 101, last 105, LastID 102 gives
                    // 101 and 102 Cleared, 103 ToClear, 104 and 105 NotCleared.
                    for (var curStageID = firstID; curStageID <= lastStageID; curStageID++) {
                        var missionData = MissionDataTable [curStageID];

                        if (missionData.ID > lastID) {
                            // Only the first mission past LastID becomes ToClear.
                            if (!firstToClear) {
                                missionData.ClearData.State = StageState.ToClear;
                                firstToClear = true;
                            }
                            else {
                                missionData.ClearData.State = StageState.NotCleared;
                            }
                        }
                        else {
                            missionData.ClearData.State = StageState.Cleared;
                        }
                    }
                }
                else {
                    // With no finished stage, every mission is NotCleared and the first is then
                    // made ToClear.
                    for (var curStageID = firstID; curStageID <= lastStageID; curStageID++) {
                        MissionDataTable [curStageID].ClearData.State = StageState.NotCleared;
                    }

                    MissionDataTable [firstID].ClearData.State = StageState.ToClear;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecialMissionData GetMissionDataByID(int missionID) {
            // Throws KeyNotFoundException for an unknown ID; use TryGetMissionDataByID to get null
            // instead.
            return MissionDataTable[missionID];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SpecialMissionData TryGetMissionDataByID(int missionID) {
            if (MissionDataTable.ContainsKey(missionID)) {
                return GetMissionDataByID(missionID);
            }
            else {
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetLastStageID() {
            // Enumerable.Last takes the final entry in dictionary enumeration order and throws
            // InvalidOperationException when the table is empty.
            return MissionDataTable.Last().Value.ID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetLastStageID(StageDifficulty difficulty) {
            // Returns 0 when no chapter has this difficulty.
            var stageID = 0;

            foreach(var data in ChapterDataTable.Values) {
                if(data.Difficulty != difficulty) {
                    continue;
                }
                if(stageID < data.MissionIDTo) {
                    stageID = data.MissionIDTo;
                }
            }

            return stageID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetFirstStageID (StageDifficulty difficulty) {
            // Returns int.MaxValue when no chapter has this difficulty.
            var minID = int.MaxValue;

            foreach (var data in ChapterDataTable.Values) {
                if (data.Difficulty != difficulty) {
                    continue;
                }
                if(data.MissionIDFrom < minID) {
                    minID = data.MissionIDFrom;
                }
            }

            return minID;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetChapterNumberByID(int missionID) {
            foreach(var data in ChapterDataTable.Values) {
                // Returns the first chapter whose inclusive range holds the ID, or 0 if none does.
                if(missionID >= data.MissionIDFrom && missionID <= data.MissionIDTo) {
                    return data.ChapterNumber;
                }
            }

            return 0;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetLastStageIdInChapter(int chapterNumber) {
            // Matches on ChapterNumber alone, so if several difficulties share a number, the first
            // one enumerated wins.
            foreach(var data in ChapterDataTable.Values) {
                if(data.ChapterNumber == chapterNumber) {
                    return data.MissionIDTo;
                }
            }
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetStageOrderByID (int missionID) {
            // Unknown IDs throw here, before the null check.
            var mission = GetMissionDataByID (missionID);

            if (mission == null) {
                return 0;
            }

            var order = 0;
            foreach (var data in ChapterDataTable.Values) {
                if (data.MissionIDFrom <= missionID && missionID <= data.MissionIDTo) {
                    var firstStage = GetMissionDataByID (data.MissionIDFrom);
                    // Position within the chapter, counted from 1: a mission with Number 7 in a
                    // chapter whose first mission has Number 5 gives 3. Returns 0 if no chapter
                    // range holds the ID.
                    order = mission.Number - firstStage.Number + 1;
                    break;
                }
            }

            return order;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StageDifficulty GetStageDifficultyByID(int missionID) {
            foreach (var data in ChapterDataTable.Values) {
                if (data.MissionIDFrom <= missionID && missionID <= data.MissionIDTo) {
                    return data.Difficulty;
                }
            }

            // IDs outside every chapter range fall back to Normal.
            return StageDifficulty.Normal;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<int, SpecialMissionChapterData> GetChapterDataTable(StageDifficulty difficulty) {
            var table = new Dictionary<int, SpecialMissionChapterData>();

            foreach(var item in ChapterDataTable) {
                if(item.Value.Difficulty == difficulty) {
                    // Add throws ArgumentException if two chapters of one difficulty share a
                    // ChapterNumber.
                    table.Add(item.Value.ChapterNumber, item.Value);
                }
            }

            return table;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<int, List<SpecialMissionChapterData>> GetChapterDataListDataTable() {
            var table = new Dictionary<int, List<SpecialMissionChapterData>>();

            foreach(var item in ChapterDataTable) {
                // Groups chapters of every difficulty under their shared ChapterNumber.
                if(!table.ContainsKey(item.Value.ChapterNumber)) {
                    table.Add(item.Value.ChapterNumber, new List<SpecialMissionChapterData>());
                }

                table[item.Value.ChapterNumber].Add(item.Value);
            }

            return table;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StageState GetStageClearStateFromUserDocument (int stageId) {
            // Computes the state for a single stage from a fresh server query, without reading the
            // ClearData.State values set by LoadProgress.
            if (!MissionDataTable.ContainsKey (stageId)) {
                return StageState.NotCleared;
            }

            var lastClearedID = -1;
            var toClearID = -1;
            var difficulty = GetStageDifficultyByID (stageId);

            {
                var query = new StoryHistoryModule.GetMaxFinishedQuery (EvtaRel.Duel.DuelParameter.DuelType.SpecialMission, difficulty);

                if (query.Query ()) {
                    lastClearedID = query.LastID;

                    var lastMission = TryGetMissionDataByID (query.LastID);

                    // The ToClear stage is the last cleared mission's NextStageID; if it is null
                    // or not in the table, toClearID stays -1 and no stage is ToClear.
                    if (lastMission != null && lastMission.NextStageID != null) {
                        var nextMission = TryGetMissionDataByID (lastMission.NextStageID.Value);

                        if (nextMission != null) {
                            toClearID = nextMission.ID;
                        }
                    }
                }
                else {
                    // With no finished stage, lastClearedID stays -1, so only the difficulty's
                    // first stage is ToClear.
                    toClearID = GetFirstStageID (difficulty);
                }
            }

            // Any ID up to the last cleared one counts as Cleared; e.g. with LastID 102, stage 101
            // is Cleared.
            if (stageId <= lastClearedID) {
                return StageState.Cleared;
            }
            else if (stageId == toClearID) {
                return StageState.ToClear;
            }

            return StageState.NotCleared;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        [Melvezo.Handler("update_story")]
        private void OnHandler(MVTCG.Network.ServerDataModule.TableUpdated msg) {
            List<string> changedKeys = msg.Changes.Keys.ToList();

            // One matching key is enough to recompute progress for every difficulty.
            if(changedKeys.Exists(x => x.StartsWith("special"))) {
                LoadProgress();
            }
        }
    }
}
