using Newtonsoft.Json;

namespace EvtaRel.Duel
{
    /// <summary>
    /// Slot filters. Slot numbers in the comments count from 1 on the 12-slot board.
    /// </summary>
    public enum TargettingFilter
    {
        /// <summary>
        /// Slots 1 to 12.
        /// </summary>
        AllSlot,                //1-12번 슬롯
        EmptySlot,                // 비어 있는 슬롯
        SelectedSlot,            //UI로 선택한 slot을 타겟으로 한다
        /// <summary>
        /// Slots holding a character, except suppressed ones.
        /// </summary>
        Character,                //캐릭터가 들어 있는 슬롯(제압은 제외)
        Ally,                    //아군 캐릭터가 들어 있는 슬롯 (Slot 필터)
        /// <summary>
        /// Ally slots, including empty, resource, log and locked slots.
        /// </summary>
        AllySlot,                // 아군 슬롯, 비어있는 슬롯 포함, 자원, 로그, 제약 등 아군 슬롯
        Enemy,                //적군 캐릭터가 들어 있는 슬롯 (Slot 필터)
        /// <summary>
        /// Every slot except the source slot.
        /// </summary>
        ExceptSelf,                //자신을 제외한 전체 슬롯
        /// <summary>
        /// The front, back, left and right slots.
        /// </summary>
        Neighbor,                // 앞뒤 좌우 슬롯
        NotNeighbor,            // Neighbor 제외
        /// <summary>
        /// Characters that can move, excluding locked slots and characters that cannot move.
        /// </summary>
        MovableCharacter,        // 이동 가능한 캐릭터 (제약이 걸린 슬롯, 이동 불가 캐릭터 제외)
        CrossNeighbor,            // 앞뒤 슬롯
        Front,                    // 대각선 앞 슬롯
        /// <summary>
        /// Front slots 1, 2 and 3.
        /// </summary>
        FrontLine,                // 1,2,3번 앞 슬롯
        /// <summary>
        /// Slots 4, 5 and 6.
        /// </summary>
        SameLine,                // 로우라인 - 4,5,6번 슬롯
        /// <summary>
        /// Slots 1, 4, 7 and 10.
        /// </summary>
        SameLane,                // 가로줄 - 1,4,7,10번 슬롯
        NotSameLane,            // SameLane 제외
        /// <summary>
        /// Slots 1, 4, 7 and 10, and slots 2, 5, 8 and 11.
        /// </summary>
        CrossAll,                // 1,4,7,10번 슬롯, 2,5,8,11번 슬롯 
        /// <summary>
        /// Slots 1, 6, 7 and 12, and slots 3, 4, 9 and 10.
        /// </summary>
        CrissCross,                // 1,6,7,12번 슬롯, 3,4,9,10번 슬롯
        /// <summary>
        /// Slots whose health is lower than the chosen card's; the target must be chosen first.
        /// </summary>
        HigherThanTargetHp,        // 선택된 카드보다 체력이 낮은 슬롯, 지정 후 사용 필요
        /// <summary>
        /// Slots whose health is higher than the chosen card's; the name and the comparison run
        /// opposite ways.
        /// </summary>
        LowerThanTargetHp,        // 선택된 카드보다 체력이 높은 슬롯
        /// <summary>
        /// Slots whose attack is lower than the chosen card's.
        /// </summary>
        HigherThanTargetAttack, // 선택된 카드보다 공격력이 낮은 슬롯
        /// <summary>
        /// Slots whose attack is higher than the chosen card's.
        /// </summary>
        LowerThanTargetAttack,    // 선택된 카드보다 공격력이 높은 슬롯
        /// <summary>
        /// Every slot except the bottom row, slots 10, 11 and 12.
        /// </summary>
        WithoutBottomLine,        // 하단열 슬롯(10, 11, 12)을 제외한 슬롯
        RightLane,                // 우측 열 슬롯 (4, 8, 12)
        TwoByTwo,                 // (1,2,5,6)번 슬롯
        ThreeByThree,             // (1,2,3,5,6,7,9,10,11)번 슬롯 <- 슬롯의 중앙의 있을때 사용된다
        Self,                     // 캐릭터 자신의 슬롯만 해당
        RearLane,                // 후열 슬롯 (7, 8, 9, 10, 11, 12)
        RearFace,                // 슬롯 7, 8, 9
        FrontLane,                // 선열 슬롯 (1, 2, 3, 4, 5, 6)
        FrontFace,                // 슬롯 1, 2, 3
        /// <summary>
        /// Slots where recruiting can start from slot 1: 1, 2, 3, 4, 7, 8, 9 and 10.
        /// </summary>
        AbleToRecruit,            // 빈 슬롯이 있어서 1번 슬롯부터 소환이 가능한 슬롯 (1, 2, 3, 4, 7, 8, 9, 10)
        Edge,                    // 가장자리 슬롯 (1, 2, 3, 6, 7, 11, 10, 4)
        ResourceSlot,            // 자원 슬롯
        LockedSlot,                // 제약(LockedSlot) 슬롯
        EngageCharacter,            // 상대의 배틀 라인 슬롯
        NotKnockOuted,            // KO되지 않은 슬롯
        /// <summary>
        /// When targeting through the UI, only slots before the source slot can be chosen.
        /// </summary>
        BeforeSlot,                // UI로 타겟을 선택했을 때 sourceSlot보다 이전의 슬롯들만 선택 가능하도록 한다.
        HasSlotFlag,            // SlotFlag가 있는 슬롯
        Matched,                // 런치 스톤 캐릭터에서 매칭이 된 슬롯
        /// <summary>
        /// Picks one random row or column among the slots matched by the other filters.
        /// </summary>
        RandomLineOrLane,       // 다른 Filter에 매칭된 슬롯 중, 무작위로 하나의 줄 혹은 줄을 선정함
        HasRecruitCharacterInLibrary, // 라이브러리에 등장 가능한 카드가 존재하는 슬롯
        HasNeighborCharacter,   // 이웃이 있는 슬롯
        HasTrigger,             // 캐릭터에게 트리거가 있는 슬롯
        ChargedCharacter,       // 차지 캐릭터
        NotChargedCharacter,    // 차지 안됨 캐릭러

        // 이하는 Target 클래스를 건너 뜀.
        LowerThanTargetCost,        // 선택된 카드보다 소모 리소스가 큰 슬롯
        HigherThanTargetCost,       // 선택된 카드보다 소모 리소스가 작은 슬롯
        CharacterNotExist,          // Slot에 캐릭터가 없는 슬롯

        OutsidetheBoxFilter,        //Licene Char #0149 AoA 캐릭터 액션 박스 이외의 슬롯
    }
}
