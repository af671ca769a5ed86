/*
 * Loads the event-mode stage, stage-group and decoration tables from bundled encoded JSON and
 * answers lookups against them. Each Load method fills its table once and returns early on later
 * calls unless force is true. After stage or group data loads, PostProcess links the two by
 * writing each stage's group id and its 1-based position in that group. It does this only once
 * both tables exist, so they can load in either order. LoadProgress then needs both tables and
 * sets each grouped stage's clear state from the last cleared stage id that the progress query
 * returns.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ZenviRen.Data
{
    public class EventModeDataRepository
    {
        /// <summary>
        /// Keyed by stage id; the stage objects are shared, so PostProcess and LoadProgress change
        /// them in place.
        /// </summary>
        Dictionary<int, EventModeStageData> stageDataTable;
        Dictionary<string, EventModeStageGroupData> stageGroupDataTable;
        Dictionary<string, EventModeDecorationData> decorationDataTable;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStageData(bool force = false)
        {
            if (stageDataTable != null && !force)
                return;

            // A forced reload creates new stage objects, and PostProcess runs again to restore
            // their number and group id.
            stageDataTable = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<int, EventModeStageData>>("Data/EventModeStageData", new[] { new StageDataConverter() });
            PostProcess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadStageGroupData(bool force = false)
        {
            if (stageGroupDataTable != null && !force)
                return;

            var rawGroups = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, EventModeStageGroupData.RawData>>("Data/EventModeStageGroupData");

            // 인덱스는 PostProcess()에서 결정한다.
            stageGroupDataTable = new Dictionary<string, EventModeStageGroupData>(rawGroups.Count);
            // Each raw row is converted here, which parses its stage list and weekday flags.
            foreach (var row in rawGroups)
                stageGroupDataTable.Add(row.Key, new EventModeStageGroupData(row.Value));
            PostProcess();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadDecorationData(bool force = false)
        {
            if (decorationDataTable != null && !force)
                return;

            var rawDecorations = IxmeZa.BundleResources.LoadEncodedJson<Dictionary<string, EventModeDecorationData.RawData>>("Data/EventModeDecorationData");

            // Decorations have no links to the other tables, so no PostProcess follows.
            decorationDataTable = new Dictionary<string, EventModeDecorationData>(rawDecorations.Count);
            foreach (var row in rawDecorations)
                decorationDataTable.Add(row.Key, new EventModeDecorationData(row.Value));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void PostProcess()
        {
            // Returns early until both tables exist; whichever Load runs second does the linking.
            if (stageDataTable == null || stageGroupDataTable == null)
                return;

            // A single set spans all groups, so a stage id that repeats anywhere throws
            // InvalidDataException, even when it repeats within one group.
            var stageIdSet = new HashSet<int>();

            foreach (var stageGroupData in stageGroupDataTable.Values)
            {
                for (var index = 0; index < stageGroupData.StageIdList.Count; ++index)
                {
                    var stageId = stageGroupData.StageIdList[index];

                    if (stageIdSet.Contains(stageId))
                        throw new System.IO.InvalidDataException("동일한 stageId가 여러 그룹에 포함되었습니다.");

                    stageIdSet.Add(stageId);
                    // A group that lists a stage id missing from the stage table throws
                    // KeyNotFoundException here.
                    var stageData = stageDataTable[stageId];
                    // The number is the 1-based position in the sorted group list: stages "5-7"
                    // give ids 5, 6 and 7 the numbers 1, 2 and 3.
                    stageData.SetNumber(index + 1);
                    stageData.SetStageGroupId(stageGroupData.Id);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadProgress()
        {
            foreach (var stageGroupData in stageGroupDataTable.Values)
            {
                var cmd = new EventModeModule.GetClearedLastStageId { StageGroupId = stageGroupData.Id };
                // -1 means nothing is cleared, so by the rule below the first stage becomes
                // ToClear.
                var clearedLastStageIndex = -1;

                if (cmd.Query())
                    clearedLastStageIndex = stageGroupData.StageIdList.IndexOf(cmd.ClearedLastStageId);

                for (var index = 0; index < stageGroupData.StageIdList.Count; ++index)
                {
                    var stageData = stageDataTable[stageGroupData.StageIdList[index]];

                    // With list [101, 102, 103] and cleared id 102 the index is 1, so 101 and 102
                    // are Cleared and 103 is ToClear; with 103 cleared, all three are Cleared.
                    if (index <= clearedLastStageIndex)
                        stageData.ClearData.State = StageState.Cleared;
                    else if (index == clearedLastStageIndex + 1)
                        stageData.ClearData.State = StageState.ToClear;
                    else
                        stageData.ClearData.State = StageState.NotCleared;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventModeStageData GetStageData(int stageID)
            => stageDataTable[stageID];

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventModeStageGroupData GetStageGroupData(string stageGroupId)
            => stageGroupDataTable[stageGroupId];

        /// <summary>
        /// Keeps groups whose [StartTime, EndTime) window holds dateTime; weekdays are not checked
        /// here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<EventModeStageGroupData> GetVisibleStageGroupDataList(DateTime dateTime)
            => stageGroupDataTable.Select(row => row.Value)
            .Where(data => data.IsAvailable(dateTime)).ToList();

        /// <summary>
        /// Includes stages that belong to no group, in dictionary enumeration order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<int> GetAllStageIdList()
            => stageDataTable.Select(row => row.Key).ToList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<EventModeStageGroupData> GetAllEventStageDataList()
            => stageGroupDataTable.Values.ToList();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetNextStageId(int stageId)
        {
            var stageData = stageDataTable[stageId];
            var stageGroupData = stageGroupDataTable[stageData.StageGroupId];
            // StageGroupId must already be set by PostProcess, and the stage must not be last in
            // its group, or index + 1 equals Count and the indexer throws
            // ArgumentOutOfRangeException.
            var index = stageGroupData.StageIdList.IndexOf(stageId);

            return stageGroupData.StageIdList[index + 1];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetLastStageId(string stageGroupId)
        {
            // The list is sorted, so this is the highest stage id in the group; an empty group
            // throws InvalidOperationException.
            return stageGroupDataTable[stageGroupId].StageIdList.Last();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsStageGroupData(string stageGroupId)
            => stageGroupDataTable.ContainsKey(stageGroupId);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public EventModeDecorationData GetDecorationData(string id)
            => decorationDataTable[id];

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ContainsDecorationData(string id)
            => decorationDataTable.ContainsKey(id);
    }
}
