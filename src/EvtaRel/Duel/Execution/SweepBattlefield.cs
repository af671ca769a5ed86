/*
 * Carries, for one player, an integer per battlefield slot, with both values set through the JSON
 * constructor and serialized as properties.
 */
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaRel.Duel.Execution
{
    public class SweepBattlefield : ExecutionBase
    {
        [JsonProperty] public readonly PlayerNo PlayerNo;
        /// <summary>
        /// Keyed by SlotEnum, so each slot holds at most one integer.
        /// </summary>
        [JsonProperty] public EnumDictionary<SlotEnum, int> SlotResourcePair;


        [JsonConstructor]
        public SweepBattlefield(
            PlayerNo playerNo,
            EnumDictionary<SlotEnum, int> slotResourcePair
            )
        {
            this.PlayerNo = playerNo;
            this.SlotResourcePair = slotResourcePair;
        }
        public override void Execute(Duel duel)
        {
        }
    }
}
