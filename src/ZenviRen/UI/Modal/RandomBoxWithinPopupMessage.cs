/*
 * Builds the data for a random-box reveal popup from a list of mail rewards. The constructor keeps
 * only the card rewards and then only those that carry a random-box name. If any remain, it
 * gathers their product names and builds pack data keyed by the first card's box name.
 * TryToOpenRandomBoxAndPopup later sends that data in a ShowRandomBox message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Presentation;
using ZenviRen.UI.Shop;
using Melvezo;

#pragma warning disable 414
namespace ZenviRen.UI.Modal
{
    public class RandomBoxWithinPopupMessage
    {
        /// <summary>
        /// Deferred LINQ queries over the caller's list, so each Any or First call re-runs the
        /// filter against that list's current contents.
        /// </summary>
        private IEnumerable<MailCardRewardData> mailRewards;
        private IEnumerable<MailCardRewardData> cardsFromRandomBox;

        private List<string> cardNamesInRandomBox;

        private RandomBoxCardPackData randomBoxCardPackData;
        
        public RandomBoxWithinPopupMessage(List<MailRewardData> mailReward)
        {
            mailRewards = mailReward.OfType<MailCardRewardData>();

            CollectCardsFromRandomBox();

            // Initialize calls First on the filtered cards, which would throw on an empty
            // sequence, so it runs only when at least one card came from a random box.
            if (HasCardsInRandomBox())
            {
                Initialize();
            }
        }

        private void CollectCardsFromRandomBox()
        {
            cardsFromRandomBox = mailRewards.Where(mailRewardData => !mailRewardData.RandomName.IsNullOrEmpty());
        }

        private void Initialize()
        {
            cardNamesInRandomBox = cardsFromRandomBox.Select(mailRewardData => mailRewardData.ProductName).ToList();

            // The whole popup is keyed by a single box name, taken from the first matching card
            // even if later cards name a different box.
            var randomBoxCardPackDataConverter = new RandomBoxCardPackDataConverter(BelongedRandomBoxName());

            randomBoxCardPackData = randomBoxCardPackDataConverter.RandomBoxCardPackData;
        }

        /// <summary>
        /// Returns false without dispatching when no card came from a random box, so callBack is
        /// then never invoked and the caller must continue on its own.
        /// </summary>
        public bool TryToOpenRandomBoxAndPopup(Action callBack)
        {
            if (!HasCardsInRandomBox())
            {
                return false;
            }

            var showRandomBoxMessage = new ShowRandomBox
            {
                CardNames       = cardNamesInRandomBox, 
                CardPackData    = randomBoxCardPackData,
                OnComplete      = callBack,
            };

            showRandomBoxMessage.Dispatch();

            return true;
        }

        private bool HasCardsInRandomBox()
        {
            return cardsFromRandomBox.Any();
        }

        private string BelongedRandomBoxName()
        {
            var firstCardData = cardsFromRandomBox.First();

            return firstCardData.RandomName;
        }
    }
    
    public partial class RandomBoxCardPackDataConverter
    {
        public RandomBoxCardPackData RandomBoxCardPackData { get; private set; }

        private string key;

        public RandomBoxCardPackDataConverter(string key)
        {
            this.key = key;
            Convert();
        }

        private void Convert()
        {
            // The pack data carries only the key; no other field is filled here.
            var randomBoxCardPackData = new RandomBoxCardPackData();

            randomBoxCardPackData.RandomBoxKey = key;

            RandomBoxCardPackData = randomBoxCardPackData;
        }
    }
}
