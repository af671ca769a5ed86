/*
 * Scenario condition that passes once the player's record for the AcquireLoot objective under
 * LootId reaches ItemCount.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsLootItemConsumedEqualOrGreaterThan : ICondition
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public PlayerNo PlayerNo;
        [JsonProperty] public string LootId;
        [JsonProperty] public int ItemCount;

        public bool Check(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);
            var consumed = player.Records.Get(ObjectiveType.AcquireLoot, LootId);
            // The comparison is inclusive: with ItemCount 2, a recorded 2 already passes.
            return consumed >= ItemCount;
        }

    }
}
