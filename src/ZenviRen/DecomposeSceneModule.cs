/*
 * Drives the changed-card list screen: it opens the change-log and decompose popups and carries
 * out a decompose. On registration it pushes a history entry, refreshes the renewal module's
 * changed-card list and dispatches it to set up the UI. Both popup handlers read the user's grind
 * row for the card from server data and combine it with card, level and rarity tables before
 * dispatching a popup-open call. The decompose handler checks the grind row and asks the card
 * module to grind. In the grind callback it shows the mail rewards and refreshes the list again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.UI;
using static ZenviRen.UI.CardChangeLogPopup;
using static ZenviRen.UI.ChangedCardListUI;
using static ZenviRen.UI.DecomposePopup;
using static ZenviRen.UI.Modal.ModalModule;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using JetBrains.Annotations;
using MVTCG.Network;
using SilvervineServerEngine;
using CardRarity = EvtaRel.Data.CardRarity;

namespace ZenviRen
{
    public class DecomposeSceneModule : Module
    {
        [Injection]
        private ServerDataModule serverData;
        [Injection]
        private CardModule cardModule;
        [Injection]
        private CardRenewalModule cardRenewalModule;

        [MethodImpl(MethodImplOptions.NoInlining)]

        public DecomposeSceneModule()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void OnRegistered()
        {
            base.OnRegistered();
            new UIHistoryModule.PushHistory
            {
                Name = "ChangedCardList",
                NameKey = "Text/UIHistory/UIHistoryData/Name/ChangedCardList",

            }.Dispatch();
            // Runs before RenewalCards is read, so the list sent to the UI reflects this refresh.
            cardRenewalModule.ChangedCardInfoList();
            new Initilaize()
            {
                ChangedCardList = cardRenewalModule.RenewalCards
            }.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void OnHandler(Call_CardChangedLogPopup msg)
        {
            CardRow row = cardModule.GetCard(msg.CardName);
            // Defaults shown when data is absent: level 1 if the card isn't owned, and count 0 if
            // the user has no grind row for it.
            int rowLevel = 1;
            int count = 0;
            if (row != null) rowLevel = row.level;

            CardGrindRow card_row = serverData.User.CardGrind.ReadByKey(EnumImpl<CardName>.FromRawValue(msg.CardName));
            if(card_row != null)
                count = card_row.count;
            
            new OpenCardChangeLogPopupCall()
            {
                Level = rowLevel,
                BeforeCardData = CardRenewalDataRepository.GetCardData(msg.CardName),
                AfterCardData = CardDataRepository.GetCardData(msg.CardName),
                Count = count
            }.Dispatch();
        }



        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        void OnHandler(Call_DecomposePopup msg)
        {
            var cardName = EnumImpl<CardName>.FromRawValue(msg.CardName);
            CardGrindRow row = serverData.User.CardGrind.ReadByKey(cardName);

            var cardData = CardDataRepository.GetCardData(msg.CardName);
            var rarityData = CardRarityDataRepository.Data[cardData.rarity];

            int particleExchange = rarityData.ParticleExchange;
            // Powder scales with the grind count. For example, a count of 3 at a ParticleExchange
            // of 10 gives 30, and no grind row gives 0.
            int particleCount = (row != null ? row.count : 0) * particleExchange;

            int decomposeableLevel = cardModule.GetCard(cardName).level;
            // Gold shown in the popup is the summed level-up cost the card has already passed,
            // from GetSumGoldCost.
            int decomposeableGold = GetSumGoldCost(cardData.rarity, decomposeableLevel);

            new OpenDecomposePopupCall()
            {
                CardName = cardName,
                Level = decomposeableLevel,
                GrindCount = row != null ? row.count : 0,
                PowderType = rarityData.ParticleName,
                PowderCount = particleCount,
                Gold = decomposeableGold
            }.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [Handler]
        private void OnHandler(DecomposeCard msg)
        {
            CardName cardName = msg.CardName;
            CardGrindRow count_row = serverData.User.CardGrind.ReadByKey(cardName);

            // Does nothing when there is no grind row or its count is zero.
            if (count_row == null || count_row.count == 0) return;
            // An endTime already earlier than the current UTC time ends the handler without
            // grinding.
            if(count_row.endTime < Timestamp.FromDateTime(DateTime.UtcNow, Timezone.UTC))
            {
                return;
            }
            // Gold comes from the message as the popup computed it; this handler does not
            // recompute it.
            var gold = msg.Gold;
            cardModule.GrindCard(cardName, () =>
            {
                const string key = "GRIND_REWARD";

                var module = Melvezo.GameSystem.FindModule<MailModule>();
                // Takes the rewards stored under the grind key and adds gold to the same list, so
                // one reward popup shows both.
                List<MailRewardData> reward_data_list = module.PopRewards(key);

                // Only a positive amount adds a gold entry, so zero-gold grinds show only the mail
                // rewards.
                if (gold > 0)
                {
                    var type = MoneyType.Gold.ToString();
                    MailRewardData grind_rewards = new MailRewardData
                    {
                        ProductType = type,
                        ProductName = type,
                        Count = gold,
                    };
                    reward_data_list.Add(grind_rewards);
                }
                new OpenMailRewardCall()
                {
                    RewardKey = key,
                    RewardDataList = reward_data_list
                }.Dispatch();

                // Refreshes inside the callback, after the grind completes, so the updated list
                // replaces the one sent at registration.
                cardRenewalModule.ChangedCardInfoList();
                new UI.ChangedCardListUI.Update()
                {
                    ChangedCardList = cardRenewalModule.RenewalCards,
                }.Dispatch();
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        int GetSumGoldCost(CardRarity rarity, int rowLevel)
        {
            int gold = 0;
            // Sums the cost of each level below the current one. For example, rowLevel 3 adds the
            // costs for levels 1 and 2, and rowLevel 1 or lower returns 0.
            for (int level = 1; level < rowLevel; level++)
            {
                gold += CardLevelUpRepository.GetRequiredGold(rarity, level);
            }
            return gold;
        }
    }
}
