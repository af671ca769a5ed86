/*
 * A scenario condition met when any all-out attack the player logged in the configured Turn dealt
 * more than Damage. Check returns true on the first such entry and false otherwise.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsAlloutAttackDamageGreaterThan : ICondition
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Turn;

        [JsonProperty]
        public int Damage;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);

            // Turn is passed as is, where the current-turn variants pass duel.Turn; unlike
            // IsAfterTurn it is not offset by CampaignStartTurn.
            var list = player.GetActionLogList(ActionLogType.AlloutAttack, Turn);

            foreach (var item in list)
            {
                AlloutAttackActionLog actionLog = item as AlloutAttackActionLog;
                if (actionLog == null)
                {
                    continue;
                }
                if (actionLog.Damage <= Damage)
                {
                    continue;
                }
                return true;
            }
            return false;
        }
    }
}
