/*
 * Confirmation popup for decomposing one card. It shows the card at its level, the grind count and
 * the reward slots. Initialize stores the card name and gold, and the confirm button sends them in
 * a DecomposeCard message after a quick close. The background and cancel button only close the
 * popup. Initialize has to run before confirm, or the message carries default values.
 */
using static ZenviRen.Data.DB;
using ZenviRen.Localization;
using ZenviRen.Sound;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using CardName = EvtaRel.CardName;


namespace ZenviRen.UI
{
    public class DecomposePopup : BasePopup
    {
        public class DecomposeCard : MessageBase
        {
            public CardName CardName { get; set; }
            public int Gold { get; set; } = 0;
        }

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./CardViewPos")]
        private Transform cardViewPos;
        [SceneObject("./Card_Count")]
        private Text cardCountText;
        [SceneObject("./Rewards")]
        private Transform content;
        [SceneObject("./Button_Cancel")]
        private Button cancelButton;
        [SceneObject("./Button_OK")]
        private Button confirmButton;

        /// <summary>
        /// Set only by Initialize and read by the confirm listener when it builds DecomposeCard.
        /// </summary>
        private CardName myCardName;
        private int myGold;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
            });
            cancelButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, cancelButton);
            });
            confirmButton.onClick.AddListener(() =>
            {
                // The message is dispatched after QuickClose and carries the values stored in
                // Initialize, not values read from the UI.
                QuickClose();
                SoundModule.PlayUISound(UISound.Confirm, confirmButton);
                var message = new DecomposeCard() {CardName = myCardName, Gold = myGold};
                message.Dispatch();
            });
        }

        public void Initialize(CardName cardName, int level, string powderType, int powderCount, int gold, int grindCount)
        {
            myCardName = cardName;
            myGold = gold;
            
            var cardView = Instantiate(BundleResources.Load<CardView>(UIPrefabPath.CARD_Hand_RT), cardViewPos);
            // Resetting local position and scale puts the new card at the cardViewPos origin at
            // unit scale.
            cardView.transform.localPosition = Vector3.zero;
            cardView.transform.localScale = Vector3.one;
            cardView.Set(CardDataRepository.GetCardData(myCardName.RawValue), level);

            // Shown with a leading plus; a grindCount of 3 displays "+3".
            cardCountText.CheckDefaultFont().text = "+" + grindCount;

            // The gold slot is added only when gold is positive, while the powder slot below is
            // always added, so the popup shows one or two slots: gold 0 gives only the powder
            // slot.
            if (gold > 0)
            {
                var slot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2), content);
                slot.SetData("Money", "Gold", gold);
            }

            var multipleSlot = Instantiate(BundleResources.Load<RewardSlot_V2>(UIPrefabPath.RewardSlot_V2), content);
            multipleSlot.SetData("Money", powderType, powderCount);

            Open();
        }
    }
}
