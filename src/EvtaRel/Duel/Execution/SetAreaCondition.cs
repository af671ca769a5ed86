/*
 * Adds one area condition, kept in a serialized field, to the duel's battlefield when the step
 * executes.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    class SetAreaCondition : ExecutionBase
    {
        [JsonProperty]
        public readonly AreaCondition Condition;

        /// <summary>
        /// Json.NET builds the step through this constructor and matches the condition parameter to
        /// the Condition field.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public SetAreaCondition(AreaCondition condition)
        {
            this.Condition = condition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var battlefield = duel.Battlefield;

            battlefield.AddAreaCondition(this.Condition);
        }
    }
}
