/*
 * Scenario condition that passes when the chosen player has a recruit action log, fetched for
 * Turn, whose card name equals CharacterName, whose own Turn equals Turn and, if SlotEnum is set,
 * whose slot matches.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class CheckLastActionIsRecruit : ICondition
    {
        [JsonProperty]
        public string CharacterName;
        [JsonProperty]
        public PlayerNo PlayerNo;
        [JsonProperty]
        public int Turn = 0;
        [JsonProperty]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public SlotEnum? SlotEnum = null;

        public bool Check(Duel duel)
        {
            var player = duel.GetPlayer(PlayerNo);

            var actionLogList = player.GetActionLogList(ActionLogType.Recruit, this.Turn);
            foreach(ActionLogBase actionLog in actionLogList){
                // Log entries of other types are skipped rather than failing the check.
                RecruitActionLog recruitActionLog = actionLog as RecruitActionLog;
                if (recruitActionLog == null){
                    continue;
                }
                var cardId = recruitActionLog.CardId;
                var name = duel.FindCardDesc(cardId).Name;

                bool nameCondition = (name == CharacterName);
                bool slotCondition = SlotEnum == null || (recruitActionLog.SlotEnum == SlotEnum);
                bool lastTurnCondition = (recruitActionLog.Turn == Turn);

                if (nameCondition && slotCondition && lastTurnCondition){
                    return true;
                }
            }
            return false;
        }
    }
}
