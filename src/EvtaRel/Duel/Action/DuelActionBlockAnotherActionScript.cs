/*
 * Outside PvP, emits one BlockAnotherActionScript execution that carries a card name, a block flag
 * and a dialogue key. The action only packages these values. Their effect depends on that
 * execution.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class DuelActionBlockAnotherActionScript : DuelActionBase
    {
        [JsonProperty] private readonly string cardName;
        [JsonProperty] private readonly bool isBlock;
        /// <summary>
        /// Unlike the other fields, this one is public and not readonly, so it can be changed after
        /// construction.
        /// </summary>
        [JsonProperty] public string dialogueKey;
        public DuelActionBlockAnotherActionScript(PlayerNo playerNo, string cardName, bool isBlock, string dialogueKey) : base(playerNo) { this.cardName = cardName; this.isBlock = isBlock; this.dialogueKey = dialogueKey; }

        public override bool Validate(global::EvtaRel.Duel.Duel duel)
        {
            if (DuelTypeExtMethod.IsPvp(duel.DuelType))
                return false;

            return true;
        }

        public override System.Collections.Generic.List<Execution.IExecution> Process(global::EvtaRel.Duel.Duel duel)
        {
            var executions = new System.Collections.Generic.List<Execution.IExecution>();
            // The three values are passed through unchanged.
            executions.Add(new Execution.BlockAnotherActionScript(cardName, isBlock, dialogueKey));
            return executions;
        }
    }
}
