/*
 * Fills in and opens the end-of-season arena results popup. Awake wires the confirm button. Init
 * copies the player's name, rank, tier, score, wins and reset score into texts and translators,
 * and shows the leader card. It then sizes the reward frame by how many rewards there are, adds
 * one reward slot per reward under the scroll content, and finally calls Open. The popup therefore
 * appears only once every field and slot is set.
 */
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.UI.Battle;
using EvtaRel;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;

namespace ZenviRen.UI.Modal
{
    public class ArenaRewardsPopup : BasePopup
    {
        [SerializeField] private TextTranslator outcomeText;
        [SerializeField] private TextTranslator scoreText;
        [SerializeField] private TextTranslator titleText;
        [SceneObject("./Frame/CharacterMask/CARD_Leader")]
        private CardViewLeaderLayout leaderLayout;

        [SceneObject("./Frame/InfoGroup/Text_Rank/Icon_Rank")]
        private StateSelector.StateSelector_V3 tierIcon;

        [SceneObject("./Frame/InfoGroup/Text_Rank/Text_RankTitle")]
        private Text tierText;

        [SceneObject("./Frame/InfoGroup/Text_Rank")]
        private Text rankText;

        [SceneObject("./Frame/InfoGroup/Text_CharacterName")]
        private Text userNameText;

        [SceneObject("./Frame/InfoGroup/Text_ResetScoreTitle")]
        private Text resetScoreTitleText;
        
        [SceneObject("./Frame/InfoGroup/Text_ResetScore")]
        private Text resetScoreText;

        [SceneObject("./Frame/WindowFrame_Rewards")]
        private RectTransform rewardsFrame;

        [SceneObject("./Frame/ScrollRect")]
        private ScrollRect scrollRect;

        [SceneObject("./Frame/Button_GetRewardsItem")]
        private Button confirmButton;

        [TitleGroup("Frame Size")]
        [SerializeField]
        private Vector2 small;

        [TitleGroup("Frame Size")]
        [SerializeField]
        private Vector2 medium;

        [TitleGroup("Frame Size")]
        [SerializeField]
        private Vector2 large;

        protected override void Awake()
        {
            base.Awake();

            // Close is requested before the refresh-unlock message goes out, so that message's
            // handlers run after the popup has begun closing.
            confirmButton.onClick.AddListener(() => {
                Close();
                new BattleModule.RefreshUnlock().Dispatch();
            });
        }

        public void Init(PopupData data, List<MailRewardData> rewards)
        {
            // The title names the season before data.Season: Season 5 formats the title with 4,
            // while the reset-score title below passes Season unchanged.
            titleText.SetStringFormatArgs(data.Season - 1);
            titleText.ApplyTranslate();

            userNameText.CheckDefaultFont().text = data.UserName;
            rankText.CheckDefaultFont().text = data.Rank.ToString();

            tierText.CheckDefaultFont().text = data.Tier;
            // The same tier string sets the label and picks the icon selector's state by name.
            tierIcon.Set(data.Tier);

            scoreText.SetStringFormatArgs(data.Score);
            scoreText.ApplyTranslate();

            outcomeText.SetStringFormatArgs(data.Win);
            outcomeText.ApplyTranslate();

            resetScoreTitleText.SetTextTranslator("Text/ArenaRewardsUI/NextSeasonScore", data.Season);
            resetScoreText.SetTextTranslator("Text/RankerListItem/Score", data.ResetScore);

            // Leader is a key into the card repository, and the layout shows the card data it
            // returns.
            leaderLayout.Set(CardDataRepository.GetCardData(data.Leader));

            // Frame size steps by reward count. Up to 4 rewards, including an empty list, gives
            // small; 5 to 8 gives medium; 9 or more gives large, and only that size enables
            // scrolling. For example, 6 rewards gives medium with no scroll.
            if(rewards.Count <= 4)
            {
                rewardsFrame.sizeDelta = small;
                scrollRect.enabled = false;
            }
            else if(rewards.Count <= 8)
            {
                rewardsFrame.sizeDelta = medium;
                scrollRect.enabled = false;
            }
            else
            {
                rewardsFrame.sizeDelta = large;
                scrollRect.enabled = true;
            }

            foreach(var x in rewards)
            {
                // Every slot is parented to the scroll content even when scrolling is off, so the
                // frame size chosen above is what keeps small counts visible.
                var e = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2), scrollRect.content);

                ProductType type = default;

                // A product name that is a MoneyType value is always treated as money, whatever
                // the reward's ProductType string says. Otherwise that string is parsed into
                // ProductType.
                if (EnumImpl<MoneyType>.HasValue(x.ProductName))
                {
                    type = ProductType.Money;
                }
                else
                {
                    type = x.ProductType.Parse<ProductType>();
                }

                var productData = new ProductData(type, x.ProductName, x.Count);

                e.SetData(productData);
            }

            Open();
        }

        /// <summary>
        /// A plain value bag that the caller fills before calling Init.
        /// </summary>
        public class PopupData
        {
            public string UserName;
            public string Leader;
            public string Tier;
            public int    Season;
            public int    Rank;
            public int    Score;
            public int    Win;
            public int    Lose;
            public int    Concede;
            public int    ResetScore;
        }
    }
}
