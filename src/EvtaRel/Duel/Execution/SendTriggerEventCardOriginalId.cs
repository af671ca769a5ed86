/*
 * Holds a card's original id as a public read-only field, serialized into JSON, as the data of one
 * execution step.
 */
using Newtonsoft.Json;
using CardDesc = EvtaRel.CardDesc;

namespace EvtaRel.Duel.Execution
{
    public class SendTriggerEventCardOriginalId : ExecutionBase
    {
        public SendTriggerEventCardOriginalId(int originalId)
        {
            OriginalId = originalId;
        }

        public override void Execute(Duel duel)
        {
        }

        [JsonProperty]
        public readonly int OriginalId;
    }
}
