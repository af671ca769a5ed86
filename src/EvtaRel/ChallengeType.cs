/*
 * Defines the challenge kinds as EnumImpl instances that JSON reads and writes as strings. Only
 * Advanced exists. It is created once in the static constructor, and the private constructor stops
 * other code from adding kinds.
 */
using Newtonsoft.Json;

namespace EvtaRel
{
    /// <summary>
    /// チャレンジ種類
    /// </summary>
    [JsonConverter(typeof(CustomClassFieldConverter<ChallengeType, string>))]
    public class ChallengeType : EnumImpl<ChallengeType>
    {
        /// <summary>
        /// チャレンジ種類(上級)
        /// </summary>
        public static readonly ChallengeType Advanced;
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static ChallengeType()
        {
            Advanced = new ChallengeType("Advanced");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ChallengeType(string name) : base(name)
        {
        }
    }
}
