/*
 * Serializable execution that carries a player, a list of string keys and an integer value
 * defaulting to 1. All three fields are readonly and are set only through the JSON constructor.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
namespace EvtaRel.Duel.Execution {
    internal class ActionRecord : ExecutionBase {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly List<string> Key;
        [JsonProperty]
        public readonly int Value;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public ActionRecord(PlayerNo playerNo, List<string> key, int value = 1) {
            this.PlayerNo = playerNo;
            Key = key;
            Value = value;
        }
    }
}
