/*
 * Copies a single flag onto the current wave's NeedNextPhase when executed. duel.Wave is read
 * without a null check, so a wave must already exist.
 */
namespace EvtaRel.Duel.Execution
{
    class SetPhaseScript : ExecutionBase
    {
        [Newtonsoft.Json.JsonConstructor]
        public SetPhaseScript(bool needNextPhase_)
        {
            this.needNextPhase = needNextPhase_;
        }
        
        public override void Execute(Duel duel)
        {
            duel.Wave.NeedNextPhase = needNextPhase;
        }

        [Newtonsoft.Json.JsonProperty]
        private readonly bool needNextPhase;
    }
}
