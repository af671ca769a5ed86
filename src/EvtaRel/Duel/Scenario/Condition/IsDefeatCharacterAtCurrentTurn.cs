/*
 * Scenario condition that passes when a defeat action log of the chosen player, fetched for the
 * duel's current turn, refers to a card named CharacterName.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsDefeatCharacterAtCurrentTurn : ICondition
    {

        [JsonProperty]
        public string CharacterName;


        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;


        public bool Check(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);

            // duel.Turn is read on each check, so the filter follows the turn being played rather
            // than a fixed number.
            var actionLogList = player.GetActionLogList(ActionLogType.Defeat, duel.Turn);
            foreach (ActionLogBase actionLog in actionLogList)
            {
                DefeatActionLog defeatActionLog = actionLog as DefeatActionLog;
                // Log entries of other types are skipped.
                if (defeatActionLog == null)
                {
                    continue;
                }
                var cardDesc = duel.FindCardDesc(defeatActionLog.CardId);
                // Card ids with no description are skipped.
                if (cardDesc == null || cardDesc.Name != CharacterName)
                {
                    continue;
                }
                return true;
            }
            return false;
        }
    }
}
