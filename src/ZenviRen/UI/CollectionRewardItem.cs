/*
 * One entry in a collection reward list: a gauge with its maximum, and a reward slot whose status
 * follows RewardState. SetData fills the gauge and the first basic reward of a RewardData, and
 * clears the loading flag. Clicking the reward dispatches a RequestReward message carrying the
 * collection name from the last SetData call.
 */
using Melvezo;
using ZenviRen;
using ZenviRen.Data;
using ZenviRen.UI.StateSelector;
using ZenviRen.Sound;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using ZenviRen.Localization;
using BundleResources = IxmeZa.BundleResources;

namespace ZenviRen.UI
{
    public class CollectionRewardItem : MVUIPartBehaviour
    {
        public enum RewardState
        {
            Locked,
            Current,
            Received,
        }
        
        [SceneObject("./CardCollectionGauge")] 
        private StatusSelector gaugeSelector;

        [SceneObject("./CardCollectionGauge")] 
        private MVProgressBar progressBar;
        
        [SceneObject("./Text_GaugeMax")] 
        private Text gaugeMaxText;
        
        [SceneObject("./StarRewardsItem")] 
        private StatusSelector rewardSelector;

        [SceneObject("./StarRewardsItem/Background")] 
        private Button rewardButton;
        
        [SceneObject("./RewardIcon")] 
        private RewardIcon rewardIcon;
        
        [SceneObject("./Text_Amount")] 
        private Text amountText;


        private string collectionName;
        /// <summary>
        /// Set on a reward click and cleared only by SetData, so further clicks are ignored until
        /// new data arrives.
        /// </summary>
        private bool isLoading;
        
        public class RequestReward : MessageBase
        {
            public string Name;
        }

        protected override void Awake()
        {
            base.Awake();
            
            rewardButton.onClick.AddListener(() =>
            {
                if (isLoading)
                    return;
                
                isLoading = true;
                
                new RequestReward
                {
                    // The name comes from the last SetData call; before any SetData call the field
                    // is still null.
                    Name = collectionName
                }.Dispatch();
                
                SoundModule.PlayUISound(UISound.Confirm, rewardButton);
            });
        }

        public void SetData(string collectioName_, RewardData rewardData, int gaugeMax, float gaugeValue, RewardState rewardState, string rewardImage)
        {
            isLoading = false;
            
            this.collectionName = collectioName_;
            
            // 게이지
            string gagueState = "Complete";
            // Exactly 0 gives Blank, 0.4 gives Progress, and 1 or above keeps Complete.
            if (gaugeValue == 0f)
                gagueState = "Blank";
            else if (gaugeValue < 1f)
                gagueState = "Progress";
            
            gaugeSelector.Set(gagueState);
            progressBar.Value = gaugeValue;
            gaugeMaxText.CheckDefaultFont().text = gaugeMax.ToString();

            // 보상
            rewardSelector.Set(rewardState.ToString());
            rewardIcon.SetData(rewardData.BasicRewardType1, rewardData.BasicRewardName1, rewardImage);
            amountText.CheckDefaultFont().text = rewardData.BasicRewardCount1.ToString();
        }

        public void SetGaugeMaxWidth(float width)
        {
            progressBar.MaxWidth = width;
        }
    }
}
