/*
 * Logs a defeat: the base log keeps the turn and the Defeat type tag, and this record keeps the
 * card id.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel
{
    public class DefeatActionLog : ActionLogBase
    {
        [JsonProperty]
        public readonly int CardId;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DefeatActionLog(int turn, int cardId) : base(ActionLogType.Defeat, turn)
        {
            this.CardId = cardId;
        }
    }
}
