#nullable enable

namespace ZenviRen.BattlefieldInformation
{
    using System.Collections.Generic;
    using EvtaRel;
    using EvtaRel.Duel;

    /// <summary>
    /// Read-only snapshot of one player, covering hit points, KO count, conditions, flags and each
    /// card zone.
    /// </summary>
    public class PlayerInformation
    {
        /// <summary>
        /// 플레이어의 번호
        /// </summary>
        public readonly PlayerNo PlayerNo;

        /// <summary>
        /// 리소스로 소비할 카드의 갯수
        /// </summary>
        public readonly int ResourceCount;

        /// <summary>
        /// 플레이어의 체력
        /// </summary>
        public readonly int Hp;

        /// <summary>
        /// 플레이어의 최대 체력
        /// </summary>
        public readonly int HpMax;

        /// <summary>
        /// 사망한 캐릭터 숫자
        /// </summary>
        public readonly int KoCount;

        /// <summary>
        /// 플레이어 특수 처리(턴동안 체력 감소 등)
        /// </summary>
        public readonly List<PlayerCondition> PlayerConditions;

        /// <summary>
        /// 플레이어 상태(봉인 등)
        /// </summary>
        public readonly List<KeyValuePair<PlayerFlag, int>> Flags;

        /// <summary>
        /// 핸드 카드의 정보
        /// </summary>
        public readonly List<CardDesc> HandCards;

        /// <summary>
        /// 라이브러리 카드의 정보
        /// </summary>
        public readonly List<CardDesc> LibraryCards;

        /// <summary>
        /// 사용 구역 카드의 정보
        /// </summary>
        public readonly List<CardDesc> UsedZoneCards;

        /// <summary>
        /// 덱 카드의 정보
        /// </summary>
        public readonly List<CardDesc> DeckCards;

        /// <summary>
        /// 토큰 카드의 정보
        /// </summary>
        public readonly List<CardDesc> TokenCardList;

        public PlayerInformation(Duel duel, Player player)
        {
            PlayerNo = player.PlayerNo;
            ResourceCount = player.ResourceCount;
            Hp = player.HP;
            HpMax = player.MaxHp;
            // 상대 캐릭터를 쓰러뜨린 횟수 (Knockout 기록 합계)
            KoCount = player.Records.Get(ObjectiveType.Knockout);
            PlayerConditions = player.GetConditions();
            Flags = player.GetFlags();
            HandCards = player.GetHand().GetCardList();
            LibraryCards = player.GetLibrary().GetCardList();
            UsedZoneCards = player.GetUsedZone().GetCardList();
            DeckCards = player.GetDeck().Cards;
            TokenCardList = player.GetTokenCardList();
        }
    }
}
