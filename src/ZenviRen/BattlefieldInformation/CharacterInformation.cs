namespace ZenviRen.BattlefieldInformation
{
    using System.Collections.Generic;
    using EvtaRel;
    using EvtaRel.Duel;
    using Melvezo;

    /// <summary>
    /// Read-only snapshot of a character in a slot.
    /// </summary>
    public class CharacterInformation
    {
        /// <summary>
        /// 카드의 소유주
        /// </summary>
        public readonly PlayerNo Owner;

        /// <summary>
        /// 카드의 조종자
        /// </summary>
        public readonly PlayerNo Controller;

        /// <summary>
        /// 내구도
        /// </summary>
        public readonly int Hp;

        /// <summary>
        /// 최대 내구도
        /// </summary>
        public readonly int MaxHp;

        /// <summary>
        /// 카드의 이름
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// 카드 ID
        /// </summary>
        public readonly int Id;

        /// <summary>
        /// 카드 공격력
        /// </summary>
        public readonly int Atk;

        /// <summary>
        /// 필드에 나온 턴
        /// </summary>
        public readonly int Turn;

        /// <summary>
        /// 토큰 여부
        /// </summary>
        public readonly bool IsToken;

        /// <summary>
        /// 해당 캐릭터의 트리거 발동 가능 여부
        /// </summary>
        public readonly bool IsTriggerUsable;

        /// <summary>
        /// 캐릭터 상태 리스트(무적 등)
        /// </summary>
        public readonly EnumDictionary<CharacterFlag, int> Flags;

        /// <summary>
        /// 캐릭터 특수 처리 리스트(중독 누적 수치 등)
        /// </summary>
        public readonly List<Condition> Conditions;

        public CharacterInformation(Character character)
        {
            Owner = character.Owner;
            Controller = character.Controller;
            Hp = character.GetHp();
            MaxHp = character.MaxHP;
            Name = character.Name;
            Id = character.CardId;
            Atk = character.GetAttack();
            Turn = character.Turn;
            IsToken = character.IsToken;
            IsTriggerUsable = character.IsTriggerUsable();
            Flags = character.GetFlags();
            Conditions = new List<Condition>(character.GetConditionList());
        }
    }
}
