/*
 * Grid arithmetic for board slots. A slot's integer value is its index, laid out row by row with
 * Battlefield.Column slots per line. GetLine and GetLane turn an index into coordinates, and
 * Duel.Slot.GetSlotEnum turns them back. The SlotEnumHelper predicates compare those coordinates
 * to classify two slots as neighbours, diagonals or straight lines. They also find the slot midway
 * between two slots that are two steps apart.
 */
using System.Collections.Generic;
using Melvezo;
using UnityEngine;

namespace EvtaRel {
    public static class SlotEnumExtMethod {
        private static readonly List< SlotEnum > REVERSE_SLOTS;

        public static int GetIndex(this SlotEnum slotEnum) {
            return (int) slotEnum;
        }

        public static int GetLine(this SlotEnum slotEnum) {
            var                                                           index = GetIndex(slotEnum);
            var line  = (int) Mathf.Floor((float) index / Duel.Battlefield.Column);
            return line;
        }

        public static int GetLane(this SlotEnum slotEnum) {
            var index = GetIndex(slotEnum);
            var lane  = index % Duel.Battlefield.Column;
            return lane;
        }

        /// <summary>
        /// Returns the shared list itself, so a caller that changes it changes every later
        /// GetReverseSlot result.
        /// </summary>
        public static List< SlotEnum > GetReverseSlotEnums() {
            return REVERSE_SLOTS;
        }

        public static SlotEnum GetReverseSlot(this SlotEnum slotEnum) {
            return REVERSE_SLOTS[GetIndex(slotEnum)];
        }

        public static SlotEnum ConvertIndexToSlotEnum(this int index) {
            return (SlotEnum) index;
        }

        public static bool IsCrossNeighbor(this SlotEnum thisSlot, SlotEnum otherSlot) {
            return SlotEnumHelper.IsCrossNeighborSlotEnum(thisSlot, otherSlot);
        }

        public static bool IsCross(this SlotEnum thisSlot, SlotEnum otherSlot) {
            // Any diagonal (IsCrossSlotEnum); IsCrossNeighbor is the adjacent-diagonal test.
            return SlotEnumHelper.IsCrossSlotEnum(thisSlot, otherSlot);
        }

        public static bool IsNeighbor(this SlotEnum thisSlot, SlotEnum otherSlot) {
            return SlotEnumHelper.IsNeighborSlotEnum(thisSlot, otherSlot);
        }

        static SlotEnumExtMethod() {
            // Four groups of three, with the group order reversed and the order inside each group
            // kept. A slot value outside 0 to 11 makes GetReverseSlot throw
            // ArgumentOutOfRangeException.
            REVERSE_SLOTS = new List< SlotEnum >() {SlotEnum.Slot10, SlotEnum.Slot11, SlotEnum.Slot12, SlotEnum.Slot7, SlotEnum.Slot8, SlotEnum.Slot9, SlotEnum.Slot4, SlotEnum.Slot5, SlotEnum.Slot6, SlotEnum.Slot1, SlotEnum.Slot2, SlotEnum.Slot3};
        }
    }

    public static class SlotEnumHelper {
        /// <summary>
        /// True only for a diagonally adjacent slot. Same line and same lane are ruled out first,
        /// then IsNeighborSlotEnum requires both differences to be one.
        /// </summary>
        public static bool IsCrossNeighborSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum) {
            var startLine = startSlotEnum.GetLine();
            var endLine   = endSlotEnum.GetLine();
            var startLane = startSlotEnum.GetLane();
            var endLane   = endSlotEnum.GetLane();

            if (startLine == endLine) {
                return false;
            }

            if (startLane == endLane) {
                return false;
            }

            return IsNeighborSlotEnum(startSlotEnum, endSlotEnum);
        }

