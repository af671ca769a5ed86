/*
 * A scenario condition met when any all-out attack the player logged in the current duel turn
 * dealt less than Damage. Check returns true on the first such entry.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsAlloutAttackDamageAtCurrentTurnLessThan : ICondition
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
                // With Damage 5, an attack dealing 4 matches and one dealing 5 is skipped; no
                // logged attacks gives false.
                if (actionLog.Damage >= Damage)
                {
                    continue;
                }
                return true;
            }
            return false;
        }
    }
}
