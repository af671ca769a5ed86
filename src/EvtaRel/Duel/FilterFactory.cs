/*
 * Builds one slot test per targetting filter. CreateFilterFunc reads the source's player, slot and
 * character once and returns a closure that a caller can apply to each board slot. Position
 * filters go through View, which for Player2 first maps a slot to its reverse, so the row and lane
 * arithmetic is always done from the source player's side. Filters that compare against the source
 * slot fail when it is null, and their negated forms pass. Closures that use the duel read its
 * battlefield, trigger table or matched slots when they run, not when they are built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaRel.Data;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Turns a TargettingFilter into a test on a board slot, seen from the targetting source (its player, slot and
    /// character). Slot numbers in the filter comments are the source player's view (Player2 sees the board reversed).
    /// A filter not handled here lets every slot through.
    /// </summary>
    public static class FilterFactory
    {
        /// <summary>
        /// The sourceInfo values are copied into locals, so a closure keeps the slot and character
        /// it was built with even if sourceInfo changes later.
        /// </summary>
        public static Func<Slot, bool> CreateFilterFunc(TargettingFilter filter, Duel duel, SourceInfo sourceInfo, Dictionary<string, string> parameters)
        {
            var pno = sourceInfo.PlayerNo;
            var source = sourceInfo.Slot;
            var sourceCharacter = sourceInfo.Character;
            // The result is a flat index: dividing by Battlefield.Column gives the row, and the
            // remainder gives the lane.
            int View(Slot slot) => pno == PlayerNo.Player2 ? slot.SlotEnum.GetReverseSlot().GetIndex() : slot.SlotEnum.GetIndex();
            bool Has(Slot slot) => slot.GetCharacter() != null;
            switch (filter)
            {
                case TargettingFilter.EmptySlot: return slot => slot.IsEmpty();
                case TargettingFilter.CharacterNotExist: return slot => !Has(slot);
                case TargettingFilter.Character: return Has;
                // Ally and Enemy go by the character's Controller, not by which side of the board
                // the slot is on.
                case TargettingFilter.Ally: return slot => Has(slot) && slot.GetCharacter().Controller == pno;
                case TargettingFilter.Enemy: return slot => Has(slot) && slot.GetCharacter().Controller == pno.GetOppositePlayerNo();
                // Unlike Ally, this also lets empty slots through.
                case TargettingFilter.AllySlot: return slot => !Has(slot) || slot.GetCharacter().Controller == pno;
                // With no source slot, ExceptSelf lets every slot through, while Self and
                // SelectedSlot below let none through.
                case TargettingFilter.ExceptSelf: return slot => source == null || slot.SlotEnum != source.SlotEnum;
                case TargettingFilter.Self:
                case TargettingFilter.SelectedSlot: return slot => source != null && slot.SlotEnum == source.SlotEnum;
                case TargettingFilter.Neighbor: return slot => source != null && slot.IsNeighborSlot(source);
                case TargettingFilter.NotNeighbor: return slot => source == null || !slot.IsNeighborSlot(source);
                case TargettingFilter.CrossNeighbor: return slot => source != null && slot.IsCrossNeighborSlot(source);
                case TargettingFilter.SameLine: return slot => source != null && slot.GetLine() == source.GetLine();
                case TargettingFilter.SameLane: return slot => source != null && slot.GetLane() == source.GetLane();
                case TargettingFilter.NotSameLane: return slot => source == null || slot.GetLane() != source.GetLane();
                case TargettingFilter.CrossAll: return slot => source != null && slot.IsCrossSlot(source);
                case TargettingFilter.CrissCross: return slot => source != null && slot.IsCrissCrossSlot(source);
                // The character must exist, its slot must not be locked, and the character must
                // report that a trigger can move it.
                case TargettingFilter.MovableCharacter: return slot => Has(slot) && !slot.IsLocked() && slot.GetCharacter().IsMovableByTrigger();
                case TargettingFilter.FrontLine:
                // Both filters keep only the first row of the source player's view.
                case TargettingFilter.FrontFace: return slot => View(slot) < Battlefield.Column;
                // FrontLane keeps the first two rows, and RearLane keeps every row from the third
                // on.
                case TargettingFilter.FrontLane: return slot => View(slot) < 2 * Battlefield.Column;
                case TargettingFilter.RearLane: return slot => View(slot) >= 2 * Battlefield.Column;
                // Only the third row passes (row index 2), whatever Battlefield.Row is.
                case TargettingFilter.RearFace: return slot => View(slot) / Battlefield.Column == 2;
                case TargettingFilter.WithoutBottomLine: return slot => View(slot) < (Battlefield.Row - 1) * Battlefield.Column;
                case TargettingFilter.RightLane: return slot => View(slot) % Battlefield.Column == Battlefield.RightLane;
                // A slot fails only if it is in the middle lane and in neither the first row nor
                // the last row.
                case TargettingFilter.Edge: return slot => View(slot) % Battlefield.Column != Battlefield.MiddleLane || View(slot) < Battlefield.Column || View(slot) >= (Battlefield.Row - 1) * Battlefield.Column;
                case TargettingFilter.AbleToRecruit: return slot => slot.IsEmpty() && slot.AbleToRecruit();
                case TargettingFilter.ResourceSlot: return slot => slot.HasResource();
                case TargettingFilter.LockedSlot: return slot => slot.IsLocked();
                case TargettingFilter.NotKnockOuted: return slot => Has(slot) && slot.GetCharacter().GetHp() > 0;
                case TargettingFilter.HasNeighborCharacter:
                    // For every slot tested, this scans all battlefield slots for a character next
                    // to it.
                    return slot => duel.Battlefield.GetSlots().Values.Any(other => Has(other) && other.IsNeighborSlot(slot));
                case TargettingFilter.ChargedCharacter: return slot => Has(slot) && slot.GetCharacter().IsCharged();
                case TargettingFilter.NotChargedCharacter: return slot => Has(slot) && !slot.GetCharacter().IsCharged();
                case TargettingFilter.HasTrigger:
                    // A character name with no entry gives a null count, and a null compared with
                    // 0 is false, so that slot fails.
                    return slot => Has(slot) && duel.TriggerTable != null && duel.TriggerTable.GetTriggerDatas(slot.GetCharacter().Name)?.Count > 0;
                case TargettingFilter.Matched:
                    // The matched slots are worked out again on each call, for the tested
                    // character's controller rather than for the source player.
                    return slot => Has(slot) && DuelCalculator.GetMatchedSlots(duel, slot.GetCharacter().Controller, true, true, true).Contains(slot);
                // These pass only when the slot's value is strictly below the source character's,
                // and the LowerThan forms only when it is strictly above; equal values fail both.
                case TargettingFilter.HigherThanTargetHp: return slot => Has(slot) && sourceCharacter != null && slot.GetCharacter().GetHp() < sourceCharacter.GetHp();
                case TargettingFilter.LowerThanTargetHp: return slot => Has(slot) && sourceCharacter != null && slot.GetCharacter().GetHp() > sourceCharacter.GetHp();
                case TargettingFilter.HigherThanTargetAttack: return slot => Has(slot) && sourceCharacter != null && slot.GetCharacter().GetAttack() < sourceCharacter.GetAttack();
                case TargettingFilter.LowerThanTargetAttack: return slot => Has(slot) && sourceCharacter != null && slot.GetCharacter().GetAttack() > sourceCharacter.GetAttack();
                case TargettingFilter.HigherThanTargetCost: return slot => Has(slot) && sourceCharacter != null && slot.GetCharacter().CardCost < sourceCharacter.CardCost;
                case TargettingFilter.LowerThanTargetCost: return slot => Has(slot) && sourceCharacter != null && slot.GetCharacter().CardCost > sourceCharacter.CardCost;
                // A filter with no case here lets every slot through.
                default: return slot => true;
            }
        }
    }
}
