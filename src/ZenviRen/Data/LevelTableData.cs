/*
 * Lazily loads the level-to-experience table once and caches it in a static singleton together
 * with its derived maximum level.
 */
using IxmeZa;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class LevelData
    {
        public int level;
        public int requiredExp;
    }

    public class LevelTableData
    {
        public Dictionary<int, LevelData> levelTable;
        
        private static LevelTableData singleton;
        
        public static LevelTableData GetLevelTableData()
        {
            var dataPath = "";

            if (singleton == null)
            {
                dataPath = "Data/UserLevelExpData";
                var newLevelTableData = new LevelTableData();
                newLevelTableData.levelTable = BundleResources.LoadEncodedJson<Dictionary<int, LevelData>>(dataPath);
                singleton = newLevelTableData;
                // Takes the last key in the dictionary's enumeration order plus one, e.g. a last
                // key of 50 gives MaxUserLevel 51; an empty table makes Last() throw.
                singleton.MaxUserLevel = singleton.levelTable.Keys.Last() + 1;
            }

            return singleton;
        }

        public int MaxUserLevel { get; private set; }
    }
}
