/*
 * Scenario condition that passes when any defeat action log of the chosen player refers to a card
 * whose name equals CharacterName; no turn is passed when the logs are fetched.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsDefeatCharacter : ICondition
    {

        [JsonProperty]
        public string CharacterName;


        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public PlayerNo PlayerNo;


        public bool Check(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);

            var actionLogList = player.GetActionLogList(ActionLogType.Defeat);

            foreach (ActionLogBase actionLog in actionLogList)
            {
                // Log entries of other types are skipped.
                DefeatActionLog defeatActionLog = actionLog as DefeatActionLog;
                if (defeatActionLog == null)
                {
                    continue;
                }
                var cardDesc = duel.FindCardDesc(defeatActionLog.CardId);
                // A card id with no description is skipped, so Name is never read from null.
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
