/*
 * Drives a reward-box opening popup. Awake records the confirm button's resting height, resets the
 * view and shows the popup. Resetting kills earlier tweens, clears spawned cards, hides the
 * confirm button and activates one timeline director chosen by the serialized rarity. A click on
 * the box or the extra button opens it once: reward slots pop out from below into a one- or
 * two-row grid, then the confirm button slides up. Confirm hides the popup.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;

#pragma warning disable 414
namespace ZenviRen.UI
{
    using System.Linq;
    using Melvezo;
    using DG.Tweening;
    using IxmeZa;
    using Sirenix.OdinInspector;
    using UnityEngine;
    using UnityEngine.Playables;
    using UnityEngine.UI;

    internal partial class RandomBoxPopup : MVUIPartBehaviour
    {
        [SerializeField] private GameObject rewardsSlotPrefab;
        public enum RandomBoxRarity
        {
            Single,
            Common,
            Uncommon,
            Rare
        }
    
        [SceneObject("./ConfirmButton")]
        private Button              confirmButton;
    
        [SceneObject("./RewardsCardListContainer")]
        private Transform           cardListContainer;
        [SceneObject("./Button")] private Button button;
    
        [SceneObject("./RewardsBox/HitBox")]
        private Button              hitBox;
    

        [SceneObject("./RewardsBox")]
        private StatusSelector      boxStatusSelector;
    
        [SceneObject("./RewardsBox/Single")]
        private PlayableDirector    director_single;
    
        [SceneObject("./RewardsBox/Uncommon")]
        private PlayableDirector    director_uncommon;
    
        [SerializeField]
        [TitleAttribute("Rewards")]
        private RandomBoxRarity     rarity;
    
        [SerializeField]       private int numReward;
    
        [SerializeField] private int   colDistance;
        [SerializeField] private int   rowDistance;
    
        [SerializeField]
        [TitleAttribute("Tween")]
        private float tweenDuration = 0.6f;
        [SerializeField] private float tweenDelay;
        [SerializeField] private Ease  tweenEase = Ease.OutCubic;
        [SerializeField] private float startScale = 0.2f;
    
        private bool isPlayedDirector = false;
        /// <summary>
        /// Captured in Awake before any tween runs, because ShowCards moves the button to y = -350
        /// and tweens it back to this value.
        /// </summary>
        private float confirmButtonDefaultY;
        private PlayableDirector currentDirector;
        
        protected override void Awake()
        {
            base.Awake();
            
            confirmButtonDefaultY = confirmButton.transform.localPosition.y;
            
            Init();
            Show();
        }
        
        [Button(ButtonSizes.Large), DisableInEditorMode]
        public void Init()
        {
            Debug.Log("### Init");
    
            InitView();
            InitEvent();
    
            // Init leaves the object inactive, so the Show call that follows in Awake is what
            // makes the popup visible.
            this.SetActive(false);
        }
        
        [Button(ButtonSizes.Large), DisableInEditorMode]
        public void Show()
        {
            Debug.Log("### Show");
            
            this.SetActive(true);
        }
        
        [Button(ButtonSizes.Large), DisableInEditorMode]
        public void Hide()
        {
            Debug.Log("### Hide");
            
            this.SetActive(false);
        }
        
        [Button(ButtonSizes.Large), DisableInEditorMode]
        private void InitView()
        {
            // These hash-code keys match the ones ShowCards registers, so a reset stops a running
            // card sequence and the confirm-button slide before the slots they animate are
            // destroyed.
            ActiveTweenPool.Instance.Kill(GetHashCode());
            ActiveTweenPool.Instance.Kill(confirmButton.GetHashCode());
            isPlayedDirector = false;
            hitBox.interactable = true;
            cardListContainer.ClearChildren();
            
            confirmButton.SetActive(false);
            director_single.Stop();
            director_single.gameObject.SetActive(false);
            director_uncommon.Stop();
            director_uncommon.gameObject.SetActive(false);
    
            // Rare, Single and Common all use the single-box state and director; only Uncommon
            // selects its own.
            switch (rarity)
            {
                case RandomBoxRarity.Rare:
                    boxStatusSelector.Set("InitSingle");
                    currentDirector = director_single;
                    currentDirector.gameObject.SetActive(true);
                    break;
                case RandomBoxRarity.Single:
                    boxStatusSelector.Set("InitSingle");
                    currentDirector = director_single;
                    currentDirector.gameObject.SetActive(true);
                    break;
                case RandomBoxRarity.Common:
                    boxStatusSelector.Set("InitSingle");
                    currentDirector = director_single;
                    currentDirector.gameObject.SetActive(true);
                    break;
                case RandomBoxRarity.Uncommon:
                    boxStatusSelector.Set("InitUncommon");
                    currentDirector = director_uncommon;
                    currentDirector.gameObject.SetActive(true);
                    break;
            }
        }
        
        private void InitEvent()
        {
            confirmButton.onClick.AddListener(() => Hide());
            hitBox.onClick.AddListener(() => OpenBox());
            button.onClick.AddListener(() => OpenBox());
        }
        
        private void OpenBox()
        {
            Debug.Log("### Open");
            // hitBox.interactable acts as a one-shot latch shared by both click sources, so
            // repeated clicks do nothing until InitView sets it back to true.
            if (!hitBox.interactable)
                return;
            hitBox.interactable = false;
            ShowCards();
        }
        
        [Button(ButtonSizes.Large), DisableInEditorMode]
        private void ShowCards()
        {
            Debug.Log("### ShowCards");

            // Up to four rewards form one row; five or more split into two rows, and the second
            // row sits rowDistance below the first, the pair centred on y = 0.
            int colNumber = numReward <= 4 ? 1 : 2;
            // Despite its name, rowNumber is the number of slots per row: for 6 rewards, colNumber
            // = 2 and rowNumber = 3.
            int rowNumber = Mathf.CeilToInt((float) numReward / colNumber);
            float rowOffset = numReward <= 4 ? 0 : rowDistance * 0.5f;
            // Offset that centres a row horizontally: for 3 slots per row it is -colDistance,
            // giving x = -colDistance, 0, +colDistance.
            float centerLocalPosY = (rowNumber - 1) * colDistance * -0.5f;

            Sequence sequence = DOTween.Sequence();

            for (int i = 0; i < numReward; i++)
            {
                // With 6 rewards and rowNumber 3: i = 0..2 yield x = -cd, 0, +cd on the upper row,
                // and i = 3..5 repeat those x values rowDistance lower.
                float x = (i % rowNumber) * colDistance + centerLocalPosY;

                float y = i < rowNumber ? rowOffset : rowOffset - rowDistance;

                if (i + 1 >= rowNumber)
                {
                    // Once the first row is filled, the offset is recomputed for the slots that
                    // remain. With 6 rewards it becomes (6-3-1)*cd*-0.5 = -cd, matching the first
                    // row's centring.
                    centerLocalPosY = (numReward - rowNumber - 1) * colDistance * -0.5f;
                }

                var rewardSlot = Instantiate(rewardsSlotPrefab, cardListContainer);
                rewardSlot.transform.localScale    = new Vector3(startScale,startScale,1.0f);
                // Each slot starts small at a fixed point below the grid. The scale tween, whose
                // delay is tweenDelay, and the move tween are joined so all slots animate
                // together.
                rewardSlot.transform.localPosition = new Vector3(0, -364);

                sequence.Join(rewardSlot.transform.DOScale(Vector3.one, tweenDuration).SetDelay(tweenDelay));
                sequence.Join(rewardSlot.transform.DOLocalMove(new Vector3(x, y), tweenDuration).SetEase(tweenEase));
            }


        // The confirm button appears 0.3 s after the card tweens end, rising from y = -350 to its
        // recorded resting height with an overshoot ease.
        sequence.AppendDelayedCallback(0.3f, () =>
        {
            confirmButton.SetActive(true);
            confirmButton.transform.localPosition = new Vector3(0.0f, -350.0f);
            Tweener tween = confirmButton.transform.DOLocalMoveY(confirmButtonDefaultY, 0.5f).SetEase(Ease.OutBack);
            ActiveTweenPool.Instance.Add(confirmButton.GetHashCode(), tween);
        });

            sequence.Play();
            
            ActiveTweenPool.Instance.Add(GetHashCode(), sequence);
        }

        [UnityHandler]
        private void Update()
        {
            if (isPlayedDirector)
            {
                // Runs ShowCards once after the active director pauses; the flag is cleared first
                // so later frames do not spawn the cards again.
                if (currentDirector.state == PlayState.Paused)
                {
                    isPlayedDirector = false;
                    
                    ShowCards();
                }
            }
        }
        
        [Handler("FinishedTimeline")]
        private void Handler(OnGraphStartMessage msg)
        {
            // Pausing rather than stopping the director is what lets Update detect
            // PlayState.Paused.
            currentDirector.Pause();
        }
    }
}
