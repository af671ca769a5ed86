/*
 * Base for stage scripts that build a Scenario for one side of a duel. Create calls Init, which
 * sets PLAYER, derives ENEMY as the opposite player, and starts a fresh Scenario and take list;
 * this base then returns null. The static helpers turn 1-based slot numbers into SlotEnum lists.
 */
using System.Linq;
using System.Collections.Generic;

using EvtaRel;
using EvtaRel.Duel.Scenario;
using EvtaRel.Duel;
using ZenviRen.Cutscene.Take;

//InGame 시작하기전에 ScenarioFactory에서 생성해주는 객체

namespace ZenviRen
{
    public class StageScenarioBase
    {
        protected PlayerNo PLAYER;
        /// <summary>
        /// This holds Player2 only until Init replaces it with the opposite of PLAYER.
        /// </summary>
        protected PlayerNo ENEMY = PlayerNo.Player2;

        protected Scenario scenario;
        protected List<TakeBase> takes;

        /// <summary>
        /// A new list is built on every access, so callers such as SelectAllSlotsExcept can remove
        /// entries without affecting later calls.
        /// </summary>
        protected static List<SlotEnum> allSlots
        {
            get
            {
                List<SlotEnum> slots = new List<SlotEnum>();
                slots.Add(SlotEnum.Slot1);
                slots.Add(SlotEnum.Slot2);
                slots.Add(SlotEnum.Slot3);
                slots.Add(SlotEnum.Slot4);
                slots.Add(SlotEnum.Slot5);
                slots.Add(SlotEnum.Slot6);
                slots.Add(SlotEnum.Slot7);
                slots.Add(SlotEnum.Slot8);
                slots.Add(SlotEnum.Slot9);
                slots.Add(SlotEnum.Slot10);
                slots.Add(SlotEnum.Slot11);
                slots.Add(SlotEnum.Slot12);

                return slots;
            }
        }

        /// <summary>
        /// Numbers are 1-based, so SelectSlots(1, 3) yields (SlotEnum)0 and (SlotEnum)2. No range
        /// check is made.
        /// </summary>
        public static List<SlotEnum> SelectSlots(params int[] slots)
        {
            return slots.Select(slot => (SlotEnum)(slot - 1)).ToList();
        }

        /// <summary>
        /// Numbers are 1-based. Unknown or repeated numbers make Remove do nothing, so
        /// SelectAllSlotsExcept(2, 2) drops only the single (SlotEnum)1.
        /// </summary>
        public static List<SlotEnum> SelectAllSlotsExcept(params int[] exceptSlots)
        {
            List<SlotEnum> result = allSlots;
            
            foreach (var slot in exceptSlots)
            {
                SlotEnum target = (SlotEnum)(slot - 1);
                result.Remove(target);
            }

            return result;
        }

        /// <summary>
        /// Copies the listed fields from option and forces WaveOrder to First; any field not listed
        /// keeps its default.
        /// </summary>
        protected RecruitOption FirstRecruitOption(RecruitOption option)
        {
            return new RecruitOption
            {
                WaveOrder = WaveOrder.First,
                BaseAtk = option.BaseAtk,
                FlagList = option.FlagList,
                Hp = option.Hp,
                IsQuickRecruit = option.IsQuickRecruit,
                Tag = option.Tag,
            };
        }
        protected void Init(PlayerNo playerNo)
        {
            PLAYER = playerNo;
            takes = new List<TakeBase>();

            ENEMY = playerNo.GetOppositePlayerNo();
            scenario = new Scenario();
        }

        /// <summary>
        /// Overrides are expected to call this first, so that PLAYER, ENEMY, scenario and takes are
        /// set before they build on them.
        /// </summary>
        public virtual Scenario Create(PlayerNo playerNo)
        {
            Init(playerNo);
            return null;
        }
    }
}
