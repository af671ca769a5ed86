/*
 * A clickable reward slot. SetData stores the reward, draws its icon and amount, and switches the
 * visual state to the RewardState name. A click runs the data's OnRequestReward callback and plays
 * the confirm sound, then ignores further clicks until SetData is called again.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.StateSelector;
using Melvezo;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class RewardButton : MVUIPartBehaviour
    {
        public enum RewardState
        {
            Received,
            Current,
            Locked
        }

        public class Data
        {
            public string RewardType;
            public string RewardName;
            public int RewardCount;
            public string RewardImage;
            public RewardState RewardState;
            public Action OnRequestReward;
        }

        [SceneObject("./")]
        private StateSelector_V3 rewardSelector;

        [SceneObject("./Background")]
        private Button rewardButton;

        [SceneObject("./RewardIcon")]
        private RewardIcon rewardIcon;

        [SceneObject("./Text_Amount")]
        private Text amountText;

        /// <summary>
        /// Set on the first click and cleared only by SetData, so each SetData call allows one
        /// reward request.
        /// </summary>
        private bool isLoading = false;

        private Data data;

        protected override void Awake()
        {
            base.Awake();
            this.rewardButton.onClick.AddListener(() =>
            {
                if (this.isLoading)
                    return;
                this.isLoading = true;
                // Null-conditional call: with no callback, the click still locks the button and
                // plays the sound.
                this.data.OnRequestReward?.Invoke();
                SoundModule.PlayUISound(UISound.Confirm, this.rewardButton);
            });
        }

        public void SetData(Data data)
        {
            this.data = data;
            this.rewardIcon.SetData(data.RewardType, data.RewardName, data.RewardImage);
            this.amountText.CheckDefaultFont().text = data.RewardCount.ToString();

            this.isLoading = false;
            // State names are the enum names: Received, Current or Locked.
            this.rewardSelector.Set(data.RewardState.ToString());
        }
    }
}
