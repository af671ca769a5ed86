using System.Collections.Generic;
using System.Linq;
using ZenviRen.DeckEditor;
using EvtaRel.Data;
using DG.Tweening;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.UI
{
    /// <summary>
    /// 덱에디터 핸드의 설정값 및 처리들을 관리합니다.
    /// </summary>
    public partial class DeckEditorHand : HandBase
    {
        [SerializeField] private float addTweenDuration;
        [SerializeField] private Ease addTweenEase;
        private List<CardElement> cards;
        private GameObject csPrefab;
        private Canvas handCanvas;
        private Dictionary<int, CardElement> indexCardDictionary;
        private Dictionary<int, Transform> indexTransformDictionary;
        private float originalCenterAngle;
        private bool updateLock;
        /// <summary>
        /// 핸드에 추가될 수 있는 최대 카드 수
        /// </summary>
        private static readonly int MAX_CARD = 12;

        /// <summary>
        /// 현재 핸드에 있는 카드의 수
        /// </summary>
        public int NumHandCards
        {
            // The count comes from child transforms, so it includes cards created this frame and
            // excludes ones detached by SetParent(null) before Destroy takes effect.
            get { return transform.childCount; }
        }

        /// <summary>
        /// 핸드를 초기화합니다.
        /// </summary>
        public void Initialize()
        {
            updateLock = true;

            cards = new List<CardElement>();
            indexTransformDictionary = new Dictionary<int, Transform>();
            indexCardDictionary = new Dictionary<int, CardElement>();

            // The prefab must carry a CardView component, since AddCard reads it from each
            // instance.
            csPrefab = BundleResources.Load<GameObject>("Prefabs/UI/Card/CARD_Hand");
            originalCenterAngle = CenterAngle;

            updateLock = false;

            //1027 HandCanvas 부모 검색 방식으로 변경
            handCanvas = gameObject.GetComponentInParent<Canvas>();

            // Needs handCanvas, found just above, so the parent canvas must exist before
            // Initialize runs.
            HideHand();
        }

        /// <summary>
        /// 추가할 카드의 인덱스를 찾아 카드를 핸드에 추가합니다.
        /// </summary>
        /// <param name="card">추가할 카드 오브젝트</param>
        /// <param name="level">카드 레벨</param>
        /// <param name="cardListIdx">전체 카드 인덱스</param>
        /// <returns>성공 | 실패(핸드가 가득 찼을 때)</returns>
        public bool AddCardAtInit(CardElement card, int level, int cardListIdx)
        {
            // Refuses a 13th card; the caller gets false and nothing is created or recorded.
            if (NumHandCards >= MAX_CARD)
            {
                return false;
            }

            // Blocks UpdatePositions from laying out children while the list and hierarchy are
            // being changed.
            updateLock = true;

            int addIndex = FindAddIndex(card);

            // The cards list and the child order are kept in step: the same index is used for
            // both, so list position equals sibling index.
            cards.Insert(addIndex, card);

            GameObject hand = Instantiate(csPrefab, transform);
            hand.transform.SetSiblingIndex(addIndex);
            hand.AddComponent<RaycastTarget>();
            hand.AddComponent<UGUIAssistant>().SetEventName("CardSprite");

            // Created hidden and without CardView.Set, unlike AddCard, so the caller must fill in
            // and activate it.
            hand.SetActive(false);
            hand.transform.localPosition = CalculatePosition(addIndex);
            hand.transform.localRotation = CalculateRotation(addIndex);
            hand.transform.localScale = new Vector3(CardSpriteScale, CardSpriteScale, 1f);

            // NumHandCards already counts the new child, so every other card is placed for the
            // new, larger fan size.
            for (int i = 0; i < NumHandCards; i++)
            {
                if (i == addIndex)
                    continue;

                Transform iTransform = transform.GetChild(i);
                iTransform.transform.localPosition = CalculatePosition(i);
                iTransform.transform.localRotation = CalculateRotation(i);
            }

            // Keyed by the index in the full card list, not the hand position; reusing a key
            // overwrites the earlier entry without destroying its object.
            indexTransformDictionary[cardListIdx] = hand.transform;
            indexCardDictionary[cardListIdx] = card;

            updateLock = false;

            return true;
        }

        /// <summary>
        /// 추가할 카드의 인덱스를 찾아 카드를 핸드에 추가합니다.
        /// </summary>
        /// <returns>성공 | 실패(핸드가 가득 찼을 때)</returns>
        public bool AddCard(CardElement card, int level, int cardListIdx)
        {
            if (NumHandCards >= MAX_CARD)
            {
                return false;
            }

            updateLock = true;

            int addIndex = FindAddIndex(card);

            cards.Insert(addIndex, card);

            GameObject hand = Instantiate(csPrefab, transform);
            hand.transform.SetSiblingIndex(addIndex);
            hand.AddComponent<RaycastTarget>();
            hand.AddComponent<UGUIAssistant>().SetEventName("CardSprite");
            CardView cardView = hand.GetComponent<CardView>();
            cardView.Set(card.CardData, level, 0);

            hand.transform.localPosition = CalculatePosition(addIndex);
            // Starts edge-on (turned 90 degrees about Y) and tweens back to its fan rotation,
            // giving a flip-in effect.
            hand.transform.localRotation = CalculateRotation(addIndex) * Quaternion.Euler(0f, 90f, 0f);
            hand.transform.localScale = new Vector3(CardSpriteScale, CardSpriteScale, 1f);

            hand.transform.DOLocalRotate(CalculateRotation(addIndex).eulerAngles, addTweenDuration).SetEase(addTweenEase);

            for (int i = 0; i < NumHandCards; i++)
            {
                if (i == addIndex)
                    continue;

                Transform iTransform = transform.GetChild(i);
                iTransform.transform.DOLocalMove(CalculatePosition(i), addTweenDuration).SetEase(addTweenEase);
                iTransform.transform.DOLocalRotate(CalculateRotation(i).eulerAngles, addTweenDuration)
                    .SetEase(addTweenEase);
            }

            indexTransformDictionary[cardListIdx] = hand.transform;
            indexCardDictionary[cardListIdx] = card;

            updateLock = false;

            return true;
        }

        /// <summary>
        /// 전체 카드 리스트 내에서의 카드의 인덱스로 카드를 핸드에서 삭제합니다.
        /// </summary>
        /// <param name="index">전체 카드 리스트 내에서의 카드의 인덱스</param>
        public void RemoveCard(int index)
        {
            updateLock = true;
            // Returning here leaves updateLock set to true, so later UpdatePositions calls do
            // nothing until another method clears it.
            if (!indexTransformDictionary.ContainsKey(index))
            {
                return;
            }

            Transform tr = indexTransformDictionary[index];

            indexTransformDictionary.Remove(index);
            // Detaching first drops the child count immediately; Destroy only removes the object
            // at the end of the frame, and the relayout loop below relies on the lower count.
            tr.SetParent(null);
            Destroy(tr.gameObject);

            CardElement card = indexCardDictionary[index];
            // Removes the first equal element, so the same CardElement present twice would lose
            // the first occurrence.
            cards.Remove(card);
            indexCardDictionary.Remove(index);

            for (int i = 0; i < NumHandCards; i++)
            {
                Transform iTransform = transform.GetChild(i);
                iTransform.transform.DOLocalMove(CalculatePosition(i), addTweenDuration).SetEase(addTweenEase);
                iTransform.transform.DOLocalRotate(CalculateRotation(i).eulerAngles, addTweenDuration)
                    .SetEase(addTweenEase);
            }

            updateLock = false;
        }

        /// <summary>
        /// 핸드를 초기화합니다.
        /// </summary>
        public void ResetHand()
        {
            updateLock = true;
            // Destroys only objects tracked by index; children that are not in the dictionary stay
            // in the hierarchy.
            foreach (var hand in indexTransformDictionary)
            {
                Transform tr = hand.Value;
                tr.SetParent(null);
                Destroy(tr.gameObject);
            }

            indexTransformDictionary = new Dictionary<int, Transform>();
            cards = new List<CardElement>();
            indexCardDictionary = new Dictionary<int, CardElement>();

            updateLock = false;
        }

        /// <summary>
        /// 전체 카드 인덱스 기준으로 핸드에 있는 카드의 UI를 갱신합니다.
        /// </summary>
        /// <param name="index">전체 카드 인덱스</param>
        /// <param name="card">카드 객체</param>
        /// <param name="level">카드의 현재 레벨</param>
        public void UpdateCardSpriteView(int index, CardElement card, int level)
        {
            CardView cardView = null;
            foreach (var indexTransform in indexTransformDictionary)
            {
                if (indexTransform.Key == index)
                {
                    cardView = indexTransform.Value.gameObject.GetComponent<CardView>();
                    break;
                }
            }

            if (cardView != null)
            {
                cardView.Set(card.CardData, level, 0);
            }
        }

        /// <summary>
        /// 핸드에 있는 카드의 Transform을 받아 전체 리스트에서의 인덱스를 반환합니다.
        /// </summary>
        /// <param name="tr">찾으려는 핸드에 있는 카드의 트랜스폼</param>
        /// <returns>전체 리스트에서의 인덱스</returns>
        public int GetCardListIdx(Transform tr)
        {
            // Returns -1 when the transform is not one of the tracked hand cards.
            int result = -1;

            foreach (var indexTransform in indexTransformDictionary)
            {
                if (indexTransform.Value == tr)
                {
                    result = indexTransform.Key;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 현재 핸드의 덱 리스트를 반환합니다.
        /// </summary>
        /// <returns>카드 이름 리스트</returns>
        public List<string> GetDeckList()
        {
            // Names come out in hand order, sorted by cost and then name.
            return cards.Select(card => card.CardData.name).ToList();
        }

        /// <summary>
        /// 핸드의 중심을 원래대로 조정합니다.
        /// </summary>
        public void AlignToCenter()
        {
            // Each tween step writes CenterAngle and lays out all cards again, so the fan slides
            // back to the angle saved in Initialize.
            DOTween
                .To(() => CenterAngle, (t) =>
                {
                    CenterAngle = t;
                    UpdatePositions();
                }, originalCenterAngle, addTweenDuration)
                .SetEase(addTweenEase);
        }

        /// <summary>
        /// 핸드에 있는 모든 카드들의 위치, 회전 값 갱신 작업
        /// </summary>
        public override void UpdatePositions()
        {
            if (updateLock) return;
            for (int i = 0; i < NumHandCards; i++)
            {
                Transform ith = transform.GetChild(i);
                ith.localPosition = CalculatePosition(i);
                ith.localRotation = CalculateRotation(i);
                ith.localScale = new Vector3(CardSpriteScale, CardSpriteScale, 1f);
            }
        }

        /// <summary>
        /// 카드의 위치 계산
        /// </summary>
        /// <param name="index">카드 인덱스</param>
        /// <returns>해당 카드의 위치 계산 값 반환</returns>
        public override Vector3 CalculatePosition(int index)
        {
            float angle = GetAngle(index);

            float x = CenterX;
            float y = CenterY;

            x += Radius * Mathf.Sin(angle * Mathf.Deg2Rad);
            y += Radius * Mathf.Cos(angle * Mathf.Deg2Rad);

            // Z is -index, so later cards sit closer to the camera and overlap earlier ones.
            return new Vector3(x, y, -index);
        }

        /// <summary>
        /// 카드의 회전 값 계산
        /// </summary>
        /// <param name="index">카드 인덱스</param>
        /// <returns>해당 카드의 회전 계산 값 반환</returns>
        public override Quaternion CalculateRotation(int index)
        {
            // Negated so each card leans along the arc; a positive angle places the card right of
            // centre and tilts it clockwise.
            Quaternion rotation = Quaternion.Euler(0f, 0f, -GetAngle(index));
            return rotation;
        }

        /// <param name="index">카드 인덱스</param>
        /// <returns>해당 카드의 Angle 반환</returns>
        private float GetAngle(int index)
        {
            // The gap shrinks as cards are added but never exceeds GapMaxAngle. Example:
            // HandAngleMax 60 with 12 cards gives a 5-degree gap. With no children this divides by
            // zero, but the loops that call it do not run then.
            float angle = Mathf.Min(HandAngleMax / NumHandCards, GapMaxAngle);
            // Centres the fan on CenterAngle. Example: 3 cards at a 10-degree gap give -10, 0 and
            // +10.
            float anAngle = angle * (index - (NumHandCards - 1) / 2f);
            return anAngle + CenterAngle;
        }

        /// <summary>
        /// 새로 추가될 카드의 인덱스를 카드 데이터를 비교하여 적절한 위치를 반환합니다.
        /// </summary>
        /// <param name="card">추가할 카드</param>
        /// <returns>추가될 인덱스</returns>
        private int FindAddIndex(CardElement card)
        {
            CardData newCardData = card.CardData;
            int addIndex = 0;

            for (int i = 0; i < cards.Count; i++)
            {
                CardData compareCard = cards[i].CardData;
                // Inserts before the first card with a higher cost, or the same cost and a later
                // name ignoring case, so a card equal to an existing one goes after it.
                if (newCardData.cost < compareCard.cost
                    || newCardData.cost == compareCard.cost && string.Compare(newCardData.name,
                        compareCard.name, true) < 0)
                {
                    break;
                }

                addIndex++;
            }

            return addIndex;
        }

        /// <summary>
        /// 핸드를 보여줍니다
        /// </summary>
        public void ShowHand()
        {
            handCanvas.gameObject.SetActive(true);
        }

        /// <summary>
        /// 핸드를 숨깁니다.
        /// </summary>
        public void HideHand()
        {
            handCanvas.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 덱에디터 핸드, 대기실 핸드의 공통 설정값을 관리합니다.
    /// </summary>
    public abstract partial class HandBase : MonoBehaviour
    {
        [SerializeField] private float cardSpriteScale;
        private float centerAngle;
        [SerializeField] private float centerX;
        [SerializeField] private float centerY;
        [SerializeField] private float gapMaxAngle;
        [SerializeField] private float handAngleMax;
        [SerializeField] private float radius;
        public float Radius => radius;

        public float CenterAngle
        {
            get => centerAngle;
            set { centerAngle = value; }
        }

        public float HandAngleMax => handAngleMax;
        public float GapMaxAngle => gapMaxAngle;

        public float CenterX => centerX;
        public float CenterY => centerY;
        public float CardSpriteScale => cardSpriteScale;

        public abstract void UpdatePositions();
        public abstract Vector3 CalculatePosition(int index);
        public abstract Quaternion CalculateRotation(int index);
    }
}
