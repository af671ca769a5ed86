/*
 * Holds read-only flags, one per game situation, that only Json.NET fills by setting the fields
 * directly, since no constructor or setter assigns them. Any flag absent from the JSON stays
 * false.
 */
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Data
{
    /// <summary>
    /// 대사 발동 가능 여부 데이터
    /// </summary>    
    [JsonObject(MemberSerialization.Fields)]
    public class SpeechAvailabilityData
    {
        public readonly bool AllowMatchingScene;
        public readonly bool AllowStartOfTurn;
        public readonly bool AllowAttackMove;
        public readonly bool AllowFinishingAttack;
        public readonly bool AllowMatchLoss;
        public readonly bool AllowMatchWin;
        public readonly bool AllowUsingActionCard;
        public readonly bool AllowFirstShard;
        public readonly bool AllowShardObtainA;
        public readonly bool AllowShardObtainB;
        public readonly bool AllowShardObtainC;
        public readonly bool AllowMaximumShards;
        public readonly bool AllowInsufficientShards;
        public readonly bool AllowCardSwitch;
    }
}
