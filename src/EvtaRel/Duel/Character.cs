/*
 * Holds the changing duel state of one character card: current and maximum HP, current attack,
 * base values derived from card data and a per-rarity enhancement table, counted flags and an
 * ordered list of conditions. Owner, controller, cost, name, token status and level are read
 * through the CardDesc, which SetCardDesc can swap out. Flags are counters rather than booleans:
 * SetFlag adds one, UnsetFlag takes one away, and a flag counts as present only while its count is
 * above zero. Clone goes through the copy constructor, which builds a new flag dictionary and
 * clones each condition but passes the same CardDesc, CardData and result objects.
 */
using Melvezo;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

namespace EvtaRel.Duel
{
    public partial class Character : ICloneable
    {
        public readonly int CardId;

        private CardDesc cardDesc;

        private readonly EnumDictionary<CharacterFlag, int> flags = new EnumDictionary<CharacterFlag, int>();

        private readonly List<Condition> conditions = new List<Condition>();

        public int MaxHP { get; private set; }
        public int Turn { get; set; }

        public CharacterAttackedResult AttackedResult { get; set; }

        public PlayerNo? KnockoutedPlayerNo { get; set; }
        public CombatCharacterResult EngageResult { get; set; }
        /// <summary>
        /// Conditions are cloned one by one, so editing the copy's condition list leaves the
        /// source's list untouched, while AttackedResult, EngageResult, cardDesc and CardData are
        /// shared references.
        /// </summary>
        public Character(Character o) : this(o.CardId, o.hp, o.MaxHP, o.attack, o.Turn, o.AttackedResult, o.KnockoutedPlayerNo, o.EngageResult, o.cardDesc, o.CardData,
            new EnumDictionary<CharacterFlag, int>(o.flags), o.conditions.ConvertAll(x => (Condition)x.Clone()), o.BaseAttack, o.BaseHp) { }
        /// <summary>
        /// A new character starts at full health with MaxHP equal to the computed base HP, and with
        /// four flags each at a count of one.
        /// </summary>
        public Character(CardDesc cardDesc, Data.CardData cardData, Dictionary<Data.CardRarity, List<int>> cardEnhanceData)
        {
            this.cardDesc = cardDesc;
            CardId = cardDesc.CardId;
            CardData = cardData;

            BaseAttack = CalculateBaseAttack(cardDesc, cardData, cardEnhanceData);
            attack = BaseAttack;

            BaseHp = CalculateBaseHp(cardDesc, cardData, cardEnhanceData);
            hp = BaseHp;

            MaxHP = hp;

            Turn = 0;

            KnockoutedPlayerNo = null;

            SetFlag(CharacterFlag.ProcessMyLeaderAbility);
            SetFlag(CharacterFlag.ProcessOpponentLeaderAbility);
            SetFlag(CharacterFlag.JustEntered);
            SetFlag(CharacterFlag.CharacterAbility);
        }
        /// <summary>
        /// Restores each value exactly as given, with no recomputation and no clamping of hp
        /// against maxHP.
        /// </summary>
        [JsonConstructor]
        public Character(int cardId, int hp, int maxHP, int attack, int turn, CharacterAttackedResult attackedResult, PlayerNo? knockoutedPlayerNo, CombatCharacterResult engageResult, CardDesc cardDesc, Data.CardData cardData, EnumDictionary<CharacterFlag, int> flags, List<Condition> conditions, int baseAttack, int baseHp)
        {
            CardId = cardId;
            this.hp = hp;
            MaxHP = maxHP;
            this.attack = attack;
            Turn = turn;
            AttackedResult = attackedResult;
            KnockoutedPlayerNo = knockoutedPlayerNo;

            this.cardDesc = cardDesc;
            CardData = cardData;

            BaseAttack = baseAttack;
            BaseHp = baseHp;

            this.flags = flags;
            this.conditions = conditions;
            this.EngageResult = engageResult;
        }

        [JsonProperty]
        private int hp;


        [JsonProperty]
        private int attack;

        private int baseAttack;

        private int baseHp;
        public Data.CardData CardData { get; set; }


        public PlayerNo Owner => cardDesc.Owner;
        public PlayerNo Controller => cardDesc.Controller;
        public int CardCost => cardDesc.CardCost;
        public string Name => cardDesc.Name;
        public bool IsToken => cardDesc.IsToken;
        public int Level => cardDesc.Level;

