namespace ZenviRen.UI
{
    using System;
    using DG.Tweening;
    using Melvezo;
    using IxmeZa;
    using UnityEngine;
    using UnityEngine.UI;

    public partial class RewardSlotButton : MVUIPartBehaviour
    {
        private Action<GameObject> onOpenCard;
        /// <summary>
        /// The root button opens the new card; it stays disabled until SetNewCard is called.
        /// </summary>
        [SceneObject("./")]
        private Button button;

        [SceneObject("./RewardSlot_V2")]
        private RewardSlot_V2 rewardSlot;

        /// <summary>
        /// This handler sits on the same object as rewardSlot. It is turned off while an unopened
        /// card waits for a tap, so the tap opens the card instead of showing reward info.
        /// </summary>
        [SceneObject("./RewardSlot_V2")]
        private UIPointerHandler.ShowRewardInfoPointerHandler pointerHandler;

        /// <summary>
        /// 카드 유닛 획득 반복 효과 트윈 변수및 연출 사용여부 변수
        /// </summary>
        private Tween idleTween;
        /// <summary>
        /// Show adds the idle loop only when this is true.
        /// </summary>
        private bool hasIdleTween = false;

        public string CardName
        {
            get
            {
                // Any type other than Card or Leader gives an empty name, including NewCard before
                // it is opened.
                if (rewardSlot != null && (rewardSlot.ProductType == "Card" || rewardSlot.ProductType == "Leader"))
                {
                    return rewardSlot.ProductName;
                }

                return string.Empty;
            }
        }

        public bool IsLeader
        {
            get
            {
                return this.rewardSlot != null && this.rewardSlot.ProductType == "Leader";
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // After the open callback runs, the button is disabled and reward info is enabled, so
            // the card opens only once per SetNewCard.
            this.button.onClick.AddListener(() =>
            {
                if (this.onOpenCard != null)
                {
                    this.onOpenCard(this.gameObject);
                }

                this.button.interactable = false;
                this.pointerHandler.enabled = true;
            });

            // Input starts off until SetNewCard makes this a tappable new card.
            this.button.interactable = false;
        }

        public void SetNewCard(Action<GameObject> onOpenCard)
        {
            this.onOpenCard = onOpenCard;
            this.button.interactable = true;
            this.pointerHandler.enabled = false;
            this.rewardSlot.SetData("NewCard");
        }

        public void SetData(string type)
        {
            this.rewardSlot.SetData(type);
        }

        /// <summary>
        /// RewardSlotButton 데이터 셋팅
        /// </summary>
        /// <param name="type">Card/Soul/Leader/MasterCode/NewCard/Gold/Clover</param>
        /// <param name="name">개체명</param>
        /// <param name="count">개수</param>
        /// <param name="image">이미지 출력시 경로 입력 (카드 리더에 출력되는 캐릭터 애니메이션 포함, NewCard,Gold,Clover에선 미사용)</param>
        public void SetData(string type, string name, int count, string image = null)
        {
            this.rewardSlot.SetData(type, name, count, image);
        }

        /// <summary>
        /// PopupDeulReward 팝업 등장시 보여줄 카드 UI를 비활성화 할 때 호출됨
        /// </summary>
        public void Hide()
        {
            // Leaves alpha at 0 so that Show's fade has something to bring in.
            var canvasGroup = this.GetOrAddComponent<CanvasGroup>();

            canvasGroup.interactable = false;
            canvasGroup.alpha = 0f;
        }

        /// <summary>
        /// 왼쪽 위에서 크기를 키우며 카드UI가 등장하는 효과 출력
        /// </summary>
        public void Show()
        {
            if (this.IsDestroyed() == true)
            {
                return;
            }

            var sequence = DOTween.Sequence();

            // The card starts at three times its size and shrinks to 1. OutBack overshoots a
            // little below 1 before settling.
            this.transform.localScale = new Vector3(3.0f, 3.0f, 1.0f);

            // 트윈 1 : 카드 UI 크기 조정하여 등장하는 효과
            sequence.Append(this.transform.DOScale(new Vector3(1f, 1.0f, 1.0f), 0.3f).SetEase(Ease.OutBack));

            //트윈 2 : 카드 UI 투명도 1까지 증가 시킴
            var canvasGroup = this.GetOrAddComponent<CanvasGroup>();

            // Join runs the fade alongside the scale, so the card is fully visible after 0.05s of
            // the 0.3s shrink.
            sequence.Join(canvasGroup.DOFade(1.0f, 0.05f));

            // 트윈 3 : 카드 획득 루프효과를 사용한다면 카드 UI 등장완료 후 SetIdleTween() 호출
            if (this.hasIdleTween)
            {
                // The idle loop starts only after the appear scale has finished, so the two scale
                // tweens never overlap.
                sequence.AppendCallbackFix(this.SetIdleTween);
            }

            // 트윈 4 : 카드 UI 등장완료 후 입력 활성화
            sequence.AppendCallbackFix(() =>
            {
                // Input is turned on only at the end, so taps during the appear animation are
                // ignored.
                canvasGroup.interactable = true;
            });

            // 함수 SoundModule PlaySoundGroup 을 호출하여 등장하는 효과음 출력
            ZenviRen.Sound.SoundModule.PlaySoundGroup("Bf_Card_PutDown");
        }

        /// <summary>
        /// 카드 UI 의 PresentationDataRepository second card Data 를 통해 카드 유닛 획득 루프 Tween을 생성
        /// </summary>
        public void SetIdleTween()
        {
            Vector3 idleTweenScale = ZenviRen.Data.DB.PresentationDataRepository.Data.CardGetData.IdleTweenScale;

            float idleTweenDuration = ZenviRen.Data.DB.PresentationDataRepository.Data.CardGetData.IdleTweenDuration;

            DG.Tweening.LoopType idleTweenLoopType = ZenviRen.Data.DB.PresentationDataRepository.Data.CardGetData.IdleTweenLoopType;

            // -1 loops forever. The loop scales rewardSlot, not this object, so it does not clash
            // with the scale set by Show.
            idleTween = rewardSlot.transform.DOScale(idleTweenScale, idleTweenDuration).SetLoops(-1, idleTweenLoopType);
        }


        /// <summary>
        /// 함수 SoundModule PlaySoundGroup 을 호출하여 카드획득 이펙트 후 효과 출력  - 카드 연출이 완전히 끝나고 좌측상단으로 이동할 때 소리출력
        /// </summary>
        public void DestroyIdleTween()
        {
            // 카드 UI 획득 루프효과를  Kill (루프 효과 종료)
            idleTween.Kill();

            // 도트윈 스케일 조정값 1.0 으로 카드 크기 조정
            rewardSlot.transform.DOScale(Vector3.one, 0.3f);

            // 카드 사운드 재생
            ZenviRen.Sound.SoundModule.PlaySoundGroup("UI_Card_Reward_Click_Impact");

        }
    }
}
