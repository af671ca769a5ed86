/*
 * Two read-only flags, for the own side and the opponent, set only by Json.NET field
 * deserialization.
 */
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// 상대 소환 데이터
    /// </summary>    
    [JsonObject(MemberSerialization.Fields)]
    public class StageOptionData
    {
        public readonly bool My;
        public readonly bool Opponent;
    }
}
