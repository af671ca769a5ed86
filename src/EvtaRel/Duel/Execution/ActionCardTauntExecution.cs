/*
 * Records on a battlefield character which action card it taunts with: Execute finds the character
 * by its source id and writes the action card id into that character's ActionCardTauntCondition.
 */
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class ActionCardTauntExecution : ExecutionBase
    {
        [JsonProperty] private int sourceId;
        [JsonProperty] private int actionCardId;
        public ActionCardTauntExecution(int sourceId, int actionCardId) { this.sourceId = sourceId; this.actionCardId = actionCardId; }

        public override void Execute(Duel duel)
        {
            Character character;
            // A source character no longer on the battlefield makes this a no-op.
            if ((character = duel.Battlefield.FindCharacter(this.sourceId)) == null)
            {
                return;
            }
            // The condition is used without a null check, so the character must already carry an
            // ActionCardTauntCondition.
            var condition = character.GetCondition<ActionCardTauntCondition>();
            condition.TauntAtionCardId = this.actionCardId;
            
        }
    }
}
