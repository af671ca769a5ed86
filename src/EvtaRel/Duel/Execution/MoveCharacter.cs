/*
 * Moves a character card to another battlefield slot when executed, passing the card id and target
 * slot to Battlefield.MoveCharacter. The start slot, messaging flag and resource count travel with
 * the record, but Execute does not read them.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    public class MoveCharacter : ExecutionBase
    {
        [JsonProperty]
        public readonly int CardID;

        [JsonProperty]
        public readonly SlotEnum TargetSlotEnum;

        [JsonProperty]
        public readonly SlotEnum StartSlotEnum;
        [JsonProperty]
        //メッセージイベント中移動ならTrue
        public readonly bool IsMessaging;

        [JsonProperty]
        public readonly int GetResourceCount;
        /// <summary>
        /// When callers omit them, isMessaging defaults to false and getResourceCount to zero.
        /// </summary>
        public MoveCharacter(int cardID, SlotEnum startSlotEnum, SlotEnum targetSlotEnum, bool isMessaging = false, int getResourceCount = 0) { CardID = cardID; StartSlotEnum = startSlotEnum; TargetSlotEnum = targetSlotEnum; IsMessaging = isMessaging; GetResourceCount = getResourceCount; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            Battlefield bf = duel.Battlefield;
            bf.MoveCharacter(this.CardID, this.TargetSlotEnum);
        }
    }
}
