/*
 * A scroll-list row that shows one daily mission: its title, a description built from the
 * objective's type, target and condition, a progress percentage, one icon per non-zero reward, and
 * a visual status. SetData stores the row's item and redraws it, and OnEnable redraws it from the
 * stored item. UpdateData reads the mission's reward row, rebuilds the reward icons through
 * SetRewards and SetReward, then picks the status, with a claimed mission overriding the progress
 * status. The two buttons send messages carrying the mission's name.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using Melvezo;

namespace ZenviRen.DailyMission
{
    public partial class DailyMissionScrollItem : ScrollItem
    {
        /// <summary>
        /// Template that SetReward clones once per non-zero reward; each clone is expected to hold
        /// a StateSelector_V3, a UIEffect and at least one Text among its children.
        /// </summary>
        [SerializeField] private GameObject rewardsItemPrefab;
        [SceneObject("./")]
        private StatusSelector statusSelector;

        [SceneObject("./Title")]
        private Text titleText;

        [SceneObject("./MissionText")]
        private Text contentText;

        [SceneObject("./Number")]
        private Text stateText;

        [SceneObject("./PercentText")]
        private Text percentText;

        [SceneObject("./MoveButton")]
        private Button moveButton;

        [SceneObject("./RewardButton")]
        private Button rewardButton;

        [SceneObject("./RewardsGroup")]
        private Transform rewardsGroup;

        /// <summary>
        /// Set only by SetData; the "as" cast leaves it null for data that is not a
        /// DailyMissionItem, and UpdateData then does nothing.
        /// </summary>
        public DailyMissionItem Item { get; private set; }

        protected override void Awake()
        {
            base.Awake();

            rewardButton.onClick.AddListener(OnClickReward);
            moveButton.onClick.AddListener(OnClickMove);
        }

        /// <summary>
        /// Redraws from the stored item so a row that is shown again reflects its current counts.
        /// </summary>
        protected override void OnEnable()
        {
            UpdateData();
        }

        public override void SetData(IScrollItemData scrollData)
        {
            Item = scrollData as DailyMissionItem;
            UpdateData();
        }

        private void UpdateData()
        {
            // With no item or no reward row, the method returns before touching any text, so the
            // row keeps whatever it showed before.
            if (Item == null)
                return;

            RewardData rewardData = DB.RewardDataRepository.GetRewardData(Item.Data.RewardName);
            if (rewardData == null)
                return;

            TextTranslatorEx.SetTextTranslator(titleText, Item.Data.TitleKey, new object[0]);

            string descKey = DB.MissionObjectiveDataRepository.GetObjectiveDescKey(Item.Data.ObjectiveType);
            string targetDesc = DB.MissionTargetDataRepository.GetTargetDesc(Item.Data.ObjectiveType, Item.Data.ObjectiveTarget);
            string conditionDesc = DB.MissionTargetDataRepository.GetConditionDesc(Item.Data.ObjectiveType, Item.Data.ObjectiveCondition);

            // The description key is formatted with three arguments, in this order: the objective
            // count, the target text and the condition text.
            TextTranslatorEx.SetTextTranslator(contentText, descKey, new object[] { Item.Data.ObjectiveCount, targetDesc, conditionDesc });
            // The move button is shown only when the mission names a destination state other than
            // None.
            ComponentExtMethod.SetActive(moveButton, Item.Data.MoveTo != MVStateModule.State.None);

            // The float division is truncated and then capped at 100: 3 of 4 gives 75, 2 of 3
            // gives 66, and 7 of 5 gives 140, which becomes 100.
            int percent = (int)((float)Item.CurrentCount / (float)Item.Data.ObjectiveCount * 100f);
            percent = Mathf.Min(percent, 100);
            FontManager.CheckDefaultFont(percentText).text = string.Format("{0}%", percent);

            // The reward icons of a mission already marked done are drawn in gray.
            SetRewards(rewardData, !Item.IsDone);

            // The count text, such as "3/4", is written only while the goal is unmet. "Disable" is
            // set last, so it overrides both "Before" and "After" once the mission is done.
            if (Item.CurrentCount < Item.Data.ObjectiveCount)
            {
                statusSelector.Set("Before");
                FontManager.CheckDefaultFont(stateText).text = string.Format("{0}/{1}", Item.CurrentCount, Item.Data.ObjectiveCount);
            }
            else
            {
                statusSelector.Set("After");
            }

            if (Item.IsDone)
                statusSelector.Set("Disable");
        }

        /// <summary>
        /// Clears the old icons first so a reused row does not pile them up. Icons are added in a
        /// fixed order: gold, gem, exp, ticket, the MoneyType currency, then card or leader. Only
        /// BasicRewardType1 is checked, and RandomBox is shown with the "Card" state.
        /// </summary>
        private void SetRewards(RewardData data, bool enable)
        {
            TransformExtMethod.ClearChildren(rewardsGroup);

            SetReward("Gold", data.RewardGold, enable);
            SetReward("Gem", data.RewardGem, enable);
            SetReward("Exp", data.RewardExp, enable);
            SetReward("InstantCompleteTicket", data.RewardInstantCompleteTicket, enable);
            SetReward(data.MoneyType, data.RewardPoint, enable);

            if (data.BasicRewardType1 == "Card" || data.BasicRewardType1 == "RandomBox")
                SetReward("Card", data.BasicRewardCount1, enable);

            if (data.BasicRewardType1 == "Leader")
                SetReward("Leader", data.BasicRewardCount1, enable);
        }

        private void SetReward(string state, int count, bool enable)
        {
            // Zero or negative amounts produce no icon.
            if (count <= 0)
                return;

            GameObject rewardItem = Instantiate(rewardsItemPrefab.gameObject, rewardsGroup);
            rewardItem.transform.SetAsLastSibling();
            rewardItem.SetActive(true);

            rewardItem.GetComponent<UI.StateSelector.StateSelector_V3>().Set(state);

            // Every Text in the clone gets the amount, but only the first Text found gets the gray
            // or white color below.
            foreach (Text text in rewardItem.GetComponentsInChildren<Text>())
                FontManager.CheckDefaultFont(text).text = count.ToString();

            rewardItem.GetComponentInChildren<UIEffect>().UseGrayscale = !enable;
            rewardItem.GetComponentInChildren<Text>().color = !enable ? ColorEx.FromARGB("FF545E65") : Color.white;
        }

        private void OnClickReward()
        {
            // The click sound plays even when the guard below sends nothing.
            SoundModule.PlayUISound(UISound.Click, rewardButton.gameObject);

            if (Item == null || Item.IsDone)
                return;

            OpenMissionRewards message = new OpenMissionRewards();
            message.Name = Item.Data.Name;
            message.Dispatch(null);
        }

        private void OnClickMove()
        {
            // Sends the mission name only; the destination is resolved by whoever handles the
            // message.
            MoveToMissionObjective message = new MoveToMissionObjective();
            message.Name = Item.Data.Name;
            message.Dispatch(null);

            SoundModule.PlayUISound(UISound.Click, moveButton.gameObject);
        }
    }
}
