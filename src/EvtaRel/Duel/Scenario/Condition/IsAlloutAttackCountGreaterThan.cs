/*
 * A scenario condition met when any all-out attack the player has logged, in any turn, used more
 * than Count cards. Check scans the AlloutAttack log entries and returns true on the first match.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsAlloutAttackCountGreaterThan : ICondition
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Count;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            // No turn argument is passed, so entries from every turn are scanned.
            var list = player.GetActionLogList(ActionLogType.AlloutAttack);

            foreach (var item in list)
            {
                AlloutAttackActionLog actionLog = item as AlloutAttackActionLog;
                if (actionLog == null)
                {
                    continue;
                }
                // With Count 1, only an attack whose CardIdList holds 2 or more ids passes.
                if (actionLog.CardIdList.Count <= Count)
                {
                    continue;
                }
                return true;
            }
            return false;
        }
    }

}
