/*
 * Runs the card level-up flow on top of CardModule.LevelUp. Before it calls the server,
 * OnRequestCardLevelUp locks popup closing and records the user's level plus either experience or,
 * at max level, the "ExtraExp" progress. On success it passes these and the server's reward
 * experience to LoadLevelUp, which dispatches the ShowCardLevelUp presentation, and then it
 * broadcasts UpdateCardLevel. OnRequestCustomCardLevelUp skips the snapshot and the presentation
 * and only reports the result through the caller's callbacks. IsUpgradable is a separate static
 * check that checks the card's materials, particle currency and gold against the next level's
 * cost.
 */
using ZenviRen.Data;
using MVTCG.Network;
using ZenviRen.Presentation;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Modal;
using EvtaRel;
using Melvezo;
using System;
using UIMessage = ZenviRen.UI.DeckEditor.DeckEditorMessage;

namespace ZenviRen
{
    using static ZenviRen.Data.DB;
    public class CardLevelUpModule : Module
    {
        /// <summary>
        /// Request for the full flow; Level is taken as the card's level before the upgrade and
        /// becomes BeforeLevel of the presentation.
        /// </summary>
        public class RequestCardLevelUp : MessageBase
        {
            public string CardName;
            public int Level;
        }

        /// <summary>
        /// Carries the level read back from CardModule after a successful level up, not the Level
        /// from the request.
        /// </summary>
        public class UpdateCardLevel : MessageBase
        {
            public string CardName;
            public int Level;
        }

        /// <summary>
        /// Lets the caller handle the result itself; OnSuccess receives the reward experience, and
        /// either callback may be left null.
        /// </summary>
        public class RequestCustomCardLevelUp : MessageBase
        {
            public string CardName;
            public int Level;
            public Action<int> OnSuccess;
            public Action OnFailure;
        }

        /// <summary>
        /// Found on the first LoadLevelUp call and reused after that.
        /// </summary>
        MVStateModule mvStateModule;

        [Handler]
        private void OnRequestCardLevelUp(RequestCardLevelUp msg)
        {
            // Popup closing stays locked while the server request is pending; the success and
            // failure callbacks below each release it.
            new UIHistoryModule.SetBackButton{ LockPopupClose = true }.Dispatch();

            var beforeUserLevel = 0;
            var beforeUserValue = 0;
            var levelTableData = LevelTableData.GetLevelTableData();
            var userLevelModule = GameSystem.FindModule<UserLevelDataModule>();
            beforeUserLevel = userLevelModule.Level;
            // At max user level, Exp is not recorded; the progress of the "ExtraExp" reward row is
            // used instead, and 0 if that row is absent.
            if (beforeUserLevel == levelTableData.MaxUserLevel)
            {
                var progress = 0;
                var serverDataModule = GameSystem.FindModule<ServerDataModule>();
                var progressRewardRow = serverDataModule.User.ProgressRewardRow.ReadByKey("ExtraExp");
                if (progressRewardRow != null)
                {
                    progress = progressRewardRow.progress;
                }

                beforeUserValue = progress;
            }
            else
            {
                beforeUserValue = userLevelModule.Exp;
            }

            var beforeLevel = msg.Level;

            var cardModule = GameSystem.FindModule<CardModule>();
            cardModule.LevelUp(msg.CardName,
                (rewardExp) =>
                {
                    // After success the level comes from CardModule, so UpdateCardLevel and the
                    // presentation show whatever level CardModule now holds.
                    var afterLevel = cardModule.GetCard(msg.CardName).level;

                    // The presentation is dispatched before the lock is released and before
                    // UpdateCardLevel goes out.
                    LoadLevelUp(msg.CardName, beforeLevel, afterLevel, beforeUserLevel, beforeUserValue, rewardExp);
                    new UIHistoryModule.SetBackButton{ LockPopupClose = false }.Dispatch();

                    var updateMsg = new UpdateCardLevel();
                    updateMsg.CardName = msg.CardName;
                    updateMsg.Level = afterLevel;
                    updateMsg.Dispatch();
                },
                () =>
                {
                    new UIHistoryModule.SetBackButton{ LockPopupClose = false }.Dispatch();
                    UnityEngine.Debug.Log("Level up has been failed by server");
                });
        }

