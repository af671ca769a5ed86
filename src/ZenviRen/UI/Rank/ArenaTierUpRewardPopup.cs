/*
 * Shows a scrollable list of PVP tier rewards and centres it on the player's current tier. Awake
 * makes the background and the confirm button both close the popup with a confirm sound, and it
 * sets up the scroll rect once. Initialize then opens the popup and builds one entry for each tier
 * that remains after the first is dropped, marking the entry whose name matches the given tier. It
 * hands the list to the scroll rect and moves the view to the marked entry.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Sound;
using Melvezo;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Rank
{
    using static ZenviRen.Data.DB;
    public class ArenaTierUpRewardPopup : BasePopup
    {
        #region SceneObjects
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;
        [SceneObject("./ScrollRect")]
        private MVScrollRect scrollRect;
        [SceneObject("./ConfirmButton")]
        private Button confirmButton;
        #endregion

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
            });

            confirmButton.onClick.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Confirm, confirmButton);
            });

            // Runs once, in Awake, before any Initialize call sends data through SetData.
            scrollRect.Init();
        }

        public void Initialize(string myTier)
        {
            Open();

            List<ArenaTierUpRewardData> scrollDatas = new List<ArenaTierUpRewardData>();
            var tierDatas = PVPTierDataRepository.GetAllValues();
            
            // 첫 티어는 보여주지 않음
            tierDatas.RemoveAt(0);
            
            foreach (var tierData in tierDatas)
            {
                scrollDatas.Add(new ArenaTierUpRewardData()
                {
                    TierData = tierData,
                    IsCurrent = (tierData.Name == myTier),
                });
            }

            // FindIndex returns the first marked entry, or -1 when myTier matches no tier name,
            // for example when it is null.
            int index = scrollDatas.FindIndex((scrollData) => scrollData.IsCurrent == true);

            scrollRect.SetData(scrollDatas);
            // Mathf.Max turns -1 into 0, so an unknown tier scrolls to the first shown entry.
            // Indices count within scrollDatas, which has already lost the first tier, so index 0
            // is the repository's second tier.
            scrollRect.MoveToItem(Mathf.Max(0, index), MVScrollRect.SnapPosition.Center, 0f);
        }
    }
}
