/*
 * Captures which slots each player has matched and whether either player could lose to that
 * attack, then on execution settles every slot's character-change state. Create sums the attack of
 * each matched character able to attack and compares it with the opposing player's HP. Execute
 * marks each slot's change as processed, clears NeedMatchStateUpdate and raises
 * NeedUnoccupiedStateUpdate, which UnoccupiedMatch clears after it runs.
 */
using System.Collections.Generic;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;

namespace EvtaRel.Duel.Execution
{
    public class SlotMatch : ExecutionBase
    {
        [JsonProperty] public HashSet<SlotEnum> P1Matched;
        [JsonProperty] public HashSet<SlotEnum> P2Matched;
        [JsonProperty] public bool P1Danger;
        [JsonProperty] public bool P2Danger;
        
        [JsonConstructor]
        private SlotMatch(
            HashSet<SlotEnum> p1Matched,
            HashSet<SlotEnum> p2Matched,
            bool p1Danger,
            bool p2Danger
            )
        {
            this.P1Matched = p1Matched;
            this.P2Matched = p2Matched;
            this.P1Danger = p1Danger;
            this.P2Danger = p2Danger;
        }
        
        public override void Execute(Duel duel)
        {
            duel.Battlefield.ForEachSlot(slot => slot.CharacterChangeProcessed());
            duel.NeedMatchStateUpdate = false;
            duel.NeedUnoccupiedStateUpdate = true;
        }

        /// <summary>
        /// Player1's matched slots threaten Player2 and the reverse: with Player1 attackers of 3
        /// and 4 against Player2 at 7 HP, 7 &lt;= 7 sets P2Danger. Every matched slot must hold a
        /// character, since GetCharacter's result is used without a check; an empty set gives 0
        /// attack, so danger then needs HP of 0 or less.
        /// </summary>
        public static SlotMatch Create(Duel duel, HashSet<SlotEnum> p1Matched, HashSet<SlotEnum> p2Matched)
        {
            var p2Danger = false;
            var p1Attack = 0;
            foreach (var slotEnum in p1Matched)
            {
                var slot = duel.Battlefield.GetSlot(slotEnum);
                var character = slot.GetCharacter();
                if (character.CanAttack())
                    p1Attack += character.GetAttack();
            }
            var p2 = duel.GetPlayer(PlayerNo.Player2);
            if (p2.HP <= p1Attack)
                p2Danger = true;
            var p1Danger = false;
            var p2Attack = 0;
            foreach (var slotEnum in p2Matched)
            {
                var slot = duel.Battlefield.GetSlot(slotEnum);
                var character = slot.GetCharacter();
                if (character.CanAttack())
                    p2Attack += character.GetAttack();
            }
            var p1 = duel.GetPlayer(PlayerNo.Player1);
            if (p1.HP <= p2Attack)
                p1Danger = true;
            return new SlotMatch(p1Matched, p2Matched, p1Danger, p2Danger);
        }
    }
}
