/*
 * Opt-in JSON model whose only serialized member is DescKey.
 */
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MissionObjectiveData
    {
        [JsonProperty]
        public string DescKey;
    }
}
