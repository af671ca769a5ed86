/*
 * A scenario condition met when any all-out attack the player logged in the current duel turn
 * dealt more than Damage. Check returns true on the first such entry and false if none qualify.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsAlloutAttackDamageAtCurrentTurnGreaterThan : ICondition
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Damage;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);

            var list = player.GetActionLogList(ActionLogType.AlloutAttack, duel.Turn);

            foreach (var item in list)
            {
                AlloutAttackActionLog actionLog = item as AlloutAttackActionLog;
                if (actionLog == null)
                {
                    continue;
                }
                // Strictly greater: with Damage 5, an attack dealing 5 is skipped and one dealing
                // 6 matches.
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
