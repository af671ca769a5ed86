/*
 * Loads the bonus table from a fixed resource path once, in the static constructor, which runs
 * before the first access to LevelBonusTable.
 */
using IxmeZa;
using System.Collections.Generic;
using ZenviRen.Data;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public static class LevelBonusTableData
    {
        public static Dictionary<int, LevelBonusData> LevelBonusTable;
        private static readonly string dataPath;

        static LevelBonusTableData()
        { 
            dataPath = "Data/UserLevelBonusData";
            LevelBonusTable = BundleResources.LoadEncodedJson<Dictionary<int, LevelBonusData>>(dataPath);
        }
    }
}
