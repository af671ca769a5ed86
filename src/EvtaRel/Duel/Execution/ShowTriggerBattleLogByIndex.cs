/*
 * Carries a card name and an index, both written as JSON properties and set only through the
 * constructor.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class ShowTriggerBattleLogByIndex : ExecutionBase
    {
        [JsonProperty] public readonly string CardName;
        [JsonProperty] public readonly int Index;
        public ShowTriggerBattleLogByIndex(string cardName, int index) { this.CardName = cardName; this.Index = index; }
        
        public override void Execute(Duel duel)
        {
        }
    }
}
