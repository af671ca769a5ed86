/*
 * Models one battlefield slot: a fixed position enum, an optional character, a flag list and an
 * ordered list of slot conditions. Placing or removing a character sets a change marker, and that
 * marker stays set until CharacterChangeProcessed clears it, so a caller reads IsCharacterChanged
 * and then acknowledges the change. Condition lookups scan the list in order and return the first
 * match, and SetSlotCondition keeps cosmic cube conditions at the front. Position and adjacency
 * queries go to SlotEnum helpers, and copies are made through the copy constructor, which clones
 * the character and each condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvezo;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Sirenix.OdinInspector;

namespace EvtaRel.Duel
{
    public partial class Slot : ICloneable
    {
        /// <summary>
        /// Set by every constructor, SetCharacter and RemoveCharacter; only
        /// CharacterChangeProcessed clears it.
        /// </summary>
        private bool characterChanged;

        /// <summary>
        /// Null flags or conditions become empty lists, and the slot starts marked as changed,
        /// including after deserialization.
        /// </summary>
        [JsonConstructor]
        public Slot(SlotEnum slotEnum, Character character, List<SlotFlag> flags,
            List<SlotCondition> slotConditions)
        {
            SlotEnum = slotEnum;
            this.character = character;
            Flags = flags ?? new List<SlotFlag>();
            SlotConditions = slotConditions ?? new List<SlotCondition>();
            UpdateCharacterChanged();
        }

        [JsonConverter(typeof(StringEnumConverter))]
        [JsonProperty]
        public readonly SlotEnum SlotEnum;

        [JsonProperty] private Character character;
        public Slot(SlotEnum slotEnum, Character character) : this(slotEnum, character, null, null) { }
        /// <summary>
        /// The character is copied through the Character copy constructor, flags go into a new list
        /// and each condition is cloned; the change marker is not copied, because the called
        /// constructor sets it to true.
        /// </summary>
        public Slot(Slot o) : this(o.SlotEnum, o.character == null ? null : new Character(o.character), new List<SlotFlag>(o.Flags), o.SlotConditions.Select(x => (SlotCondition)x.Clone()).ToList()) { }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public List<SlotFlag> Flags { get; private set; }

        /// <summary>
        /// An empty slot counts as Neutral; otherwise the slot belongs to whoever controls its
        /// character.
        /// </summary>
        public PlayerNo PlayerNo => character == null ? PlayerNo.Neutral : character.Controller;

        public readonly List<SlotCondition> SlotConditions;
        public int Index => SlotEnum.GetIndex();
        
        public Character GetCharacter()
        {
            return character;
        }

        /// <summary>
        /// A null argument empties the slot like RemoveCharacter; the null-conditional skips
        /// setting JustSlotEntered.
        /// </summary>
        public void SetCharacter(Character inputCharacter)
        {
            character = inputCharacter;
            inputCharacter?.SetFlag(CharacterFlag.JustSlotEntered);

            UpdateCharacterChanged();
        }

        public void RemoveCharacter()
        {
            character = null;
            UpdateCharacterChanged();
        }

        public int GetLane()
        {
            return SlotEnum.GetLane();
        }

        public int GetLine()
        {
            return SlotEnum.GetLine();
        }

        /// <summary>
        /// Putting cube conditions at index 0 makes lookups in list order find them first; with two
        /// cube conditions, the newest one is found.
        /// </summary>
        public void SetSlotCondition(SlotCondition slotCondition)
        {
            if (slotCondition is CosmicCubeCondition)
            {
                SlotConditions.Insert(0, slotCondition);
            }
            else
            {
                SlotConditions.Add(slotCondition);
            }
        }

        /// <summary>
        /// The action must not add or remove conditions, because changing a List during foreach
        /// throws InvalidOperationException.
        /// </summary>
        public void ForeachSlotCondition(Action<SlotCondition> action)
        {
            foreach (SlotCondition slotCondition in SlotConditions)
            {
                action.Invoke(slotCondition);
            }
        }

        /// <summary>
        /// An unknown id is ignored.
        /// </summary>
        public void SetConditionElapsedTurn(int conditionId, int turn)
        {
            SlotCondition condition = FindConditionById(conditionId);
            if (condition != null)
            {
                condition.ElapsedTurn = turn;
            }
        }

        public void RemoveSlotCondition(int conditionId)
        {
            SlotCondition condition = FindConditionById(conditionId);
            if (condition != null)
            {
                SlotConditions.Remove(condition);
            }
        }

        /// <summary>
        /// Returns the first condition with the id, or null if there is none.
        /// </summary>
        public SlotCondition FindConditionById(int conditionId)
        {
            foreach (SlotCondition condition in SlotConditions)
            {
                if (condition.ConditionId == conditionId)
                {
                    return condition;
                }
            }

            return null;
        }
        
        /// <summary>
        /// Returns the first condition that is T or derives from T, or null; GetSlotCondition gives
        /// the same result.
        /// </summary>
        public T FindCondition<T>() where T : SlotCondition
        {
            foreach (SlotCondition condition in SlotConditions)
            {
                T temp = condition as T;
                if (temp != null)
                    return temp;
            }

            return null;
        }

        public bool AbleToRecruit()
        {
            // Only flags are checked here; a LockSlotCondition, which IsLocked tests, does not
            // block recruiting.
            return !(HasFlag(SlotFlag.DisableRecruit) || HasFlag(SlotFlag.LockedSlot));
        }

        public bool HasFlag(SlotFlag flag)
        {
            return Flags.Contains(flag);
        }

        public bool HasShield()
        {
            return SlotConditions.Any(condition => condition is SlotShieldCondition);
        }

        public bool HasResource()
        {
            return SlotConditions.Any(condition => condition is CosmicCubeCondition);
        }

        public int GetResource()
        {
            CosmicCubeCondition condition = GetResourceCondition();
            // Gives 0 when the slot has no cube condition.
            return condition == null ? 0 : condition.ShardCount;
        }

        public CosmicCubeCondition GetResourceCondition()
        {
            CosmicCubeCondition temp = null;
            foreach (SlotCondition condition in SlotConditions)
            {
                temp = condition as CosmicCubeCondition;
                if (temp != null)
                    return temp;
            }

            return null;
        }

        public bool IsEmpty()
        {
            // A slot is empty only with no character, no LockSlotCondition and no cube condition;
            // flags play no part.
            return GetCharacter() == null && !IsLocked() && !HasResource();
        }

        public bool IsLocked()
        {
            return SlotConditions.Any(condition => condition is LockSlotCondition);
        }

        public object Clone()
        {
            return new Slot(this);
        }

        public bool HasSlotCondition<T>() where T : SlotCondition
        {
            return GetSlotCondition<T>() != null;
        }

        public T GetSlotCondition<T>() where T : SlotCondition
        {
            foreach (SlotCondition condition in SlotConditions)
            {
                T temp = condition as T;
                if (temp != null)
                {
                    return temp;
                }
            }

            return null;
        }

        private void SetFlagList(IEnumerable<SlotFlag> inputFlags)
        {
            foreach (SlotFlag flag in inputFlags)
            {
                Flags.AddIfNotExist(flag);
            }
        }

        public static SlotEnum GetSlotEnum(int line, int lane)
        {
            int index = line * Battlefield.Column + lane;
            return index.ConvertIndexToSlotEnum();
        }

        public bool IsNeighborSlot(Slot other)
        {
            return SlotEnum.IsNeighbor(other.SlotEnum);
        }
        
        public bool IsCrossNeighborSlot(Slot other)
        {
            return SlotEnum.IsCrossNeighbor(other.SlotEnum);
        }
        
        public bool IsCrossSlot(Slot other)
        {
            return SlotEnum.IsCross(other.SlotEnum);
        }
        
        public bool IsCrissCrossSlot(Slot other)
        {
            // True exactly when IsCross is false for the two slots.
            return !SlotEnum.IsCross(other.SlotEnum);
        }

        /// <summary>
        /// The static forms take both slots and compare their SlotEnum values through
        /// SlotEnumHelper.
        /// </summary>
        public static bool IsNeighborSlot(Slot a, Slot b)
        {
            return SlotEnumHelper.IsNeighborSlotEnum(a.SlotEnum, b.SlotEnum);
        }

        public static bool IsCrossNeighborSlot(Slot a, Slot b)
        {
            return SlotEnumHelper.IsCrossNeighborSlotEnum(a.SlotEnum, b.SlotEnum);
        }

        public static bool IsCrossSlot(Slot a, Slot b)
        {
            return SlotEnumHelper.IsCrossSlotEnum(a.SlotEnum, b.SlotEnum);
        }

        public static bool IsCrissCrossSlot(Slot a, Slot b)
        {
            return SlotEnumHelper.IsCrissCrosSlotEnum(a.SlotEnum, b.SlotEnum);
        }

        public bool IsCharacterChanged()
        {
            return characterChanged;
        }

        public void UpdateCharacterChanged()
        {
            characterChanged = true;
        }

        /// <summary>
        /// Call this after handling the change; the next SetCharacter or RemoveCharacter marks the
        /// slot again.
        /// </summary>
        public void CharacterChangeProcessed()
        {
            characterChanged = false;
        }
    }
}
