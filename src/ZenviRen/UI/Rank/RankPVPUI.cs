/*
 * Shows the player's PVP tier panel: the tier title and name, a background image, and a row of
 * trophy record slots filled up to the current count. Awake collects the slot selectors. It sets
 * the rank button to dispatch ShowRankingArenaInfoUI and the reward button to dispatch a modal
 * request carrying the stored tier name. It then hides the panel until an Initialize message
 * arrives, and that handler stores the tier name the reward button later sends.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using ZenviRen.Sound;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.UI.Rank
{
    public partial class RankPVPUI : MVUIPartBehaviour
    {
        [SerializeField] private ZenviRen.Localization.TextTranslator tierTitleText;
        public class ShowRankingArenaInfoUI : MessageBase
        {
        }
        
        public class Initialize : MessageBase
        {
            public string TierName;
            public int TierIndex;
            public string TierNameKey;
            public string BackgroundImage;
            public int CurrentTrophyCount;
            public int MaxTrophyCount;
        }

        #region SceneObjects
        [SceneObject("./Text_StageName")]
        private Text tierNameText;
        [SceneObject("./BackgroundImage")]
        private Image backgroundImage;
        [SceneObject("./RecordGroup")]
        private Transform recordGroup;
        [SceneObject("./Button_Rank")]
        private Button rankButton;
        [SceneObject("./Button_UpgradeRewards")]
        private Button tierUpRewardButton;
        #endregion
        
        private List<StateSelector_V3> recordList;
        private string tierName;
        
        protected override void Awake()
        {
            base.Awake();
            // The selectors are reversed from hierarchy order, so index 0 is the last one found
            // and the slots fill from that end.
            recordList = new List<StateSelector_V3>(recordGroup.GetComponentsInChildren<StateSelector_V3>());
            recordList.Reverse();

            rankButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(Sound.UISound.Click);
                new ShowRankingArenaInfoUI().Dispatch();
            });

            tierUpRewardButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(Sound.UISound.Click);
                new ModalModule.OpenArenaTierUpRewardPopup()
                {
                    // tierName stays null until the first Initialize message is handled, so an
                    // earlier click sends a null tier.
                    MyTier = tierName,
                }.Dispatch();
            });
            
            gameObject.SetActive(false);
        }

        [Handler]
        void Handler(Initialize msg)
        {
            gameObject.SetActive(true);
            for (int i = 0; i < recordList.Count; ++i)
            {
                if(recordList[i] == null)
                    continue;
                
                // Example: with five slots, MaxTrophyCount 3 and CurrentTrophyCount 1, slot 0 is
                // Active, slots 1 and 2 are Deactive, and slots 3 and 4 are hidden. A
                // MaxTrophyCount larger than the slot count shows every slot and ignores the rest.
                if (i < msg.MaxTrophyCount)
                {
                    recordList[i].SetActive(true);
                    recordList[i].Set(i >= msg.CurrentTrophyCount ? "Deactive" : "Active");
                }
                else
                {
                    recordList[i].SetActive(false);
                }
            }

            tierName = msg.TierName;
            // TierIndex is zero-based, so tier index 0 is shown as 1. The format argument is set
            // before ApplyTranslate so the refreshed text uses it.
            tierTitleText.SetStringFormatArgs(msg.TierIndex + 1);
            tierTitleText.ApplyTranslate();
                
            tierNameText.SetTextTranslator(msg.TierNameKey);

            // The sprite is loaded from the bundle path on every Initialize message.
            backgroundImage.sprite = BundleResources.Load<Sprite>(msg.BackgroundImage);
        }
    }
}
