/*
 * Rebuilds the reward list on each Initialize message: old entries are removed, then one copy of
 * the rewardItem template is made per product, showing its icon and count.
 */
using UnityEngine;
using UnityEngine.UI;

using Melvezo;

using ZenviRen.Data;

namespace ZenviRen.UI
{
    public class VictoryRewardGroup : MVUIPartBehaviour
    {
        [SerializeField] private GameObject rewardItem;
        public class Initialize : MessageBase
        {
            public RewardData RewardData;
        }

        [SceneObject("./RewardGroup")] 
        Transform rewardGroup;

        [Handler]
        void Handler(Initialize msg)
        {
            rewardGroup.ClearChildren();
            foreach(ProductData data in msg.RewardData.ToList())
            {
                GameObject item = Instantiate(rewardItem, rewardGroup);
                // Copies are activated explicitly, so the template itself can stay hidden.
                item.SetActive(true);
                item.FindChildByName<RewardIcon>("RewardIcon").SetData(data);
                item.FindChildByName<Text>("Text").text = data.Count.ToString();
            }
        }
    }
}
