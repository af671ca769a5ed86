/*
 * Stores an attack outcome and a knocked-out player number on the character in a card's slot. For
 * an unchecked result whose attacker is under player control, it also counts one battle finish
 * toward that player's objectives. The slot lookup guards all of this, so an unknown card id
 * leaves the duel unchanged.
 */
using Newtonsoft.Json;
using System.Runtime.CompilerServices;

namespace EvtaRel.Duel.Execution
{
    public class SetCharacterAttackedResult : ExecutionBase
    {
        [JsonProperty]
        private readonly int cardId;

        [JsonProperty]
        private readonly CharacterAttackedResult attackedResult;

        /// <summary>
        /// A null value is written through as it is, so it replaces any player number stored
        /// earlier.
        /// </summary>
        [JsonProperty]
        private readonly PlayerNo? knockoutedPlayerNo;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [JsonConstructor]
        public SetCharacterAttackedResult(int cardId, CharacterAttackedResult attackedResult, PlayerNo? knockoutedPlayerNo)
        { 
            this.cardId = cardId;
            this.attackedResult = attackedResult;
            this.knockoutedPlayerNo = knockoutedPlayerNo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Execute(Duel duel)
        {
            var slot = duel.Battlefield.FindSlot(cardId);

            if (slot is null == false)
            {
                var character = slot.GetCharacter();

                character.AttackedResult = attackedResult;
                character.KnockoutedPlayerNo = knockoutedPlayerNo;

                // Record the finishing battle attack for the attacking player's objectives
                if (!attackedResult.IsChecked
                    && attackedResult.AttackerId is int attackerCardId
                    && duel.GetController(attackerCardId).IsPlayer())
                {
                    // The controller is looked up a second time to reach that player's records.
                    // The objective key is the enum name of AttackedType.Battle, and each
                    // execution that passes the check adds one.
                    var attackerPlayer = duel.GetPlayer(duel.GetController(attackerCardId));

                    attackerPlayer.Records.Increase(ObjectiveType.FinishAttackBy, AttackedType.Battle.ToString(), 1);
                }
            }
        }
    }
}
