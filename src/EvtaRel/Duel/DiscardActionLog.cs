/*
 * Logs a discard: the base log keeps the turn and the Discard type tag, and this record keeps the
 * discarded card's id.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace EvtaRel.Duel
{
    public class DiscardActionLog : ActionLogBase
    {
        [JsonProperty]
        public readonly int CardId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DiscardActionLog(int turn, int cardId) : base(ActionLogType.Discard, turn)
        {
            this.CardId = cardId;
        }
    }
}
