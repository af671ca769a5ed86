/*
 * Shows one collection entry in a scrolling list: its name, owned-card count, completion
 * percentage, reward gauges and an expandable grid of card slots. SetData fills the texts and
 * gauges and creates one empty placeholder child under content for each card. While the item is
 * expanded, the scroll rect calls UpdateItem, which fills only placeholders near the viewport with
 * pooled slots and returns the rest to the pool. The toggle expands or collapses the item by
 * tweening its height and its parent's height, and stores the state in the data's Toggle so a
 * recycled item reopens the same way.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using Melvezo;

using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI.DeckEditor;
using MVTCG.Network;
using ZenviRen.ReddotIndicator;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    public class CollectionsScrollItem : ScrollItem
    {
        public class ToggleCollectionsPopupItem : MessageBase { }
        public class UpdateScrollItem : MessageBase { public string Name; }

        /// <summary>
        /// Read in UpdateReward to get the user's progress-reward row for this collection.
        /// </summary>
        [Injection] ServerDataModule serverData;
        [SceneObject("./CardAlbumListItem")] Toggle toggle;
        [SceneObject("./TeamText")] Text bookName;
        [SceneObject("./CardNumberText")] Text cardCountText;
        [SceneObject("./PercentText")] Text findPercentText;
        [SceneObject("./CardAlbumGaugeBar")] MVProgressBar progressBar;
        /// <summary>
        /// Lives on the same object as progressBar and switches its look between the full and
        /// not-full states.
        /// </summary>
        [SceneObject("./CardAlbumGaugeBar")] StatusSelector progressSelector;
        [SceneObject("./TeamInfoGroup")] LayoutGroup teamInfoGroup;
        [SceneObject("./TeamIntroductionText")] RectTransform descriptionRectTF;
        [SceneObject("./TeamIntroductionText")] Text descriptionText;
        /// <summary>
        /// Lives on the same object as toggle and shows the new-reward mark.
        /// </summary>
        [SceneObject("./CardAlbumListItem")] StatusSelector albumLiStatusSelector;
        [SceneObject("./CollectionGaugeGroup")] LayoutGroup gaugeGroup;

        [SceneObject("./Content")] Transform content;

        /// <summary>
        /// Height of the collapsed item, and the base that the expanded height is built on.
        /// </summary>
        [SerializeField] float minHeight;
        /// <summary>
        /// Column count used only to work out the expanded height, as card rows times slotHeight.
        /// </summary>
        [SerializeField] int slotColumn;
        [SerializeField] float slotHeight;
        [SerializeField] float openDuration;
        [SerializeField] float closeDuration;
        [SerializeField] Ease openEase;
        [SerializeField] Ease closeEase;

        RectTransform rectTF;
        RectTransform slotRectTF;

        CollectionsScrollData data;
        List<CollectionRewardItem> rewardList;
        List<CollectionsCardSlot> slotList;

        /// <summary>
        /// Total width shared by the visible reward gauges, split evenly in UpdateReward.
        /// </summary>
        readonly int TOTAL_GAUGE_WIDTH;
        /// <summary>
        /// False until UpdateItem has filled slots once for the current data, so the first pass
        /// after SetData always does a full InitializeSlot.
        /// </summary>
        bool initialize;
        /// <summary>
        /// Set while the toggle is changed from code, so OnChangeToggle skips the click sound.
        /// </summary>
        bool muteSound;

        readonly int MARGIN;

        protected override void Awake()
        {
            base.Awake();

            rectTF = transform as RectTransform;

            // Gauges are used by index in hierarchy order, so the gauge group's child order
            // decides which gauge shows which reward.
            rewardList = new List<CollectionRewardItem>(gaugeGroup.GetComponentsInChildren<CollectionRewardItem>());

            slotList = new List<CollectionsCardSlot>();

            toggle.onValueChanged.AddListener(OnChangeToggle);
        }

        protected override void OnDisable()
        {
            // Hands every live slot back to the pool before the placeholders are cleared, so no
            // slot is lost with its parent.
            if (slotList != null) {
                CollectionsCardSlotPool.Instance.Despawn(slotList);
                slotList.Clear();
            }

            content.ClearChildren();

            initialize = false;
            // With data cleared, OnHandler ignores update messages until SetData runs again.
            data = null;

            base.OnDisable();
        }

        #region IScrollItem

        [Handler]
        void OnHandler (UpdateScrollItem msg)
        {
            // Only the item showing the named collection refreshes its rewards.
            if (data != null && data.Name == msg.Name)
            {
                UpdateReward();   
            }
        }

        public override void SetData(IScrollItemData scrollData)
        {
            data = scrollData as CollectionsScrollData;

            // The parent is resized together with this item in ChangeToggle, so the scroll list
            // makes room for the expanded grid.
            slotRectTF = transform.parent as RectTransform;
            rectTF.anchoredPosition = Vector2.zero;

            bookName.SetTextTranslator(data.DisplayNameKey);
            // Falls back to the raw collection name when the translation key gives no text.
            if (bookName.text.IsNullOrEmpty())
                bookName.CheckDefaultFont().text = data.Name;
            
            cardCountText.CheckDefaultFont().text = string.Format("{0}/{1}", data.HaveCardNameList.Count, data.CardDataList.Count);

            descriptionText.SetTextTranslator(data.TeamDescriptionKey);

            // An empty card list gives 0 and avoids a division by zero. For example, 7 owned of 20
            // gives 0.35, shown as "35%" with the "IsNotFull" state.
            float percentProgress = data.CardDataList.Count <= 0 ? 0 : (float)data.HaveCardNameList.Count / (float)data.CardDataList.Count;
            findPercentText.CheckDefaultFont().text = string.Format("{0}%", (int)(percentProgress * 100));
            progressBar.Value = percentProgress;
            progressSelector.Set(progressBar.Value != 1 ? "IsNotFull" : "IsFull");

            UpdateReward();

            // One empty placeholder per card, named by its index. AddSlot and RemoveSlot find a
            // card's slot through the child at that same index.
            for (int i = 0; i < data.CardDataList.Count; ++i) {
                var newGo = new GameObject(i.ToString(), typeof(RectTransform));
                newGo.transform.SetParent(content);
                newGo.transform.localPosition = Vector3.zero;
                newGo.transform.localScale = Vector3.one;
                (newGo.transform as RectTransform).pivot = Vector3.zero;
            }

            // Forces the next UpdateItem to rebuild the visible slots for the new data.
            initialize = false;
            muteSound = true;

            // Setting isOn fires OnChangeToggle only if the value changes, which starts a tween.
            // The direct ChangeToggle call after it then kills that tween and applies the height
            // at once, and muteSound keeps the click silent.
            toggle.isOn = data.Toggle;
            ChangeToggle(data.Toggle);

            muteSound = false;
        }
        public override void UpdateItem(MVScrollRect.ScrollUpdateData updateData)
        {
            if (data == null) return;

            // A collapsed item has no visible grid, so no slots are managed.
            if (!toggle.isOn)
                return;

            var contentRectTF = content as RectTransform;
            Rect contentRec = contentRectTF.rect;

            // Adds the local positions of content and its next four ancestors to get content's
            // offset in the scrolled space, starting half a viewport higher.
            var parent = content;
            contentRec.x = parent.localPosition.x;
            contentRec.y = parent.localPosition.y - updateData.ScrollRect.viewport.rect.height * 0.5f;

            for (int i = 0; i < 4; ++i) {
                parent = parent.parent;
                contentRec.x += parent.localPosition.x;
                contentRec.y += parent.localPosition.y;
            }

            // Rows are 160 units high with five cards each. One extra row is kept above the view.
            // For example, y = 480 with an 800-high viewport and 40 cards gives startRow 2 and
            // endRow min(8, 8) = 8.
            int startRow = (int)Mathf.Max(0, contentRec.y / 160f - 1);
            int endRow = (int)Mathf.Min((contentRec.y + updateData.ScrollRect.viewport.rect.height) / 160f, content.childCount / 5);

            if (!initialize) {
                initialize = true;
                InitializeSlot(startRow, endRow);
            } else {
                // With five rows or fewer (under 30 cards), a full rebuild is cheap, so it runs on
                // every update. Longer grids only change the rows near the edges, in the direction
                // of the scroll velocity.
                if (content.childCount / 5 <= 5) {
                    InitializeSlot(startRow, endRow);
                } else {
                    UpdateSlot(startRow, endRow, updateData.ScrollRect.velocity.y > 0);
                }
            }
        }

        /// <summary>
        /// Clears rows before startRow, fills rows startRow through endRow where no slot exists
        /// yet, and clears everything after. In the example above this clears children 0 to 9 and
        /// fills 10 to 39.
        /// </summary>
        void InitializeSlot(int startRow, int endRow)
        {
            int i = 0;
            for (; i < startRow * 5; ++i) {
                if (i >= content.childCount) break;
                RemoveSlot(i);
            }

            int j = startRow * 5;
            for (; j < (endRow + 1) * 5; ++j) {
                if (j < 0 || j >= content.childCount) break;
                if (content.GetChild(j).childCount > 0)
                    continue;

                AddSlot(j);
            }

            for (int k = (endRow + 1) * 5; k < content.childCount; ++k) {
                if (k < 0) break;
                RemoveSlot(k);
            }
        }

        /// <summary>
        /// When up is true, drops the row two above startRow and fills rows endRow-1 to endRow+2.
        /// Otherwise it drops rows endRow+1 and endRow+2 and fills from three rows above startRow
        /// down to startRow. A negative or out-of-range index ends each loop at once.
        /// </summary>
        void UpdateSlot(int startRow, int endRow, bool up)
        {
            if (up) {
                // Near the top the first index is negative, so this loop stops immediately and
                // removes nothing.
                int k = (startRow - 2) * 5;
                for (; k < (startRow - 1) * 5; ++k) {
                    if (k < 0 || k >= content.childCount) break;
                    RemoveSlot(k);
                }

                int j = (endRow - 1) * 5;
                for (; j < (endRow + 3) * 5; ++j) {
                    if (j < 0 || j >= content.childCount) break;
                    if (content.GetChild(j).childCount > 0)
                        continue;

                    AddSlot(j);
                }
            } else {
                for (int i = (endRow + 1) * 5; i < (endRow + 3) * 5; ++i) {
                    if (i < 0 || i >= content.childCount) break;
                    RemoveSlot(i);
                }

                int j = Mathf.Max(0, (startRow - 3) * 5);
                for (; j < (startRow + 1) * 5; ++j) {
                    if (j < 0 || j >= content.childCount) break;
                    if (content.GetChild(j).childCount > 0)
                        continue;

                    AddSlot(j);
                }
            }
        }

        /// <summary>
        /// Index must be a valid placeholder index and must match the card's position in
        /// CardDataList.
        /// </summary>
        void AddSlot(int index)
        {
            var newSlot = CollectionsCardSlotPool.Instance.Spawn();
            newSlot.transform.SetParent(content.GetChild(index));
            newSlot.transform.localPosition = Vector3.zero;
            newSlot.transform.localScale = Vector3.one;
            (newSlot.transform as RectTransform).anchoredPosition = Vector2.zero;
            newSlot.SetActive(true);

            var name = data.CardDataList[index].name;
            bool haveCard = data.HaveCardNameList.Contains(name);
            // Cards that are neither found nor owned get null, so the slot shows no card details.
            if (data.FindCardNameList.Contains(name) || haveCard) {
                newSlot.SetData(data.CardDataList[index], haveCard);
            } else {
                newSlot.SetData(null, haveCard);
            }
            // Kept in slotList so OnDisable and a collapse can return all slots to the pool at
            // once.
            slotList.Add(newSlot);
        }

        void RemoveSlot(int index)
        {
            // Repeats until no active slot is left under the placeholder, because
            // GetComponentInChildren without arguments skips inactive objects.
            CollectionsCardSlot deleteSlot = content.GetChild(index).GetComponentInChildren<CollectionsCardSlot>();
            while (deleteSlot != null) {
                CollectionsCardSlotPool.Instance.Despawn(deleteSlot); 
                slotList.Remove(deleteSlot);

                deleteSlot = content.GetChild(index).GetComponentInChildren<CollectionsCardSlot>();
            }
        }

        void UpdateReward()
        {
            // Collections with no rewards hide the gauges and the new-reward mark.
            if (data.Rewards == null) {
                albumLiStatusSelector.Set(ReddotIndicatorModule.NEW_MARK_OFF);
                gaugeGroup.SetActive(false);
                return;
            }

            gaugeGroup.SetActive(true);

            // A missing period means the whole max is a single step. For example, max 30 and
            // period 10 give 3 steps, and since the remainder is 0 the count drops to 2
            // intermediate gauges (rewards 10 and 20), with the complete gauge at 30. Max 25 and
            // period 10 keep 2 intermediate gauges, and the final one spans 20 to 25.
            int max = data.Rewards.max, period = data.Rewards.period ?? data.Rewards.max;
            int gaugeCount = max / period;
            int currentCompleteCount = data.HaveCardNameList.Count;

            // Caps the count so the complete gauge still fits in rewardList. For example, 2 gauges
            // with max 25 and period 10 leave 1 intermediate gauge.
            if (gaugeCount > rewardList.Count || (gaugeCount == rewardList.Count && max % period != 0)) {
                gaugeCount = rewardList.Count - 1;
            }
            if (max % period == 0) {
                gaugeCount -= 1;
            }

            foreach(var reward in rewardList) {
                reward.SetActive(false);
            }

            var progressRewardRow = serverData.User.ProgressRewardRow.ReadByKey(data.Name);

            var currentReward = false;
            var rewardId = 0;
            int i = 0;
            for (; i < gaugeCount; ++i) {
                rewardId = (i + 1) * period;
                var subCompleteCount = Mathf.Max(currentCompleteCount - i * period, 0);
                var percentProgress = (float)subCompleteCount / (float)period;
                var rewardState = CollectionRewardItem.RewardState.Locked;

                if (progressRewardRow != null) {
                    // Rewards below the last claimed one plus one period count as received. For
                    // example, lastReward 10 with period 10 marks reward 10 received and leaves 20
                    // claimable once its step is full.
                    var lastReward = progressRewardRow.lastReward + period;
                    if (rewardId < lastReward) {
                        rewardState = CollectionRewardItem.RewardState.Received;
                    } else if (rewardId >= lastReward) {
                        // Only the first full, unclaimed gauge becomes Current, which
                        // currentReward enforces across this loop and the complete gauge.
                        if (percentProgress >= 1f && !currentReward) {
                            rewardState = CollectionRewardItem.RewardState.Current;
                            currentReward = true;
                        }
                    }
                } else {
                    // With no progress row yet, only the first gauge can be Current.
                    if (i == 0 && percentProgress >= 1f && !currentReward) {                        
                        rewardState = CollectionRewardItem.RewardState.Current;
                        currentReward = true;
                    }
                }
                rewardList[i].SetActive(true);          
                var rewardDataIntermediate = RewardDataRepository.GetRewardData(data.Name + "_Repeat");
                rewardList[i].SetData(data.Name, rewardDataIntermediate, rewardId, percentProgress, rewardState, data.RewardImage);
            }

            i = gaugeCount;
            rewardId = data.Rewards.max;
            var rewardDataMax = RewardDataRepository.GetRewardData(data.Name + "_Complete");

            var completeRewardState = CollectionRewardItem.RewardState.Locked;
            // The complete gauge measures progress over the last span only. For example, 27 owned
            // with max 30 and index 2 at period 10 gives 7/10 = 0.7.
            var calculPercentProgress = Mathf.Max(currentCompleteCount - i * period, 0);
            var calculPercentProgressGauge = (float)calculPercentProgress / ((float)data.Rewards.max - (float)(i * period));
            var collectionModule = GameSystem.FindModule<CollectionModule>();
            if (progressRewardRow != null) {
                // Counts as received only when the max has been claimed and CollectionModule
                // reports nothing more to acquire.
                if (progressRewardRow.lastReward >= data.Rewards.max && !collectionModule.IsAcquirable(progressRewardRow, data.Rewards, currentCompleteCount)) {
                    completeRewardState = CollectionRewardItem.RewardState.Received;
                } else {
                    if (rewardId >= data.Rewards.max && calculPercentProgressGauge >= 1f && !currentReward) {
                        completeRewardState = CollectionRewardItem.RewardState.Current;
                        currentReward = true;
                    }
                }
            } else if (calculPercentProgressGauge >= 1f && !currentReward) {
                completeRewardState = CollectionRewardItem.RewardState.Current;
                currentReward = true;
            }
            
            rewardList[i].SetActive(true);
            rewardList[i].SetData(data.Name, rewardDataMax, rewardId, calculPercentProgressGauge, completeRewardState, data.RewardImage);

            // Splits the total width over all shown gauges, intermediate plus complete, with 5
            // added to each.
            float rewardGaugeWidth = (float)TOTAL_GAUGE_WIDTH / (float)(gaugeCount + 1) + 5f;
            for (int j = 0; j < rewardList.Count; j++) {
                rewardList[j].SetGaugeMaxWidth(rewardGaugeWidth);
            }

            // The new-reward mark is on whenever any gauge ended up Current.
            string reddotSpriteName = currentReward ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF;
            albumLiStatusSelector.Set(reddotSpriteName);
        }
        
        /// <summary>
        /// Syncs the toggle to the stored state without a click sound. If the value changes, the
        /// listener still animates and dispatches ToggleCollectionsPopupItem.
        /// </summary>
        public void UpdateToggle()
        {
            muteSound = true;
            toggle.isOn = data.Toggle;
            muteSound = false;
        }

        void ChangeToggle(bool isOn, float? duration = null)
        {
            // Kills any running open or close tween for this item, keyed by its transform's hash,
            // so two tweens never fight over the sizes.
            ActiveTweenPool.Instance.Kill(transform.GetHashCode());

            // The layout group stays off while sizes change and is turned back on once the final
            // height is set.
            teamInfoGroup.enabled = false;

            data.Toggle = isOn;

            if (isOn) {
                float descriptionHeight = descriptionRectTF.rect.height;
                // Card rows times slot height. For example, 12 cards with slotColumn 5 give 3
                // rows.
                float cardCountHeight = Mathf.CeilToInt((float)data.CardDataList.Count / (float)slotColumn) * slotHeight;

                float height = minHeight + descriptionHeight + cardCountHeight + MARGIN;

                // An inactive gauge group takes no space, so its height is removed from the total.
                if (!gaugeGroup.IsActive()) {
                    height = height - gaugeGroup.GetComponent<RectTransform>().rect.height;
                }

                if (duration != null) {
                    Sequence seq = DOTween.Sequence(); 
                    seq.Join(DOTween.To(() => rectTF.sizeDelta, v2 => rectTF.sizeDelta = v2, rectTF.sizeDelta.OverrideY(height), (float)duration).SetEase(openEase));
                    seq.Join(DOTween.To(() => slotRectTF.sizeDelta, v2 => slotRectTF.sizeDelta = v2, slotRectTF.sizeDelta.OverrideY(height), (float)duration).SetEase(openEase));

                    // Sets the exact end height in case the tween is cut short, then restores the
                    // layout.
                    seq.OnComplete(() => 
                    {
                        rectTF.sizeDelta = rectTF.sizeDelta.OverrideY(height);
                        slotRectTF.sizeDelta = slotRectTF.sizeDelta.OverrideY(height);

                        teamInfoGroup.enabled = true;
                    });
                    ActiveTweenPool.Instance.Add(transform.GetHashCode(), seq);
                } else {
                    rectTF.sizeDelta = rectTF.sizeDelta.OverrideY(height);
                    slotRectTF.sizeDelta = slotRectTF.sizeDelta.OverrideY(height);

                    teamInfoGroup.enabled = true;
                }
            } else {
                if (duration != null) {
                    Sequence seq = DOTween.Sequence(); 
                    seq.Join(DOTween.To(() => rectTF.sizeDelta, v2 => rectTF.sizeDelta = v2, rectTF.sizeDelta.OverrideY(minHeight), (float)duration).SetEase(closeEase));
                    seq.Join(DOTween.To(() => slotRectTF.sizeDelta, v2 => slotRectTF.sizeDelta = v2, slotRectTF.sizeDelta.OverrideY(minHeight), (float)duration).SetEase(closeEase));

                    seq.OnComplete(() => 
                    {
                        rectTF.sizeDelta = rectTF.sizeDelta.OverrideY(minHeight);
                        slotRectTF.sizeDelta = slotRectTF.sizeDelta.OverrideY(minHeight);

                        teamInfoGroup.enabled = true;
                    });
                    ActiveTweenPool.Instance.Add(transform.GetHashCode(), seq);
                } else {
                    rectTF.sizeDelta = rectTF.sizeDelta.OverrideY(minHeight);
                    slotRectTF.sizeDelta = slotRectTF.sizeDelta.OverrideY(minHeight);

                    teamInfoGroup.enabled = true;
            
                    // Only the immediate close path returns the slots to the pool here. The
                    // tweened close keeps them.
                    if (slotList != null) {
                        CollectionsCardSlotPool.Instance.Despawn(slotList);
                        slotList.Clear();
                    }
                }
            }
        }

        #endregion

        #region Event Handler

        void OnChangeToggle(bool isOn)
        {
            // Opening and closing use their own durations, so every user toggle animates.
            ChangeToggle(isOn, isOn ? openDuration : closeDuration);

            if (!muteSound) {
                SoundModule.PlayUISound(UISound.Click, toggle.gameObject);
            }

            // Sent on every toggle change, including ones from UpdateToggle or SetData.
            new ToggleCollectionsPopupItem().Dispatch();
        }
        
        #endregion
    }
}
