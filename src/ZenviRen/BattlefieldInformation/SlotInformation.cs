#nullable enable

namespace ZenviRen.BattlefieldInformation
{
    using System.Collections.Generic;
    using EvtaRel;
    using EvtaRel.Duel;

    /// <summary>
    /// Read-only snapshot of one battlefield slot.
    /// </summary>
    public class SlotInformation
    {
        /// <summary>
        /// 슬롯의 플래그
        /// </summary>
        public readonly List<SlotFlag> Flags;

        /// <summary>
        /// 슬롯의 넘버
        /// </summary>
        public readonly SlotEnum SlotEnum;

        /// <summary>
        /// Nullable. 슬롯의 캐릭터 정보
        /// </summary>
        public readonly CharacterInformation? CharacterInformation;

        /// <summary>
        /// 슬롯의 조건(캐릭터가 없는 슬롯에 걸린 조건 등)
        /// </summary>
        public readonly List<SlotCondition> SlotConditions;

        public SlotInformation(Slot slot)
        {
            Flags = new List<SlotFlag>(slot.Flags);
            SlotEnum = slot.SlotEnum;
            var character = slot.GetCharacter();
            CharacterInformation = character == null ? null : new CharacterInformation(character);
            SlotConditions = new List<SlotCondition>(slot.SlotConditions);
        }
    }
}
