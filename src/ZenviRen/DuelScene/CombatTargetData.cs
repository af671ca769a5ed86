using EvtaRel;
using EvtaRel.Duel;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    public partial class CombatTargetData
    {
        public readonly int CardID;
        public readonly string Name;
        public readonly int SlotEnum;
        public readonly int Damage;
        public readonly int Hp;
        public readonly PlayerNo PlayerNo;
        public readonly bool IsLeader;
        public bool PlayEffect;
        public bool PlayRedBlink;
        public Transform LeaderTargetTransform;

        public Slot GetSlot()
        {
            return slot;
        }

        public Leader GetLeader()
        {
            return leader;
        }

        /// <summary>
        /// Leader priority: the override transform, then the billboard. A character uses the slot,
        /// and with neither a leader nor a slot this returns Vector3.zero.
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

        public CombatTargetData PlayRedBlinkFlag(bool flag)
        {
            PlayRedBlink = flag;
            return this;
        }

        /// <summary>
        /// Unlike GetTargetPosition, this ignores LeaderTargetTransform.
        /// </summary>
        public Vector3 GetCenterPosition()
        {
            if (leader != null)
            {
                return leader.BillboardTransform.position;
            }

            // A slot with no character falls back to the slot transform.
            return slot != null ? slot.Character ? slot.Character.CharacterCenterTransform.position : slot.transform.position : Vector3.zero;
        }
    }
}