        [Handler]
        private void OnRequestCustomCardLevelUp(RequestCustomCardLevelUp msg)
        {
            // Uses the same lock as above, but records no user level and starts no presentation.
            new UIHistoryModule.SetBackButton{ LockPopupClose = true }.Dispatch();

            var cardModule = GameSystem.FindModule<CardModule>();
            cardModule.LevelUp(msg.CardName,
                (rewardExp) =>
                {
                    new UIHistoryModule.SetBackButton{ LockPopupClose = false }.Dispatch();

                    if (msg.OnSuccess != null)
                        msg.OnSuccess(rewardExp);
                },
                () =>
                {
                    new UIHistoryModule.SetBackButton{ LockPopupClose = false }.Dispatch();
                    UnityEngine.Debug.Log("Level up has been failed by server");

                    if (msg.OnFailure != null)
                        msg.OnFailure();
                });
        }

        void LoadLevelUp(string cardName, int beforeLevel, int afterLevel, int beforeUserLevel, int beforeUserValue, int rewardExp)
        {
            if (mvStateModule == null)
            {
                mvStateModule = GameSystem.FindModule<MVStateModule>();
            }

            // Passed as OnComplete of ShowCardLevelUp. Outside the deck editor it opens the
            // generic detail popup at the new level; inside it, the deck editor is asked to
            // refresh the card and open its own detail popup. In both cases the menu playlist is
            // restored.
            Action onComplete = () =>
            {
                if (mvStateModule.CurrentState != MVStateModule.State.DeckEditor)
                {
                    var detailMsg = new ModalModule.OpenDetailCardPopup();
                    detailMsg.CardData = CardDataRepository.GetCardData(cardName);
                    detailMsg.Level = afterLevel;
                    detailMsg.Dispatch();
                }
                else
                {
                    var updateMsg = new UIMessage.UpdateCardAndOpenDetailPopup();
                    updateMsg.CardName = cardName;
                    updateMsg.Dispatch();
                }

                SoundModule.ReturnToMenuPlaylist();
            };

            var msg = new ShowCardLevelUp();
            msg.CardName = cardName;
            msg.BeforeLevel = beforeLevel;
            msg.AfterLevel = afterLevel;
            msg.OnComplete = onComplete;
            msg.BeforeUserLevel = beforeUserLevel;
            msg.BeforeUserValue = beforeUserValue;
            msg.RewardExp = rewardExp;

            msg.Dispatch();
        }

        /// <summary>
        /// Returns true only when the gold query succeeds, the card is owned, a next level exists
        /// (requiredCount &gt; 0), extras or particles cover the materials, gold covers the cost,
        /// and the level is not maxCardLevel.
        /// </summary>
        public static bool IsUpgradable(string cardName)
        {
            var getMainGold = new MoneyModule.GetMoneyQuery(MoneyType.Gold.RawValue);
            if (getMainGold.Query())
            {
                var cardModule = GameSystem.FindModule<CardModule>();
                var cardData = CardDataRepository.GetCardData(cardName);

                var card = cardModule.GetCard(cardName);
                // An unowned card is treated as level 1 only for the lookup; the else branch below
                // then returns false for it.
                var level = card == null ? 1 : card.level;
                var requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, level);

                if (card != null)
                {
                    var upgradeable = false;

                    if (requiredCount > 0) // 0은 더 업그레이드 불가능
                    {
                        upgradeable = (card.extra >= requiredCount); // 재료 충분한지
                    }

                    // Particles can stand in for missing extras. For example, requiredCount 10,
                    // extra 4 and ratio 5 need (10 - 4) * 5 = 30 particles. If the particle query
                    // fails, the card stays not upgradable.
                    if (requiredCount > 0 && upgradeable == false)
                    {
                        var rarityData = CardRarityDataRepository.Data[cardData.rarity];
                        var getMoney = new MoneyModule.GetMoneyQuery(rarityData.ParticleName);
                        if (getMoney.Query())
                        {
                            var haveParticle = getMoney.Money;

                            var unitCount = (requiredCount - card.extra);
                            var needParticleValue = unitCount * rarityData.RatioOfExtraToParticle;

                            upgradeable = (haveParticle >= needParticleValue); // 파티클 재료 충분한지
                        }
                    }

                    var needGold = CardLevelUpRepository.GetRequiredGold(cardData.rarity, level);
                    var haveEnoughGold = getMainGold.Money >= needGold; // 골드 충분히 가지고 있는지

                    // Even with materials and gold, a card already at maxCardLevel is rejected.
                    var maxLevel = cardData.maxCardLevel == level;
                    if (upgradeable && haveEnoughGold && (maxLevel == false))
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }

            // Also reached when the gold query fails, or when an owned card fails any of the
            // checks above.
            return false;
        }
    }
}
