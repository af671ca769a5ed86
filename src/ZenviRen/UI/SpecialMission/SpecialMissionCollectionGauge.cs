/*
 * Shows one collection-progress gauge with a reward item and lets the player claim that reward.
 * SetData stores the key and chapter index used for the claim, picks the gauge and reward states
 * from the fill value and shows the first basic reward's icon and count. A click on the reward
 * sends a RequestReward message built from the stored values, and isLoading blocks further
 * requests until SetData is called again.
 */
using UnityEngine;
using UnityEngine.UI;

using Melvezo;
using ZenviRen.Data;
using ZenviRen.UI;
using ZenviRen.Sound;
using ZenviRen.Protocol;
using ZenviRen.Localization;
using RewardData = ZenviRen.Data.RewardData;

namespace ZenviRen.UI.SpecialMission
{
    public class SpecialMissionCollectionGauge : MVUIPartBehaviour
    {
        [SceneObject("./Gauge")] StatusSelector gaugeSelector;
        [SceneObject("./Gauge")] MVProgressBar progressBar;
        [SceneObject("./RewardItem")] StatusSelector rewardSelector;
        [SceneObject("./RewardItem/Background")] Button rewardButton;
        [SceneObject("./RewardIcon")] RewardIcon rewardIcon;
        [SceneObject("./Text_Amount")] Text amountText;

        [SerializeField] CollectionType collectionType;

        private string key;
        private int chapterIndex;

        public enum RewardState { Received, Current, Locked, }

        /// <summary>
        /// Set on the first click and cleared only in SetData, so repeated clicks send one request
        /// until the gauge is refreshed.
        /// </summary>
        bool isLoading;

        protected override void Awake()
        {
            base.Awake();

            rewardButton.onClick.AddListener(() =>
            {
                if (this.isLoading)
                    return;

                this.isLoading = true;

                var req = new RequestReward();
                req.CollectionType = this.collectionType;
                req.Key = this.key;
                req.ChapterIndex = this.chapterIndex;
                req.Dispatch();

                SoundModule.PlayUISound(UISound.Confirm, rewardButton);
            });
        }

        /// <summary>
        /// A gauge that is not yet full always shows the reward as Locked. The passed rewardState
        /// is used only when gaugeValue is at least 1. For example, 0.5 gives Progress and Locked,
        /// while 1 with Current gives Complete and Current.
        /// </summary>
        public void SetData(string key_, int chapterIndex_, float gaugeValue, RewardData rewardData, RewardState rewardState, string rewardImage)
        {
            this.key = key_;
            this.chapterIndex = chapterIndex_;

            this.isLoading = false;

            string gaugeState = string.Empty;
            string rewardStateName = string.Empty;

            // Exactly 0 shows Blank. Negative values fall into the Progress branch. NaN matches no
            // branch, so both state names stay empty.
            if (gaugeValue == 0f)
            {
                gaugeState = "Blank";
                rewardStateName = RewardState.Locked.ToString();
            }
            else if (gaugeValue < 1f)
            {
                gaugeState = "Progress";
                rewardStateName = RewardState.Locked.ToString();
            }
            else if (gaugeValue >= 1f)
            {
                gaugeState = "Complete";
                rewardStateName = rewardState.ToString();
            }

            gaugeSelector.Set(gaugeState);
            progressBar.Value = gaugeValue;

            rewardSelector.Set(rewardStateName);
            // Only the first basic reward slot of RewardData is shown here.
            rewardIcon.SetData(rewardData.BasicRewardType1, rewardData.BasicRewardName1, null);

            this.amountText.CheckDefaultFont().text = rewardData.BasicRewardCount1.ToString();
        }

        /// <summary>
        /// Claim request built from the stored collection type, key and chapter index.
        /// </summary>
        public class RequestReward : MessageBase
        {
            public CollectionType CollectionType;
            public string Key;
            public int ChapterIndex;
        }
    }
}
