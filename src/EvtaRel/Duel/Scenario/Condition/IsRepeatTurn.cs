/*
 * Scenario condition that fires from StartTurn onward every Interval turns; for example, StartTurn
 * 3 and Interval 2 pass on turns 3, 5 and 7.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Scenario.Condition
{
    public class IsRepeatTurn : ICondition
    {
        [JsonProperty]
        public int StartTurn;
        [JsonProperty]
        public int Interval;
        [JsonProperty]
        public int AlreadyCheckTurn = -1;

        public bool Check(Duel duel)
        {
            // The turn stored in AlreadyCheckTurn is refused even when it would otherwise match.
            if (AlreadyCheckTurn == duel.Turn)
            {
                return false;
            }
            if (duel.Turn < StartTurn)
            {
                return false;
            }
            // Interval 1, 0 or a negative value means every turn, which also avoids a modulo by
            // zero.
            if (Interval <= 1)
            {
                return true;
            }
            return (duel.Turn - StartTurn) % Interval == 0;
        }


    }
}
