/*
 * Models a board of four lines by three lanes, with twelve slots keyed by SlotEnum, plus a list of
 * board-wide area conditions. The filtering queries walk the slots through ForEachSlot or
 * ForEachCharacter, which follow the fixed order of the static SlotEnums list, so their results
 * come back in that order. Neighbour and enemy searches first find a card's slot with FindSlot,
 * which throws when one card id sits in two slots. They then filter the other slots by position
 * test and Controller. Recruiting, moving and swapping work on the existing Slot objects, and
 * Clone builds a new board through the copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using JetBrains.Annotations;
using Newtonsoft.Json;
using EvtaRel.Duel.Execution;

namespace EvtaRel.Duel
{
    public partial class Battlefield : ICloneable
    {
        /// <summary>
        /// Row counts lines and Column counts lanes. GetAllLines uses Row for the number of line
        /// lists and Column both for the lane lists and for the index strides of the diagonal
        /// walks, so Size is the 12 board slots.
        /// </summary>
        public static readonly int Row = 4;
        public static readonly int Column = 3;
        public static readonly int Size = Row * Column;

        /// <summary>
        /// Lane numbers run from 0 to 2 across a line, and IsValidLane accepts exactly this range.
        /// GetAllLines stops a main-diagonal walk after RightLane and a skew-diagonal walk after
        /// LeftLane.
        /// </summary>
        public static readonly int LeftLane = 0;
        public static readonly int MiddleLane = 1;
        public static readonly int RightLane = 2;

        /// <summary>
        /// Line numbers run from 0 to 3, and IsValidLine accepts exactly FirstLine through
        /// FourthLine.
        /// </summary>
        public static readonly int FirstLine = 0;
        public static readonly int SecnondLine = 1;
        public static readonly int ThirdLine = 2;
        public static readonly int FourthLine = 3;

        /// <summary>
        /// Shared iteration order for every board. ForeachSlotEnums walks this list, so every
        /// ForEach-based query returns slots from Slot1 to Slot12.
        /// </summary>
        private static readonly List<SlotEnum> SlotEnums;

        /// <summary>
        /// Filled by InitSlots in the default constructor. The JSON constructor stores whatever
        /// dictionary it is given, which is why GetSlot checks for a missing key.
        /// </summary>
        private readonly EnumDictionary<SlotEnum, Slot> slots;

        /// <summary>
        /// Kept in insertion order, and a lookup by condition id returns the first match.
        /// </summary>
        public readonly List<AreaCondition> AreaConditions;
        /// <summary>
        /// A fresh board gets one empty slot per SlotEnum and no area conditions.
        /// </summary>
        public Battlefield() { slots = new EnumDictionary<SlotEnum, Slot>(); AreaConditions = new List<AreaCondition>(); InitSlots(); }
        /// <summary>
        /// Copies go through the JSON constructor. The slot dictionary passes through
        /// CopyCollection.Clone and each area condition is cloned on its own, so adding to or
        /// removing from the copy's list leaves the source list unchanged.
        /// </summary>
        public Battlefield(Battlefield o) : this(CopyCollection.Clone(o.slots), o.AreaConditions.Select(x => (AreaCondition)x.Clone()).ToList()) { }

        /// <summary>
        /// Runs once before the type is first used, so SlotEnums is filled before any instance
        /// calls InitSlots or ForeachSlotEnums.
        /// </summary>
        static Battlefield()
        {
            SlotEnums = new List<SlotEnum>
            {
                SlotEnum.Slot1, SlotEnum.Slot2, SlotEnum.Slot3, SlotEnum.Slot4, SlotEnum.Slot5, SlotEnum.Slot6,
                SlotEnum.Slot7, SlotEnum.Slot8, SlotEnum.Slot9, SlotEnum.Slot10, SlotEnum.Slot11,
                SlotEnum.Slot12
            };
        }

        /// <summary>
        /// Used by Newtonsoft.Json when deserializing and by the copy constructor. It stores both
        /// arguments as given and does not call InitSlots.
        /// </summary>
        [JsonConstructor]
        public Battlefield(EnumDictionary<SlotEnum, Slot> slots, List<AreaCondition> areaConditions)
        {
            this.slots = slots;
            AreaConditions = areaConditions;
        }

        [CanBeNull]
        public Slot GetSlot(SlotEnum slotEnum)
        {
            // Returns null instead of throwing when the key is absent, which can only happen with
            // a dictionary passed to the JSON constructor.
            if (slots.ContainsKey(slotEnum))
            {
                return slots[slotEnum];
            }
            return null;
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so adding or replacing entries through it
        /// changes this board.
        /// </summary>
        public EnumDictionary<SlotEnum, Slot> GetSlots()
        {
            return slots;
        }

        /// <summary>
        /// A slot counts as empty here only when it holds no character object at all; a character
        /// at zero hp still fills it.
        /// </summary>
        public List<Slot> GetEmptySlots()
        {
            var returnSlots = new List<Slot>();
            ForEachSlot(slot =>
            {
                if (slot.GetCharacter() == null)
                {
                    returnSlots.Add(slot);
                }
            });
            return returnSlots;
        }

        public List<Slot> GetResourceSlots()
        {
            var returnSlots = new List<Slot>();
            ForEachSlot(slot =>
            {
                if (slot.HasResource())
                {
                    returnSlots.Add(slot);
                }
            });
            return returnSlots;
        }

        public List<Slot> GetLockedSlots()
        {
            var returnSlots = new List<Slot>();
            ForEachSlot(slot =>
            {
                if (slot.IsLocked())
                {
                    returnSlots.Add(slot);
                }
            });
            return returnSlots;
        }

        public List<Slot> GetMovableEmptySlots()
        {
            return GetEmptySlotsWithOutFlag(SlotFlag.DisableMoveTo);
        }

        /// <summary>
        /// Uses Slot.IsEmpty rather than a null character check, and leaves out slots that carry
        /// the given flag. GetMovableEmptySlots passes DisableMoveTo.
        /// </summary>
        public List<Slot> GetEmptySlotsWithOutFlag(SlotFlag flag)
        {
            var returnSlots = new List<Slot>();
            ForEachSlot(slot =>
            {
                if (slot.IsEmpty() && !slot.Flags.Contains(flag))
                {
                    returnSlots.Add(slot);
                }
            });
            return returnSlots;
        }

        /// <summary>
        /// Selects by the slot's PlayerNo, not the character's Controller. It skips characters with
        /// hp of zero or below, so a character still standing on the board at 0 hp is not returned.
        /// </summary>
        public List<Slot> GetFilledSlots(PlayerNo playerNo)
        {
            var returnSlots = new List<Slot>();
            //target player slot
            ForEachCharacter((slot, character) =>
            {
                if (slot.PlayerNo != playerNo || character.GetHp() <= 0)
                {
                    return;
                }

                returnSlots.Add(slot);
            });
            return returnSlots;
        }

        /// <summary>
        /// Player1's slots come first, then Player2's, each group in SlotEnum order. Slots with any
        /// other PlayerNo are left out.
        /// </summary>
        public List<Slot> GetCharacterSlots()
        {
            var returnSlots = new List<Slot>();
            var playerNoList = new List<PlayerNo> {PlayerNo.Player1, PlayerNo.Player2};
            foreach (var playerNo in playerNoList)
            {
                returnSlots.AddRange(GetCharacterSlots(playerNo));
            }

            return returnSlots;
        }

        /// <summary>
        /// Ownership comes from the slot's PlayerNo, and characters at any hp are included, unlike
        /// GetFilledSlots.
        /// </summary>
        public List<Slot> GetCharacterSlots(PlayerNo playerNo)
        {
            var returnSlots = new List<Slot>();
            ForEachCharacter((slot, character) =>
            {
                if (slot.PlayerNo != playerNo)
                {
                    return;
                }

                returnSlots.Add(slot);
            });
            return returnSlots;
        }

        /// <summary>
        /// Compares each slot's GetLane with the argument, giving one column of the board in
        /// SlotEnum order.
        /// </summary>
        public List<Slot> GetLaneSlots(int lane)
        {
            var returnSlots = new List<Slot>();
            ForEachSlot(slot =>
            {
                if (slot.GetLane() == lane)
                {
                    returnSlots.Add(slot);
                }
            });

            return returnSlots;
        }

        public List<Slot> GetLineSlots(int line)
        {
            var returnSlots = new List<Slot>();
            ForEachSlot(slot =>
            {
                if (slot.GetLine() == line)
                {
                    returnSlots.Add(slot);
                }
            });

            return returnSlots;
        }

        // 슬롯 방향 기준으로, 주 대각선 방향 슬롯들을 리스트로 돌려준다
        public List<Slot> GetMainDiagonalSlots(SlotEnum slotEnum)
        {
            // Steps back with line − 1 and lane − 1 to one end of the diagonal, then collects
            // forward with +1 and +1. The list therefore runs from the lowest line number to the
            // highest.
            return GetDiagonalSlots(
                slotEnum,
                line => line - 1,
                lane => lane - 1,
                line => line + 1,
                lane => lane + 1
            );
        }

        // 슬롯 방향 기준으로, 반 대각선 방향 슬롯들을 리스트로 돌려준다
        public List<Slot> GetSkewDiagonalSlots(SlotEnum slotEnum)
        {
            // Walks the other diagonal: back with line − 1 and lane + 1, then forward with line +
            // 1 and lane − 1. This list also runs from the lowest line number to the highest.
            return GetDiagonalSlots(
                slotEnum,
                line => line - 1,
                lane => lane + 1,
                line => line + 1,
                lane => lane - 1
            );
        }

        private List<Slot> GetDiagonalSlots(SlotEnum slotEnum, Func<int, int> searchLineFunc, Func<int, int> searchLaneFunc,
                                            Func<int, int> nextLineFunc, Func<int, int> nextLaneFunc)
        {
            // Both callers pass forward steps that undo the backward ones. The forward walk
            // therefore retraces the path and always includes the starting slot.
            var line = slotEnum.GetLine();
            var lane = slotEnum.GetLane();

            // First phase: move back one step at a time until DuelCalculator.IsValidLineLane
            // rejects the next step. This leaves line and lane at the diagonal's far end.
            while (true)
            {
                int nextLine = searchLineFunc(line);
                int nextLane = searchLaneFunc(lane);

                if (DuelCalculator.IsValidLineLane(nextLine, nextLane) == true)
                {
                    line = nextLine;
                    lane = nextLane;
                }
                else
                {
                    break;
                }
            }

            var returnSlots = new List<Slot>();
            while (true)
            {
                SlotEnum startSlotEnum = Slot.GetSlotEnum(line, lane);
                Slot startSlot = GetSlot(startSlotEnum);
                returnSlots.Add(startSlot);

                int next_line = nextLineFunc(line);
                int next_lane = nextLaneFunc(lane);

                if (DuelCalculator.IsValidLineLane(next_line, next_lane) == true)
                {
                    line = next_line;
                    lane = next_lane;
                }
                else
                {
                    break;
                }
            }

            return returnSlots;
        }

        /// <summary>
        /// Always builds 15 lists: 4 lines, 3 lanes, 4 main diagonals and 4 skew diagonals. The
        /// diagonals are walked by slot index through SlotEnumExtMethod.ConvertIndexToSlotEnum, not
        /// by line and lane.
        /// </summary>
        public List<List<Slot>> GetAllLines()
        {
            var lineSlots = new List<List<Slot>>();

            for (var i = 0; i < Row; i++)
            {
                lineSlots.Add(GetLineSlots(i));
            }

            for (var i = 0; i < Column; i++)
            {
                lineSlots.Add(GetLaneSlots(i));
            }

            // main diagonal ( ◤ )
            for (var i = 0; i < Size; i += Column)
            {
                // Main diagonals start at indexes 0, 3, 6 and 9 and step by Column + 1 = 4. Each
                // stops after a right-lane slot or once past index 11. From 0 the walk visits at
                // most 0, 4 and 8. From 9 the next index, 13, is out of range, so that list holds
                // one slot.
                var sameDiagonalSlots = new List<Slot>();

                for (var j = i; j < Size; j += (Column + 1))
                {
                    var slotEnum = SlotEnumExtMethod.ConvertIndexToSlotEnum(j);
                    var slot = GetSlot(slotEnum);
                    sameDiagonalSlots.Add(slot);

                    if (slot.GetLane() == RightLane)
                    {
                        break;
                    }
                }

                lineSlots.Add(sameDiagonalSlots);
            }

            // skew diagonal ( ◥ )
            for (var i = Column - 1; i < Size; i += Column)
            {
                // Skew diagonals start at indexes 2, 5, 8 and 11 and step by Column − 1 = 2,
                // stopping after a left-lane slot. From 2 the walk visits at most 2, 4, 6, 8 and
                // 10; from 11 it visits only 11.
                var sameSkewDiagonalSlots = new List<Slot>();

                for (var j = i; j < Size; j += (Column - 1))
                {
                    var slotEnum = SlotEnumExtMethod.ConvertIndexToSlotEnum(j);
                    var slot = GetSlot(slotEnum);
                    sameSkewDiagonalSlots.Add(slot);

                    if (slot.GetLane() == LeftLane)
                    {
                        break;
                    }
                }

                lineSlots.Add(sameSkewDiagonalSlots);
            }

            return lineSlots;
        }

        public List<List<Slot>> GetAllLines(SlotEnum slotEnum)
        {
            // Four lists through one slot: its line, its lane, and its two diagonals. Each
            // diagonal reaches both board edges and contains the slot itself.
            var lines = new List<List<Slot>>();

            lines.Add(GetLineSlots(slotEnum.GetLine()));
            lines.Add(GetLaneSlots(slotEnum.GetLane()));
            lines.Add(GetMainDiagonalSlots(slotEnum));
            lines.Add(GetSkewDiagonalSlots(slotEnum));

            return lines;
        }

        /// <summary>
        /// 주어진 이름으로 캐릭터가 생성된 슬롯을 찾는다.
        /// 일반적으로 슬롯은 하나만 돌려준다
        /// 그러나 여러개가 돌려질 수도 있으므로 리스트 형식으로 돌려준다
        /// </summary>
        public List<Slot> FindSlots(string characterName)
        {
            // Compares names with string equality, so several characters with different CardIds
            // can match, unlike FindSlot, which matches on CardId.
            var returnSlots = new List<Slot>();
            ForEachCharacter((slot, character) =>
            {
                if (character.Name == characterName)
                {
                    returnSlots.Add(slot);
                }
            });
            return returnSlots;
        }

        /// <summary>
        /// 주어진 슬롯을 기준으로, 해당 슬롯에 가장 인접한 적 캐릭터들이 있는 슬롯의 리스트를 돌려준다
        /// </summary>
        public List<Slot> FindSurroundEnemyCharacter(int id)
        {
            var list = new List<Slot>();
            // A card that is not on the board gives an empty list. FindSlot throws if the id
            // appears in more than one slot.
            var characterSlot = FindSlot(id);

            if (characterSlot != null)
            {
                var targetCharacter = characterSlot.GetCharacter();
                ForEachCharacter((slot, character) =>
                {
                    if (Slot.IsNeighborSlot(slot, characterSlot))
                    {
                        // An enemy is a character with a different Controller, not one in a slot
                        // with a different PlayerNo. The searched character shares its own
                        // Controller, so it is never listed.
                        if (character.Controller != targetCharacter.Controller)
                        {
                            list.Add(slot);
                        }
                    }
                });
            }

            return list;
        }

        /// <summary>
        /// 주어진 슬롯을 기준으로, 해당 슬롯에 인접한 X 접합 슬롯들중 적 캐릭터들이 있는 슬롯의 리스트를 돌려준다
        /// </summary>
        public List<Slot> FindCrissCrossEnemyCharacter(int id)
        {
            var list = new List<Slot>();
            var characterSlot = FindSlot(id);

            if (characterSlot != null)
            {
                var targetCharacter = characterSlot.GetCharacter();
                // Same as the neighbour enemy search, but Slot.IsCrissCrossSlot is the position
                // test.
                ForEachCharacter((slot, character) =>
                {
                    if (Slot.IsCrissCrossSlot(slot, characterSlot))
                    {
                        if (character.Controller != targetCharacter.Controller)
                        {
                            list.Add(slot);
                        }
                    }
                });
            }

            return list;
        }

        /// <summary>
        /// 주어진 슬롯을 기준으로, 인접한 슬롯들에 빈공간(아군,적군 캐릭터 상관없음)의 슬롯의 리스트를 돌려준다
        /// </summary>
        public List<Slot> FindSurroundEmptySlots(int id)
        {
            var list = new List<Slot>();
            var characterSlot = FindSlot(id);

            if (characterSlot != null)
            {
                // Walks all slots rather than characters, because the wanted slots hold no
                // character.
                ForEachSlot(slot =>
                {
                    if (Slot.IsNeighborSlot(slot, characterSlot))
                    {
                        if (slot.GetCharacter() == null)
                        {
                            list.Add(slot);
                        }
                    }
                });
            }

            return list;
        }

        /// <summary>
        /// 주어진 슬롯을 기준으로, 인접한 슬롯들에 빈공간(아군,적군 캐릭터 상관없음)과 적군 캐릭터의 슬롯의 리스트를 돌려준다
        /// </summary>
        public List<Slot> FindSurroundEnemyAndEmptySlots(int id)
        {
            var list = new List<Slot>();
            // The two parts cannot overlap: the enemy part only holds slots with a character, and
            // the empty part only slots without one. Enemy slots come first in the result.
            list.AddRange(FindSurroundEnemyCharacter(id));
            list.AddRange(FindSurroundEmptySlots(id));
            return list;
        }

        public List<Slot> FindSurroundAllyCharacter(int id)
        {
            var list = new List<Slot>();
            var characterSlot = FindSlot(id);

            if (characterSlot != null)
            {
                var targetCharacter = characterSlot.GetCharacter();
                ForEachCharacter((slot, character) =>
                {
                    // The searched card shares its own Controller, so it is kept out by comparing
                    // CardId.
                    if (character.Controller == targetCharacter.Controller && character.CardId != id)
                    {
                        if (Slot.IsNeighborSlot(slot, characterSlot))
                        {
                            list.Add(slot);
                        }
                    }
                });
            }

            return list;
        }

        public List<Slot> FindSurroundCharacter(int id)
        {
            var list = new List<Slot>();
            var characterSlot = FindSlot(id);

            if (characterSlot != null)
            {
                ForEachCharacter((slot, character) =>
                {
                    // Characters of both sides count; only the searched card itself is skipped.
                    if (character.CardId != id)
                    {
                        if (Slot.IsNeighborSlot(slot, characterSlot))
                        {
                            list.Add(slot);
                        }
                    }
                });
            }

            return list;
        }

        public EnumDictionary<SlotEnum, int> FindCosmicCubeSlot()
        {
            var slotDic = new EnumDictionary<SlotEnum, int>();
            // Maps each slot that carries a CosmicCubeCondition to that condition's ShardCount.
            // Slots without one are absent from the result.
            ForEachSlot(slot =>
            {
                slot.ForeachSlotCondition(condition =>
                {
                    if (condition is CosmicCubeCondition cosmicCubeCondition)
                    {
                        slotDic.Add(slot.SlotEnum, cosmicCubeCondition.ShardCount);
                    }
                });
            });

            return slotDic;
        }

        /// <summary>
        /// 슬롯 - 캐릭터 Enum 쌍 딕셔너리
        /// </summary>
        public EnumDictionary<SlotEnum, Character> GetSlotEnumCharacterPair(PlayerNo playerNo)
        {
            var characterDic = new EnumDictionary<SlotEnum, Character>();
            ForEachCharacter((slot, character) =>
            {
                // Filters by Controller, so a character standing in a slot with a different
                // PlayerNo is still listed for the player who controls it.
                if (character.Controller == playerNo)
                {
                    characterDic.Add(slot.SlotEnum, character);
                }
            });
            return characterDic;
        }

        public void RecruitCharacter(SlotEnum slotEnum, Character character)
        {
            var slot = GetSlot(slotEnum);
            // Places the character and marks the slot Recruited, adding the flag only once however
            // many recruits happen there.
            slot.SetCharacter(character);
            slot.Flags.AddIfNotExist(SlotFlag.Recruited);

            // Then every character on the board with a ProcessAfterRecruitCondition, the recruit
            // included, has AblityProcessed cleared. Each such ability is marked unprocessed again
            // after every recruit.
            ForEachCharacter((characterSlot, slotCharacter) =>
            {
                var condition = slotCharacter.GetCondition<ProcessAfterRecruitCondition>();
                if (condition == null)
                {
                    return;
                }
                condition.AblityProcessed = false;
            });
        }

        public void RemoveCharacter(int cardId)
        {
            // A card that is not on the board is ignored.
            var slot = FindSlot(cardId);
            if (slot == null)
            {
                return;
            }

            slot.RemoveCharacter();
        }

        public void MoveCharacter(int moverId, SlotEnum destinationEnum)
        {
            var startSlot = FindSlot(moverId);

            if (startSlot != null)
            {
                // Exchanges the occupants of the two slots. If the destination already holds a
                // character, that character ends up in the mover's old slot. If the destination is
                // empty, the start slot receives null.
                var endSlot = GetSlot(destinationEnum);

                var startCharacter = startSlot.GetCharacter();
                var endCharacter = endSlot.GetCharacter();

                startSlot.SetCharacter(endCharacter);
                endSlot.SetCharacter(startCharacter);
            }
        }

        public void SwapCharacter(int startId, int endId)
        {
            var startSlot = FindSlot(startId);
            var endSlot = FindSlot(endId);

            // Both cards must be on the board, otherwise nothing changes.
            if (startSlot == null || endSlot == null)
            {
                return;
            }

            //swap characters
            var startCharacter = startSlot.GetCharacter();
            var endCharacter = endSlot.GetCharacter();

            startSlot.SetCharacter(endCharacter);
            endSlot.SetCharacter(startCharacter);
        }

        public Character FindCharacter(int cardId)
        {
            var slot = FindSlot(cardId);

            // Null when the card is not placed on the board.
            return slot == null ? null : slot.GetCharacter();
        }

        /// <summary>
        /// slot 자신의 인덱스를 갖고 있고, 해당 슬롯의 캐릭터를 갖고 있는 경우 리턴한다. (주의. 슬롯 자신이 Character.Slot 과 반드시 같다는 보장은 할 수 없다)
        /// </summary>
        public Slot FindSlot(int cardId)
        {
            List<Slot> foundSlots = new List<Slot>();
            foreach (var slot in slots.Values)
            {
                var character = slot.GetCharacter();
                if (character != null && character.CardId == cardId)
                {
                    foundSlots.Add(slot);
                }
            }

            // Two or more slots holding one CardId is treated as an error. The exception message
            // lists the id, name and slot of each holder.
            if (foundSlots.Count >= 2)
            {
                var errorMsg = "Id가 중복된 캐릭터가 존재합니다.";
                foreach (var slot in foundSlots)
                {
                    Character character = slot.GetCharacter();
                    errorMsg += string.Format(" /{0}, {1}, {2}/", character.CardId, character.Name, slot.SlotEnum);
                }
                throw new DuplicateCardIdException(errorMsg);
            }

            // Null when no slot holds the card.
            return foundSlots.Count == 0 ? null : foundSlots[0];
        }

        public object Clone()
        {
            // Returns a new Battlefield built by the copy constructor; callers cast the object
            // result back.
            return new Battlefield(this);
        }

        #region Slot Enum

        /// <summary>
        /// Returns the shared static list itself, so changing it would change the slot set and
        /// iteration order for every board.
        /// </summary>
        public static List<SlotEnum> GetSlotEnumList()
        {
            return SlotEnums;
        }

        /// <summary>
        /// Static counterpart of GetLineSlots that works on SlotEnum values, so no board instance
        /// is needed.
        /// </summary>
        public static List<SlotEnum> GetLineSlotEnumList(int line)
        {
            var rearLineSlotEnums = new List<SlotEnum>();

            ForeachSlotEnums(slotEnum =>
            {
                if (slotEnum.GetLine() == line)
                {
                    rearLineSlotEnums.Add(slotEnum);
                }
            });

            return rearLineSlotEnums;
        }

        private void InitSlots()
        {
            // Creates one Slot per SlotEnum, with null as its second argument.
            ForeachSlotEnums(slotEnum => { slots.Add(slotEnum, new Slot(slotEnum, null)); });
        }

        #endregion

        #region Checker

        public static bool IsValidLine(int line)
        {
            return FirstLine <= line && line <= FourthLine;
        }

        public static bool IsValidLane(int lane)
        {
            return LeftLane <= lane && lane <= RightLane;
        }

        #endregion

        #region ForEach

        public void ForEachCharacter(Action<Slot, Character> characterAction)
        {
            // Skips empty slots, so the action only sees non-null characters, in SlotEnum order.
            ForEachSlot(slot =>
            {
                var character = slot.GetCharacter();
                if (character == null)
                {
                    return;
                }

                characterAction.Invoke(slot, character);
            });
        }

        public void ForEachSlot(Action<Slot> slotAction)
        {
            ForeachSlotEnums(slotEnum =>
            {
                var slot = GetSlot(slotEnum);
                // A null action is ignored here, while ForeachSlotEnums and ForEachCharacter
                // invoke theirs directly.
                slotAction?.Invoke(slot);
            });
        }

        public void ForEachSlot(PlayerNo playerNo, Action<Slot> slotAction)
        {
            // Filters by the slot's PlayerNo, not by any character in it, so empty slots on that
            // side are passed to the action too.
            ForeachSlotEnums(slotEnum =>
            {
                var slot = GetSlot(slotEnum);
                if (slot.PlayerNo != playerNo)
                {
                    return;
                }

                slotAction?.Invoke(slot);
            });
        }

        public static void ForeachSlotEnums(Action<SlotEnum> action)
        {
            foreach (var slotEnum in SlotEnums)
            {
                action.Invoke(slotEnum);
            }
        }

        #endregion

        #region Area Condition

        public void AddAreaCondition(AreaCondition areaCondition)
        {
            // There is no duplicate check. Adding the same ConditionId twice leaves two entries,
            // and lookups by id see the first.
            AreaConditions.Add(areaCondition);
        }

        public void RemoveAreaCondition(int conditionId)
        {
            // Removes only the first condition with that id, and does nothing if none matches.
            var areaCondition = FindAreaConditionByConditionId(conditionId);
            if (areaCondition == null)
            {
                return;
            }
            AreaConditions.Remove(areaCondition);
        }

        public AreaCondition FindAreaConditionByConditionId(int conditionId)
        {
            foreach (var areaCondition in AreaConditions)
            {
                if (areaCondition.ConditionId != conditionId)
                {
                    continue;
                }

                return areaCondition;
            }

            return null;
        }

        public List<AreaCondition> FindAreaConditionsBySourceId(int sourceId)
        {
            var list = new List<AreaCondition>();
            ForeachAreaCondition(condition =>
            {
                if (condition.SourceCardId == sourceId)
                {
                    list.Add(condition);
                }
            });
            return list;
        }

        public List<AreaCondition> FindAreaConditionsByMainTargetId(int mainTargetId)
        {
            var list = new List<AreaCondition>();
            ForeachAreaCondition(condition =>
            {
                // 특정 Condition Type인 경우에만 검색
                if (condition is EnhanceBySourcePosition sourcePosition && sourcePosition.MainTargetId == mainTargetId)
                {
                    list.Add(condition);
                }
            });
            return list;
        }

        public void ForeachAreaCondition(Action<AreaCondition> action)
        {
            // Iterates the live list. An action that adds or removes conditions makes List
            // enumeration throw InvalidOperationException, so changes must wait until the loop
            // ends.
            foreach (var condition in AreaConditions)
            {
                action.Invoke(condition);
            }
        }

        public List<IExecution> CreateRemoveAreaConditionExecution(int sourceId)
        {
            // Gathers the conditions this card is the source of, plus the EnhanceBySourcePosition
            // conditions aimed at it. It returns one RemoveAreaCondition execution per gathered
            // entry, and building this list does not change AreaConditions.
            var sourceIdConditions = FindAreaConditionsBySourceId(sourceId);
            sourceIdConditions.AddRange(FindAreaConditionsByMainTargetId(sourceId));
            return sourceIdConditions.Select(condition => new RemoveAreaCondition(condition.ConditionId)).Cast<IExecution>().ToList();
        }

        #endregion
    }
}
