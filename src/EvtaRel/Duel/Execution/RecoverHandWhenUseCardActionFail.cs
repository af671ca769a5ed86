/*
 * Carries a player number and a card id as a serialized execution; its Execute override contains
 * no statements and changes no duel state.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class RecoverHandWhenUseCardActionFail : ExecutionBase
    {
        [JsonProperty]
        public readonly PlayerNo PlayerNo;
        [JsonProperty]
        public readonly int CardId;
        public RecoverHandWhenUseCardActionFail(PlayerNo playerNo, int cardId) { this.PlayerNo = playerNo; this.CardId = cardId; }

        #region execute
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
        }
        #endregion
    }
}
