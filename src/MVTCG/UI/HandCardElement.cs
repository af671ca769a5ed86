using ZenviRen;
using static ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Data;
using UnityEngine;

namespace MVTCG.UI
{
    internal partial class HandCardElement : MonoBehaviour
    {
        /// <summary>
        /// 숙제 재전개를 위해 마킹되었는지
        /// </summary>
        public bool MarkDiscard { get; set; }
        public bool IsAboveHand { get; set; }
        public CardDesc CardDesc { get; private set; }
        public PlayerNo PlayerNo { get; private set; }
        public bool IsAvailable { get; set; }

        /// <summary>
        /// 현재 카드 재전개 사용가능한 상태인지
        /// </summary>
        public bool IsAbleToReplace
        {
            get
            {
                // A card can be replaced only once, and only while it is available.
                return !CardDesc.IsReplaced && CardDesc.IsCardAvailable;
            }
        }

        /// <summary>
        /// 핸드 카드 요소 초기화
        /// </summary>
        public void Initialize(CardDesc card, PlayerNo playerNo)
        {
            CardDesc = card;
            MarkDiscard = false;
            PlayerNo = playerNo;
            // Every card starts unavailable; it must be enabled explicitly after initialization.
            IsAvailable = false;
        }

        /// <summary>
        /// 핸드에서 카드가 위치한 인덱스 가져오기
        /// </summary>
        /// <returns>카드 인덱스</returns>
        public int GetHandIndex()
        {
            // The hand index is the sibling order, so reparenting or reordering children changes
            // it.
            return transform.GetSiblingIndex();
        }

        /// <summary>
        /// 카드 ID 가져오기
        /// </summary>
        /// <returns>해당 카드의 ID</returns>
        public int GetCardID()
        {
            return CardDesc.CardId;
        }

        /// <summary>
        /// CardID를 가진 카드의 이름 반환 (카드 재전개)
        /// </summary>
        /// <returns>해당 카드의 이름</returns>
        public string GetCardName()
        {
            return CardDesc.Name;
        }

        /// <summary>
        /// 카드 CardID를 토대로 카드의 종류 반환
        /// </summary>
        /// <returns>해당 카드의 종류</returns>
        public CardType GetCardType()
        {
            // The type comes from the repository lookup on CardDesc, not from CardDesc itself.
            return CardDataRepository.GetCardData(CardDesc).cardType;
        }
        
        /// <summary>
        /// 카드가 착용 가능한 슬롯 카운트
        /// </summary>
        public int GetValidSlotCount()
        {
            // Requires a running DuelModule; the count is of the slots the duel validates for this
            // player and card.
            var duelModule = Melvezo.GameSystem.FindModule<DuelModule>();
            var validateSlotList = duelModule.GetValidatedSlotList(PlayerNo, CardDesc.CardId);
            return validateSlotList.Count;
        }
    }
}
