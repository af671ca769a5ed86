/*
 * Reuses the move of DuelActionMoveCharacter but replaces its validation: base.Validate is not
 * called, so any non-PvP duel accepts the move.
 */
using System;
using Newtonsoft.Json;

namespace EvtaRel.Duel.Action
{
    public class MoveCharacterScript : DuelActionMoveCharacter
    {
        [JsonConstructor]
        public MoveCharacterScript(PlayerNo playerNo, SlotEnum startSlotEnum_, SlotEnum endSlotEnum_) : base(playerNo, startSlotEnum_, endSlotEnum_)
        {
        }

        public override bool Validate(Duel duel)
        {
            return duel.DuelType.IsPvp() == false;
        }
    }
}
