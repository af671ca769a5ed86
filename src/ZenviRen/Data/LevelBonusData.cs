/*
 * Per-entry bonus data; only BonusHp, read from JSON, is stored.
 */
using ZenviRen.Data;
using IxmeZa;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    public class LevelBonusData
    {
        [JsonProperty]
        public readonly int BonusHp;
    }
}
