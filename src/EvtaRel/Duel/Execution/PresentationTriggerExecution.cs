/*
 * Carries the source card's name and the trigger type for a presentation as one serialized
 * execution with no Execute override.
 */
using EvtaRel.Data;
using Newtonsoft.Json;
using System;

namespace EvtaRel.Duel.Execution
{
    public class PresentationTriggerExecution : ExecutionBase
    {

        [JsonProperty]
        public readonly String SourceCardName;

        [JsonProperty]
        public readonly TriggerType Trigger;
        public PresentationTriggerExecution(String sourceCardName, TriggerType trigger) { this.SourceCardName = sourceCardName; this.Trigger = trigger; }
    }
}
