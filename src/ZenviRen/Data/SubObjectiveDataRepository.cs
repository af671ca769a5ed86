using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Melvezo;
using IxmeZa;
using Logger = Melvezo.Logger;

namespace ZenviRen.Data
{
    /// <summary>
    /// 하위 퀘스트 데이터 테이블
    /// </summary>
    public class SubObjectiveDataRepository
    {
        /// <summary>
        /// 하위 퀘스트 테이블
        /// </summary>
        private Dictionary<string, SubObjectiveData> dataTable;

        /// <summary>
        /// 스테이지에 해당하는 하위 퀘스트 맵
        /// </summary>
        private Dictionary<int, List<SubObjectiveData>> stageIdMap;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SubObjectiveDataRepository()
        {
            Load();
        }

        /// <summary>
        /// 불러오기
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Load(bool force = false)
        {
           
            // Reloads only when nothing is loaded yet or force is set; repeated calls are
            // otherwise no-ops.
            if(dataTable == null || force)
            {
                dataTable = BundleResources.LoadEncodedJson<Dictionary<string, SubObjectiveData>>("Data/SubQuestData");
                stageIdMap = null;
                PostProcess();
            }
        }



        /// <summary>
        /// 후처리
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PostProcess()
        {
            // Load clears the map before each call, so the map is rebuilt from the current
            // dataTable.
            if (stageIdMap == null)
            {
                stageIdMap = new Dictionary<int, List<SubObjectiveData>>();

                foreach (var element in dataTable)
                {
                    var data = element.Value;

                    if (stageIdMap.ContainsKey(data.StageID) == false)
                    {
                        stageIdMap[data.StageID] = new List<SubObjectiveData>();
                    }

                    // Rows keep the dictionary's enumeration order within each stage; several
                    // objectives can share one StageID.
                    stageIdMap[data.StageID].Add(data);
                }
            }
        }

        /// <summary>
        /// 하위 퀘스트 ID로 data를 가져옵니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SubObjectiveData Get(string subObjectiveId)
        {
            // Throws KeyNotFoundException for an unknown ID; there is no null fallback.
            return dataTable[subObjectiveId];
        }

        /// <summary>
        /// 스테이지 ID로 data를 가져옵니다.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public SubObjectiveData[] GetDatas(int stageId)
        {
            // Throws for a stage with no objectives; check Contains first. Returns a copy, so
            // callers cannot alter the map's list.
            return stageIdMap[stageId].ToArray();
        }

        /// <summary>
        /// 스테이지 ID에 해당하는 목록이 있는지 체크
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(int stageId)
        {
            return stageIdMap.ContainsKey(stageId);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int[] GetAllStageIDs()
        {
            // One entry per row, so a stage with three objectives appears three times; the result
            // is not distinct.
            return dataTable.Select(x => x.Value).Select(row => row.StageID).ToArray();
        }
    }
}
