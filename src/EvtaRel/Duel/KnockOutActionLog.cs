/*
 * Logs a knockout: the base log keeps the turn and the KnockOut type tag, and this record keeps
 * the card id.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public class KnockOutActionLog : ActionLogBase
    {
        [JsonProperty]
        public readonly int CardId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public KnockOutActionLog(int turn, int cardId) : base(ActionLogType.KnockOut, turn)
        {
            this.CardId = cardId;
        }
    }
}