        /// <summary>
        /// True when both slots share a line or a lane, including a slot compared with itself.
        /// </summary>
        public static bool IsCrissCrosSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum) {
            var startLine = startSlotEnum.GetLine();
            var endLine   = endSlotEnum.GetLine();
            var startLane = startSlotEnum.GetLane();
            var endLane   = endSlotEnum.GetLane();

            if (startLine == endLine) {
                return true;
            }

            return startLane == endLane;
        }

        public static bool IsCrossSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum) {
            var startLine = startSlotEnum.GetLine();
            var endLine   = endSlotEnum.GetLine();
            var startLane = startSlotEnum.GetLane();
            var endLane   = endSlotEnum.GetLane();
            var md        = Mathf.Abs(endLane - startLane);
            var vd        = Mathf.Abs(endLine - startLine);

            for (var i = 1; i < Duel.Battlefield.Column; i++) {
                if (i == md && i == vd) {
                    return true;
                }
            }

            return false;
        }

        public static bool IsNeighborSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum) {
            var startLine = startSlotEnum.GetLine();
            var endLine   = endSlotEnum.GetLine();

            // Any other slot within one line and one lane counts, diagonals included; a slot is
            // not its own neighbour.
            if (startSlotEnum == endSlotEnum) {
                return false;
            }

            if (Mathf.Abs(startLine - endLine) >= 2) {
                return false;
            }

            var startLane = startSlotEnum.GetLane();
            var endLane   = endSlotEnum.GetLane();
            if (Mathf.Abs(startLane - endLane) >= 2) {
                return false;
            }

            return true;
        }

        public static bool IsTwoSlotDistanceSlotEnum(SlotEnum startSlotEnum, SlotEnum endSlotEnum, out int obstacleLine, out int obstacleLane) {
            var startLine = startSlotEnum.GetLine();
            var endLine   = endSlotEnum.GetLine();
            var startLane = startSlotEnum.GetLane();
            var endLane   = endSlotEnum.GetLane();

            // The out values default to the start position and keep it when the method returns
            // false.
            obstacleLine = startLine;
            obstacleLane = startLane;

            if (startLane == endLane && Mathf.Abs(startLine - endLine) == 2) {
                obstacleLine = startLine + (endLine - startLine) / 2;
                return true;
            }

            if (startLine == endLine && Mathf.Abs(startLane - endLane) == 2) {
                obstacleLane = startLane + (endLane - startLane) / 2;
                return true;
            }

            // In the diagonal case, two lines and two lanes away, both coordinates are set to the
            // midpoint.
            if (Mathf.Abs(startLine - endLine) == 2 && Mathf.Abs(startLane - endLane) == 2) {
                obstacleLine = startLine + (endLine - startLine) / 2;
                obstacleLane = startLane + (endLane - startLane) / 2;
                return true;
            }

            return false;
        }

        public static List< SlotEnum > GetSlotEnumsStartToEnd(SlotEnum startSlotEnum, SlotEnum endSlotEnum) {
            var slotEnums = new List< SlotEnum >();

            // The list always begins with start, then end; the middle slot, when found, is
            // appended after them.
            slotEnums.Add(startSlotEnum);
            slotEnums.Add(endSlotEnum);

            //違う縦横の2マス以下のスロットを血する
            var startLine = startSlotEnum.GetLine();
            var endLine   = endSlotEnum.GetLine();
            var startLane = startSlotEnum.GetLane();
            var endLane   = endSlotEnum.GetLane();
            var obstacleLine = startLine;
            var obstacleLane = startLane;

            //障害スロットの取得
            if (startLane == endLane && Mathf.Abs(startLine - endLine) == 2) {
                obstacleLine = startLine + (endLine - startLine) / 2;
            }

            if (startLine == endLine && Mathf.Abs(startLane - endLane) == 2) {
                obstacleLane = startLane + (endLane - startLane) / 2;
            }

            if (Mathf.Abs(startLine - endLine) == 2 && Mathf.Abs(startLane - endLane) == 2) {
                obstacleLine = startLine + (endLine - startLine) / 2;
                obstacleLane = startLane + (endLane - startLane) / 2;
            }

            // When no two-step case matched, the obstacle coordinates are still the start's, so
            // the start slot is passed here again.
            var obstacleSlotEnum = Duel.Slot.GetSlotEnum(obstacleLine, obstacleLane);
            slotEnums.AddIfNotExist(obstacleSlotEnum);
            return slotEnums;
        }
    }
}
