/*
 * A scenario condition met when any logged all-out attack of the player, from any turn, used fewer
 * than Count cards. Check returns true on the first such entry.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsAlloutAttackCountLessThan : ICondition
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Count;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);
            List<ActionLogBase> list = player.GetActionLogList(ActionLogType.AlloutAttack);

            foreach (ActionLogBase item in list)
            {
                AlloutAttackActionLog actionLog = item as AlloutAttackActionLog;
                if (actionLog == null)
                {
                    continue;
                }
                // With Count 3, an attack of 2 cards matches and one of 3 is skipped; a player
                // with no logged attacks gives false, not a pass.
                if (actionLog.CardIdList.Count >= Count)
                {
                    continue;
                }
                return true;
            }
            return false;
        }
    }
}
