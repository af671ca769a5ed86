/*
 * A scenario condition met when any all-out attack logged for the player during the current duel
 * turn used more than Count cards. Check asks the player for AlloutAttack log entries filtered by
 * duel.Turn and returns true on the first match, false when none match or none exist.
 */
using EvtaRel.Data;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsAlloutAttackCountAtCurrentTurnGreaterThan : ICondition
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;

        [JsonProperty]
        public int Count;

        public bool Check(Duel duel)
        {
            Player player = duel.GetPlayer(PlayerNo);

            var list = player.GetActionLogList(ActionLogType.AlloutAttack,duel.Turn);

            foreach (var item in list)
            {
                AlloutAttackActionLog actionLog = item as AlloutAttackActionLog;
                if (actionLog == null)
                {
                    continue;
                }
                // Strictly greater: with Count 2, an attack listing 2 card ids is skipped and one
                // listing 3 matches.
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
