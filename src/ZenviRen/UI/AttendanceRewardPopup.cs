/*
 * Shows a popup listing the rewards for one attendance day. Initialize builds one reward slot per
 * entry. InitScrollRectSize then picks one of three frame sizes from the reward count, and
 * SetScrollItem packs the slots three to a row under the scroll content before the popup opens.
 * Closing with the background or the OK button clears the reward list and every scroll content
 * child, so the next Initialize starts empty. The three inspector buttons fill the popup with
 * fixed counts of blank slots to preview each frame size.
 */
using System.Collections.Generic;
using ZenviRen.Localization;
using ZenviRen.Sound;
using EvtaRel;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public partial class AttendanceRewardPopup : BasePopup
    {
        /// <summary>
        /// Slot objects built for the current showing, in display order; emptied on close.
        /// </summary>
        private List<GameObject> rewards;
        /// <summary>
        /// Row template, cloned once for each row of up to three slots.
        /// </summary>
        [SerializeField] private GameObject slotSample;
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Frame")]
        private RectTransform frame;

        [SceneObject("./Text_TitleText")]
        private Text titleText;

        [SceneObject("./ScrollRect")]
        private ScrollRect scrollRect;

        [SceneObject("./Viewport")]
        private Image viewport;

        [SceneObject("./Button_Ok")] 
        private Button confirmButton;

        /// <summary>
        /// Frame sizes chosen by reward count: small for up to 3, medium for 4 to 6, large for more
        /// than 6.
        /// </summary>
        [TitleGroup("Frame Size")] [SerializeField] private Vector2 small;
        [TitleGroup("Frame Size")] [SerializeField] private Vector2 medium;
        [TitleGroup("Frame Size")] [SerializeField] private Vector2 large;

        public AttendanceRewardPopup()
        {
            rewards = new List<GameObject>();
        }

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });

            confirmButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Click, confirmButton.gameObject);
            });
            // Starts hidden until Initialize or a test button calls Open.
            gameObject.SetActive(false);
            OnClose += () =>
            {
                rewards.Clear();
                scrollRect.content.ClearChildren();
            };
        }

        public void Initialize(int attendanceIndex, List<MailRewardData> rewardDatas)
        {
            // The localized day-reward text is used as a format string, with the attendance index
            // as its first argument.
            titleText.CheckDefaultFont().text = string.Format( LocalizationDataRepository.TranslateText($"Text/AttendanceReward/DayReward"), attendanceIndex);
            
            
            foreach (var materialInfo in rewardDatas)
            {
                // A product name that is a MoneyType value is shown as money whatever its product
                // type string says; otherwise the type string is parsed as a ProductType.
                var type = EnumImpl<MoneyType>.HasValue(materialInfo.ProductName) ? ProductType.Money : EnumEx.Parse<ProductType>(materialInfo.ProductType);
 
                // Each reward gets a fresh instance of the RewardSlot_V2 prefab loaded from the
                // bundle resources.
                RewardSlot_V2 slotObj = UnityEngine.Object.Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2));
                slotObj.SetData(new ProductData(type, materialInfo.ProductName, materialInfo.Count, null));
                rewards.Add(slotObj.gameObject);
            }
            
            // Sizing and row packing both read rewards, so every slot must be added before these
            // calls.
            InitScrollRectSize();
            SetScrollItem();
            Open();
        }

        /// <summary>
        /// 리워드 갯수에 따른 배경과 스크롤뷰의 크기 조절
        /// </summary>
        private void InitScrollRectSize()
        {
            // Only the large frame turns on viewport raycasts, so the viewport receives pointer
            // events only when there are more than six rewards.
            if (rewards.Count > 6)
            {
                frame.sizeDelta = large;
                viewport.raycastTarget = true;
            }
            else if (rewards.Count > 3)
            {
                frame.sizeDelta = medium;
                viewport.raycastTarget = false;
            }
            else
            {
                frame.sizeDelta = small;
                viewport.raycastTarget = false;
            }
        }
        
        private void SetScrollItem()
        {
            Queue<GameObject> queue;
            Transform parent = null;
            Transform item = null;

            queue = new Queue<GameObject>(rewards);
            // Rows fill in order: seven rewards give rows of 3, 3 and 1.
            parent = Instantiate(slotSample).transform;
            while (queue.Count > 0)
            {
                // A full row is attached to the content, reset to zero local position and unit
                // scale, and replaced by a new row clone.
                if (parent.childCount >= 3)
                {
                    parent.SetParent(scrollRect.content);
                    parent.localPosition = Vector3.zero;
                    parent.localScale = Vector3.one;
                    parent = Instantiate(slotSample).transform;
                }

                item = queue.Dequeue().transform;
                item.SetParent(parent);
                item.localPosition = Vector3.zero;
                item.localScale = Vector3.one;
            }

            // The last row is attached only if it holds items; with no rewards, the single clone
            // is never added to the content.
            if (parent.transform.childCount > 0)
            {    
                parent.SetParent(scrollRect.content);
                parent.localPosition = Vector3.zero;
                parent.localScale = Vector3.one;
            }
        }
        
        /// <summary>
        /// Odin inspector buttons for previewing. They call Open before adding slots, and their
        /// slots carry no data because SetData is never called.
        /// </summary>
        [Button]
        private void TestShow_Minimum()
        {
            //최대 세개
            Open();

            // Three slots stay within the small frame.
            for (int i = 0; i < 3; i++)
            {
                var CrewSlot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2));
                rewards.Add(CrewSlot.gameObject);
            }
            InitScrollRectSize();
            SetScrollItem();
        }
        
        [Button]
        private void TestShow_Medium()
        {
            //최대 여섯개
            Open();
            // Six slots is the most the medium frame takes, since large needs more than six.
            for (int i = 0; i < 6; i++)
            {
                var CrewSlot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2));
                rewards.Add(CrewSlot.gameObject);
            }
            InitScrollRectSize();
            SetScrollItem();
        }

        [Button]
        private void TestShow_Large()
        {
            Open();

            // Nine slots exceed six, which selects the large frame, and pack into three full rows.
            for (int i = 0; i < 9; i++)
            {
                var CrewSlot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2));
                rewards.Add(CrewSlot.gameObject);
            }

            InitScrollRectSize();
            SetScrollItem();
        }
    }
}