        public int BaseAttack
        {
            get => baseAttack;
            private set => baseAttack = value;
        }
        public int BaseHp
        {
            get => baseHp;
            private set => baseHp = value;
        }
        /// <summary>
        /// Lowering the maximum at or below current HP clamps HP through SetHP, while raising it
        /// leaves HP alone; for example, hp 8 with a new max of 5 becomes 5, but with a new max of
        /// 10 it stays 8.
        /// </summary>
        public void SetMaxHp(int resultHp)
        {
            MaxHP = resultHp;

            if (resultHp <= hp)
                SetHP(hp);
        }

        public int GetHp()
        {
            return hp;
        }

        /// <summary>
        /// Only an upper bound is applied, so values below zero are stored as given.
        /// </summary>
        public void SetHP(int resultHP)
        {
            hp = Math.Min(MaxHP, resultHP);
        }

        /// <summary>
        /// MaxHP is set before HP so the clamp in SetHP uses the new maximum; a base of 10 leaves
        /// BaseHp, MaxHP and hp all at 10.
        /// </summary>
        public void SetBaseHP(int BaseHp)
        {
            this.BaseHp = BaseHp;
            SetMaxHp(BaseHp);
            SetHP(BaseHp);
        }
        /// <summary>
        /// Attack is floored at zero, so -3 is stored as 0; BaseAttack is not touched.
        /// </summary>
        public void SetAttack(int atk)
        {
            atk = Math.Max(0, atk);
            attack = atk;
        }
        /// <summary>
        /// Resets current attack to the new base, discarding any earlier changes made through
        /// SetAttack, with no floor applied.
        /// </summary>
        public void SetBaseAttack(int baseAtk)
        {
            BaseAttack = baseAtk;
            attack = BaseAttack;
        }

        public int GetAttack()
        {
            return attack;
        }

        /// <summary>
        /// Uses a List enumerator, so the action must not add or remove conditions or the
        /// enumeration throws.
        /// </summary>
        public void ForeachCondition(Action<Condition> action)
        {
            foreach (var condition in conditions)
            {
                action(condition);
            }
        }

        /// <summary>
        /// Walks by index from the end, so the action can remove the condition it is visiting
        /// without skipping any of the ones still to come.
        /// </summary>
        public void ReverseForeachCondition(Action<Condition> action)
        {
            for (int i = conditions.Count - 1; i >= 0; i--)
            {
                action(conditions[i]);
            }
        }

        /// <summary>
        /// Nothing is removed when the id is unknown or belongs to a condition that is not a
        /// ShieldCondition.
        /// </summary>
        public void RemoveShield(int shieldId)
        {
            var condition = FindConditionById(shieldId);
            if (condition is ShieldCondition)
            {
                conditions.Remove(condition);
            }
        }

