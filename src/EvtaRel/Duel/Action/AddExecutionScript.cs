/*
 * Wraps one prepared execution in an action so it can be queued outside PvP. Process returns that
 * execution unchanged. The constructor also records its type name and its Json.NET serialization.
 * Only those two strings are serialized with the action.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class AddExecutionScript : DuelActionBase
    {
        public AddExecutionScript(PlayerNo playerNo, Execution.ExecutionBase execution = null) : base(playerNo) { Execution = execution; ExecutionName = execution?.GetType().Name; JsonExecutionString = execution == null ? null : JsonConvert.SerializeObject(execution); }

        /// <summary>
        /// Marked JsonIgnore, so the execution object itself is not written out. Only ExecutionName
        /// and JsonExecutionString represent it in JSON.
        /// </summary>
        [JsonIgnore] public Execution.ExecutionBase Execution { get; private set; }
        [JsonProperty] public string ExecutionName { get; private set; }
        /// <summary>
        /// Json.NET output of the execution taken at construction time. It is null when no
        /// execution was given.
        /// </summary>
        [JsonProperty] public string JsonExecutionString { get; private set; }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            return DuelTypeExtMethod.IsPvp(duel.DuelType) == false;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            // The stored instance is added as is, with no copy or rebuild from the JSON string. It
            // may be null if none was supplied.
            executions.Add(Execution);
            return executions;
        }
    }
}
