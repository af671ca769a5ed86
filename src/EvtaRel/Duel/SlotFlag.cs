/*
 * Per-slot flags numbered 0 to 8; without [Flags] they are separate values, not bit masks.
 */
using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    public enum SlotFlag
    {
        DisableRecruit,
        DisableMoveTo,
        DisableMoveFrom,
        DisableActionCard,
        LockedSlot,
        ReserveLockSlot,
        Recruited,
        IceWall,
        CanMoveHere,
    }
}
