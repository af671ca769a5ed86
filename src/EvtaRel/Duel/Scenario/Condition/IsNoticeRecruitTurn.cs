/*
 * Scenario condition that passes when the current wave's IsNoticeRecruitTurn equals the configured
 * flag; with no wave it fails either way.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsNoticeRecruitTurn: ICondition
    {
        [JsonProperty]
        public bool isNoticeRecruitTurn;

        public bool Check(Duel duel)
        {
            return duel.Wave != null && duel.Wave.IsNoticeRecruitTurn == isNoticeRecruitTurn;
        }

    }

}
