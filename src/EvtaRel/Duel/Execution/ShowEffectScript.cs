/*
 * Names an effect through its serialized EffectName field, and its Execute leaves the duel's state
 * untouched.
 */
namespace EvtaRel.Duel.Execution
{
    class ShowEffectScript : ExecutionBase
    {
        [Newtonsoft.Json.JsonConstructor]
        public ShowEffectScript(string effectName)
        {
            this.EffectName = effectName;
        }

        public override void Execute(Duel duel)
        {
        }

        [Newtonsoft.Json.JsonProperty]
        public readonly string EffectName;
    }
}
