/*
 * Captures one side of a combat, either a slot's character or a leader. It holds the card id,
 * name, slot index, damage, HP and owner, plus mutable flags for the effect and the red blink.
 * Four constructors cover characters or leaders, with or without a combat result. Leaders get -1
 * for CardID and SlotEnum, and the result-less constructors leave Damage at 0. Both position
 * helpers check the leader first and then fall back to the slot.
 */
using EvtaRel;
using EvtaRel.Duel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class CombatTargetData
    {
        /// <summary>
        /// -1 for leaders and for empty slots.
        /// </summary>
        public readonly int CardID;
        public readonly string Name;
        public readonly int SlotEnum;
        public readonly int Damage;
        /// <summary>
        /// HP after combat when built from a result; otherwise the current HP. CombatShotBase
        /// treats 0 or less as knocked out.
        /// </summary>
        public readonly int Hp;
        public readonly PlayerNo PlayerNo;
        public readonly bool IsLeader;
        public bool PlayEffect;
        /// <summary>
        /// Only the slot-with-result constructor sets this to true. All other constructors leave it
        /// false until PlayRedBlinkFlag is called.
        /// </summary>
        public bool PlayRedBlink;
        /// <summary>
        /// Optional aim point for a leader. When it is null, GetTargetPosition uses the billboard;
        /// GetCenterPosition always ignores it.
        /// </summary>
        public Transform LeaderTargetTransform;

        /// <summary>
        /// Each constructor assigns only one of these two fields.
        /// </summary>
        private readonly Slot slot;
        private readonly Leader leader;

        /// <summary>
        /// A character in a slot, with the combat result for it.
        /// </summary>
        public CombatTargetData(Slot slot, CombatCharacterResult result)
        {
            this.slot = slot;
            CardID = result.CardID;
            Name = result.CardName;
            SlotEnum = (int)result.SlotEnum;
            Damage = result.Damage;
            Hp = result.Hp;
            // A null slot or an empty slot gives Neutral; otherwise the owner comes from the
            // character's card.
            PlayerNo = slot != null && slot.Character != null ? slot.Character.Card.Owner : PlayerNo.Neutral;
            IsLeader = false;
            PlayEffect = true;
            PlayRedBlink = true;
        }

        /// <summary>
        /// A leader, with the combat result for it.
        /// </summary>
        public CombatTargetData(Leader leader, CombatLeaderResult result)
        {
            this.leader = leader;
            CardID = -1;
            Name = leader.Name;
            SlotEnum = -1;
            Damage = result.Damage;
            Hp = result.HpRemains;
            PlayerNo = leader.PlayerNo;
            IsLeader = true;
            PlayEffect = true;
        }

        /// <summary>
        /// A leader with no combat result.
        /// </summary>
        public CombatTargetData(Leader leader)
        {
            this.leader = leader;
            CardID = -1;
            Name = leader.Name;
            SlotEnum = -1;
            // No result is available, so this uses the leader's current HP, and Damage stays 0.
            Hp = leader.CurrentHp;
            PlayerNo = leader.PlayerNo;
            IsLeader = true;
            PlayEffect = true;
        }

        /// <summary>
        /// The character now in the slot, with no combat result.
        /// </summary>
        public CombatTargetData(Slot slot)
        {
            this.slot = slot;
            // The slot must not be null, because Character, SlotEnum and PlayerNo are all read
            // from it.
            var character = slot.Character;
            // An empty slot yields CardID -1, an empty name and Hp 0.
            CardID = character != null ? character.Card.CardId : -1;
            Name = character != null ? character.Card.Name : string.Empty;
            SlotEnum = (int)slot.SlotEnum;
            Hp = character != null ? character.GetHp() : 0;
            PlayerNo = slot.PlayerNo;
            IsLeader = false;
            PlayEffect = true;
        }

        public Slot GetSlot()
        {
            return slot;
        }

        public Leader GetLeader()
        {
            return leader;
        }

        /// <summary>
        /// For a leader, uses the explicit transform when set and the billboard otherwise. For a
        /// slot, uses the slot's transform. Returns Vector3.zero when there is neither.
        /// </summary>
        public Vector3 GetTargetPosition()
        {
            if (leader != null)
            {
                return LeaderTargetTransform != null
                    ? LeaderTargetTransform.position
                    : leader.BillboardTransform.position;
            }

            return slot != null ? slot.transform.position : Vector3.zero;
        }

        public CombatTargetData SetPlayEffectFlag(bool flag)
        {
            PlayEffect = flag;
            return this;
        }

        /// <summary>
        /// Returns this so it can be chained onto a constructor, as CombatTriggerShotBase does.
        /// </summary>
        public CombatTargetData PlayRedBlinkFlag(bool flag)
        {
            PlayRedBlink = flag;
            return this;
        }

        public Vector3 GetCenterPosition()
        {
            if (leader != null)
            {
                return leader.BillboardTransform.position;
            }

            // Uses the character's center transform when the slot has a character, the slot's
            // transform when it does not, and zero when there is no slot.
            return slot != null ? slot.Character ? slot.Character.CharacterCenterTransform.position : slot.transform.position : Vector3.zero;
        }
    }
}
