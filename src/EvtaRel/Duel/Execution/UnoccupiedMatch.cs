/*
 * Updates who controls each character owned by Unoccupied after slot matching. The card's
 * Controller passes to the side whose turn it is when both players have matches at that slot, or
 * goes back to Unoccupied when its current controller has none left. It then clears
 * NeedUnoccupiedStateUpdate, which SlotMatch.Execute set.
 */
using Melvezo;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Execution
{
    class UnoccupiedMatch : ExecutionBase
    {
        public override void Execute(Duel duel)
        {
            duel.Battlefield.ForEachCharacter((slot, character) =>
            {
                if (character.Owner != PlayerNo.Unoccupied)
                    return;

                var card = duel.FindCardDesc(character.CardId);
                var controller = card.Controller;
                
                if (controller == PlayerNo.Unoccupied)
                {
                    var matchedCharacters = DuelCalculator.GetMatchedSlotsWithEnum(duel, PlayerNo.Player1,
                        slot.SlotEnum, false);
                    var oppMatchedCharacters = DuelCalculator.GetMatchedSlotsWithEnum(duel, PlayerNo.Player2,
                        slot.SlotEnum, false);
                    
                    // Both sides must match at the slot: if only Player1 matches, the controller
                    // stays Unoccupied.
                    if (matchedCharacters.Count > 0 && oppMatchedCharacters.Count > 0)
                        card.Controller = duel.TurnSide;
                }
                else
                {
                    var controllerMatched = DuelCalculator.GetMatchedSlotsWithEnum(duel, controller, slot.SlotEnum, false);
                    if (controllerMatched.Count == 0)
                        card.Controller = PlayerNo.Unoccupied;
                }
            });
            duel.NeedUnoccupiedStateUpdate = false;
        }
    }
}
