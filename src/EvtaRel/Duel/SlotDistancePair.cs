/*
 * Pairs two slots with the board distance between them, computed once at construction.
 * IsSameDistance treats distances within 0.01 as equal, so 1.414 against 1.41 matches.
 */
using UnityEngine;

namespace EvtaRel.Duel
{
    public class SlotDistancePair
    {
        public readonly Slot TargetSlot;
        public readonly Slot Slot;
        public readonly float Distance;
        public SlotDistancePair(Slot targetSlot, Slot slot) { TargetSlot = targetSlot; Slot = slot; Distance = DuelCalculator.GetSlotDistance(targetSlot.SlotEnum, slot.SlotEnum); }

        public bool IsSameDistance(float distance)
        {
            if (Mathf.Abs(distance - Distance) < 0.01f)
            {
                return true;
            }

            return false;
        }
    }
}
