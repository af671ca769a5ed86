/*
 * Shows the end-of-duel result screen: a title, the tier background, a win or lose state and the
 * player's leader card, which is greyed on a loss. The three buttons dispatch GoToMenu,
 * PlayNextDuel or ShowHistory, each with a click sound. The Initialize handler disables all three
 * buttons. They are enabled again only when PlayRewardModule.ExitPlayReward is handled, so the
 * player cannot leave before the reward sequence finishes.
 */
using System;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Rank
{
    using static ZenviRen.Data.DB;
    using CardData = EvtaRel.Data.CardData;
    internal partial class RankResultUI : MVUIPartBehaviour
    {
        [SerializeField] private GameObject gradation;
        public class Initialize : MessageBase
        {
            public bool IsRankingArena;
            public bool IsWin;
            public PVPTierData ToTier;
            public string MyLeader;
        }

        public class GoToMenu : MessageBase
        {            
        }
        
        public class PlayNextDuel : MessageBase
        {
        }

        public class ShowHistory : MessageBase
        {
        }

        #region SceneObjects
        [SceneObject("./BackgroundImage")]
        private Image backgroundImage;
        [SceneObject("./HistoryButton")]
        private Button historyButton;
        [SceneObject("./Title")]
        private StateSelector_V3 titleSelector;
        [SceneObject("./TitleText")]
        private Text titleText;
        [SceneObject("./CARD_Leader")]
        private CardView cardView;
        [SceneObject("./CARD_Leader/Character")]
        private UIEffect cardViewUIEffect;
        [SceneObject("./GoToMenuButton")]
        private Button goToMenuButton;
        [SceneObject("./SearchOpponentButton")]
        private Button nextDuelButton;
        #endregion

        protected override void Awake()
        {
            base.Awake();

            goToMenuButton.onClick.AddListener(() =>
            {
                new GoToMenu().Dispatch();
                
                SoundModule.PlayUISound(Sound.UISound.Click, goToMenuButton.gameObject);
            });
            
            nextDuelButton.onClick.AddListener(() =>
            {
                new PlayNextDuel().Dispatch();
                
                SoundModule.PlayUISound(Sound.UISound.Click, nextDuelButton.gameObject);
            });

            historyButton.onClick.AddListener(() =>
            {
                new ShowHistory().Dispatch();
                SoundModule.PlayUISound(Sound.UISound.Click, historyButton.gameObject);
            });

            // The history button is shown only when the History feature reads Enable. Its
            // interactable state is still switched in the handlers either way.
            historyButton.SetActive(FeatureMatrix.Get("History") == FeatureOption.Enable);
        }

        /// <summary>
        /// 랭크 모드 결과 정보 초기화
        /// </summary>
        [Handler]
        void Handler(Initialize msg)
        {
            // Ranking arena results use a fixed title and show the gradation. Other results take a
            // localized title formatted with the tier number.
            if (msg.IsRankingArena)
            {
                titleText.SetTextTranslator("Text/UIHistory/UIHistoryData/Name/RankingArena");

                gradation.SetActive(true);
            }
            else
            {
                // The tier number is one-based: an Index of 2 is shown as 3. ToTier is also read
                // after this branch for the background, so every Initialize message must carry it.
                titleText.SetTextTranslator("Text/RankStandbyScene/Root/Rank Canvas/NotchSupport/RankPage/RankContainer/TitleGroup/Text_StageNameTitle/8248C2C0", msg.ToTier.Index + 1);

                gradation.SetActive(false);
            }

            backgroundImage.sprite = BundleResources.Load<Sprite>(msg.ToTier.Image);
            // Any result other than a win selects the "Lose" state.
            titleSelector.Set(!msg.IsWin ? "Lose" : "Win");

            CardData data = CardDataRepository.GetCardData(msg.MyLeader);
            cardView.Set(data);
            // Greyscale is applied only on a loss, and a win clears it again after an earlier
            // loss.
            cardViewUIEffect.UseGrayscale = !msg.IsWin;

            // The buttons stay locked until ExitPlayReward arrives. An exit handled before a later
            // Initialize does not carry over, because each Initialize locks them again.
            goToMenuButton.interactable = false;
            nextDuelButton.interactable = false;
            historyButton.interactable = false;
        }

        [Handler]
        void OnHandle(PlayRewardModule.ExitPlayReward msg)
        {
            goToMenuButton.interactable = true;
            nextDuelButton.interactable = true;
            historyButton.interactable = true;
        }
    }
}
