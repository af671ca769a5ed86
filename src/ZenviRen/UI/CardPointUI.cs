/*
 * Shows a card's point gauge toward a maximum, its percentage and count text, and a row of reward
 * buttons that is rebuilt on every SetData call. SetData picks the gauge status, fills the bar and
 * the texts, and removes the old reward buttons via ClearChildren. It then instantiates one loaded
 * RewardButton prefab per reward entry, sets the content spacing, and refreshes the background
 * RelativeLayout so its size follows the new content. The Button-marked SetTestData methods feed
 * fixed values through the same path from the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sirenix.OdinInspector;

using Melvezo;
using ZenviRen;
using ZenviRen.UI.Modal;
using ZenviRen.Sound;
using ZenviRen.Localization;
using BundleResources = IxmeZa.BundleResources;

namespace ZenviRen.UI
{
    public partial class CardPointUI : MVUIPartBehaviour
    {
        /// <summary>
        /// Shown only when the caller asks for a notice and the gauge is exactly full.
        /// </summary>
        [SerializeField] private GameObject gaugeFullText;
        [SceneObject("./Background")]
        private RelativeLayout relativeLayout;

        [SceneObject("./Content")]
        private HorizontalLayoutGroup content;

        [SceneObject("./GaugeBar")]
        private StatusSelector gagueSelector;
        
        [SceneObject("./GaugeBar")]
        private MVProgressBar progressBar;
        
        [SceneObject("./GaugeBar/Text")]
        private Text gaugeText;
        
        [SceneObject("./CardCountText")]
        private Text countText;

        [SceneObject("./RewardGroup")]
        private Transform rewardGroup;
        
        public void SetData(int point, int max, bool notice, params RewardButton.Data[] rewardDatas)
        {
            // The check is exact equality, so Upgradeable is chosen only when point reaches max; 9
            // of 10 shows UnUpgradeable.
            if (point == max)
                gagueSelector.Set("Upgradeable");
            else
                gagueSelector.Set("UnUpgradeable");

            progressBar.Value = (float)point / max;
            countText.CheckDefaultFont().text = string.Format("{0}/{1}", point, max);
            // Float division keeps the fraction before scaling: 5 of 10 gives 0.5, then 50, shown
            // as "50%".
            gaugeText.CheckDefaultFont().text = string.Format("{0}%", ((float)point / max) * 100);
            gaugeFullText.SetActive(notice && (point == max));
            
            // Old reward buttons are removed first so that repeated calls don't stack buttons from
            // earlier data.
            rewardGroup.ClearChildren();
            if (rewardDatas != null)
            {
				var buttonPrefab = BundleResources.Load<RewardButton>(UIPrefabPath.RewardButton);
                foreach (var rewardData in rewardDatas)
				{
					var rewardButton = Instantiate(buttonPrefab, rewardGroup);
					rewardButton.SetData(rewardData);
				}
                
                // A call with no reward arguments passes an empty params array, not null, so it
                // still takes this branch and gets spacing 15; only an explicit null gives spacing
                // 0.
                content.spacing = 15;
            }
            else
            {
                content.spacing = 0;
            }
            
            // Runs last so the background layout measures the reward buttons and spacing just set.
            relativeLayout.UpdateNow();
        }

        [Button]
        private void SetTestData1()
        {
            // A half-full gauge with the notice requested; the full text stays hidden because
            // point is below max.
            SetData(5, 10, true, null);
        }
        
        [Button]
        private void SetTestData2()
        {
            SetData(10, 10, true, null);
        }
        
        [Button]
        private void SetTestData3()
        {
            SetData(5, 10, false, new RewardButton.Data()
            {
                RewardType = "Gold",
                RewardName = "Gold",
                RewardCount = 100,
                RewardState = RewardButton.RewardState.Locked
            }, new RewardButton.Data()
            {
                RewardType = "Gold",
                RewardName = "Gold",
                RewardCount = 200,
                RewardState = RewardButton.RewardState.Locked
            });
        }
        
        [Button]
        private void SetTestData4()
        {
            SetData(10, 10, false, new RewardButton.Data()
            {
                RewardType = "Gold",
                RewardName = "Gold",
                RewardCount = 100,
                RewardState = RewardButton.RewardState.Current,
                OnRequestReward = () =>
                {
                    var msg = new ModalModule.OpenDialogueMessage();
                    msg.Description = "보상획득 미구현";
                    msg.ConfirmText = "확인";
                    msg.Dispatch();
                }
            }, new RewardButton.Data()
            {
                RewardType = "Gold",
                RewardName = "Gold",
                RewardCount = 200,
                RewardState = RewardButton.RewardState.Current,
                OnRequestReward = () =>
                {
                    var msg = new ModalModule.OpenDialogueMessage();
                    msg.Description = "보상획득 미구현";
                    msg.ConfirmText = "확인";
                    msg.Dispatch();
                }
            });
        }
    }
}