        public void SetConditon(Condition condition)
        {
            conditions.Add(condition);
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller change this character's conditions.
        /// </summary>
        public List<Condition> GetConditionList()
        {
            return conditions;
        }
        /// <summary>
        /// Returns the first condition in list order with a matching id, or null when none matches.
        /// </summary>
        public Condition FindConditionById(int conditionId)
        {
            foreach (var con in conditions)
            {
                if (con.ConditionId == conditionId)
                    return con;
            }

            return null;
        }

        public void RemoveCondition(int conditionId)
        {
            var condition = FindConditionById(conditionId);
            if (condition == null)
                return;
            conditions.Remove(condition);
        }

        public EnumDictionary<CharacterFlag, int> GetFlags()
        {
            return flags;
        }

        public void SetConditionElapsedTurn(int conditionId, int turn)
        {
            var cond = FindConditionById(conditionId);
            if (cond == null)
                return;
            cond.ElapsedTurn = turn;
        }

        public bool IsTriggerUsable()
        {
            return !HasFlag(CharacterFlag.CanNotTrigger) &&
                   cardDesc.IsTriggerUsable;
        }

        public bool IsDisableKo()
        {
            if (HasFlag(CharacterFlag.Immortal))
                return true;

            return false;
        }
        public bool IsMovableByTrigger()
        {
            return !HasFlag(CharacterFlag.CanNotMove);
        }

        public bool IsAlloutAttackUsable()
        {
            return !HasFlag(CharacterFlag.CanNotMatch);
        }

        /// <summary>
        /// True when any ExhaustCondition is present in the condition list.
        /// </summary>
        public bool IsCharged()
        {
            return HasCondition<ExhaustCondition>();
        }

        public bool CanAttack()
        {
            return !HasFlag(CharacterFlag.CanNotAttack);
        }

        public bool CanCounterAttack()
        {
            return !HasFlag(CharacterFlag.CanNotCounterAttack);
        }

        /// <summary>
        /// A missing entry and a count of zero or below are both treated as absent.
        /// </summary>
        public bool HasFlag(CharacterFlag flag)
        {
            return flags.ContainsKey(flag) && flags[flag] > 0;
        }

        /// <summary>
        /// Writes the raw count and reports whether the flag was present (count above zero) before
        /// the write.
        /// </summary>
        bool SetFlag(CharacterFlag flag, int b)
        {
            bool beforehasFlag;

            if (flags.ContainsKey(flag))
            {
                beforehasFlag = 0 < flags[flag];
            }
            else
            {
                beforehasFlag = false;
                flags[flag] = 0;
            }
            flags[flag] = b;

            return beforehasFlag;

        }

        /// <summary>
        /// The two index flags hold raw positions rather than counts, so HasFlag reports them
        /// absent when the index is 0; the Moved flag is then incremented as a counter.
        /// </summary>
        public void SetCharacterMoveFlag(int beforeIndex, int afterIndex)
        {
            if (!flags.ContainsKey(CharacterFlag.BeforeIndex))
            {
                flags.Add(CharacterFlag.BeforeIndex, 0);
            }
            flags[CharacterFlag.BeforeIndex] = beforeIndex;
            
            if (!flags.ContainsKey(CharacterFlag.AfterIndex))
            {
                flags.Add(CharacterFlag.AfterIndex, 0);
            }
            flags[CharacterFlag.AfterIndex] = afterIndex;
            SetFlag(CharacterFlag.Moved);
        }

        /// <summary>
        /// A count at zero or below restarts at 1 instead of being incremented, so a count of -1
        /// becomes 1 and a count of 2 becomes 3; returns whether the flag was present beforehand.
        /// </summary>
        public bool SetFlag(CharacterFlag flag)
        {
            int value;
            if (!HasFlag(flag))
                value = 1;
            else
                value = flags[flag] + 1;

            return SetFlag(flag, value);
        }

        /// <summary>
        /// Reads the current count through the indexer, so the flag must already have an entry; the
        /// count can go below zero, and a count of 1 drops to 0 and returns true.
        /// </summary>
        public bool UnsetFlag(CharacterFlag flag)
        {
            int value = flags[flag] - 1;

            return SetFlag(flag, value);
        }
        /// <summary>
        /// Deletes the entry whatever its count, unlike UnsetFlag, which only takes one away.
        /// </summary>
        public bool RemoveFlag(CharacterFlag flag)
        {
            return flags.Remove(flag);
        }

        /// <summary>
        /// Matches subclasses of T as well and always visits the whole list, even after a match.
        /// </summary>
        public bool HasCondition<T>() where T : Condition
        {
            var hasCondition = false;
            ForeachCondition((condition) =>
            {
                if (condition is T)
                    hasCondition = true;
            });

            return hasCondition;
        }

        /// <summary>
        /// Returns the first matching condition in list order, or null when none is of type T.
        /// </summary>
        public T GetCondition<T>() where T : Condition
        {
            foreach(var condition in conditions)
            {
                if (condition is T)
                    return condition as T;
            }

            return null;
        }

        public void SetCardDesc(CardDesc cardDesc)
        {
            this.cardDesc = cardDesc;
        }

        public Object Clone()
        {
            Character clone = new Character(this);


            return clone;
        }

        /// <summary>
        /// Both base stats pass the card's raw value, the enhancement table, the CardDesc level and
        /// the card's rarity to DuelCalculator, with a final argument of 0.
        /// </summary>
        public static int CalculateBaseAttack(CardDesc card, Data.CardData cardData, Dictionary<Data.CardRarity, List<int>> cardEnhanceData)
        {
            return DuelCalculator.GetCharacterAttackByLevel(cardData.atk, cardEnhanceData, card.Level, cardData.rarity, 0);
        }
        public static int CalculateBaseHp(CardDesc card, Data.CardData cardData, Dictionary<Data.CardRarity, List<int>> cardEnhanceData)
        {
            return DuelCalculator.GetCharacterHpByLevel(cardData.hp, cardEnhanceData, card.Level, cardData.rarity, 0);
        }
    }
}
