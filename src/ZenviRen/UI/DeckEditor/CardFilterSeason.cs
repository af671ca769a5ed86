/*
 * Drives a deck editor season filter: a hidden template toggle is cloned once for each season-card
 * collection entry. GetFilter packs the on/off states of toggleList into an int bitmask, and
 * SetFilter restores them from one. A separate select-type toggle shows whether every toggle is
 * on, and clicking it switches them all. Both handlers and both setters share
 * isStopOnValueChanged, so changes made by code neither re-enter the handlers nor play click
 * sounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.DeckEditor
{
    using static ZenviRen.Data.DB;
    using CollectionData = ZenviRen.Data.CollectionData;
    public class CardFilterSeason : CardFilterGroup
    {
        [SceneObject("./ToggleItem_Sample")]
        private Toggle toggleItemSample;

        [SceneObject("./ToggleGroup")]
        private ToggleGroup      toggleGroup;
        [SceneObject("./ToggleSelectType")]
        private Toggle           toggleSelectType;
        /// <summary>
        /// Set while code assigns isOn, because each assignment raises onValueChanged; without it
        /// the two handlers would trigger each other and play extra clicks.
        /// </summary>
        private bool             isStopOnValueChanged;
        public override FilterType FilterType => FilterType.Season;
        /// <summary>
        /// True when no toggle in toggleList is off, which includes an empty list.
        /// </summary>
        public override bool       IsAllOn    => toggleList.FindAll(x => !x.isOn).Count == 0;

        protected override void Awake()
        {
            base.Awake();
            // The select-type and template toggles are taken out of toggleList so they neither get
            // a bit in GetFilter nor count toward IsAllOn.
            toggleList.Remove(toggleSelectType);

          #region 최초 셌팅은 여기서만
            toggleList.Remove(toggleItemSample);
            toggleItemSample.SetActive(false);

            toggleSelectType.onValueChanged.RemoveAllListeners();
            toggleSelectType.onValueChanged.AddListener(OnValueChangedSelectType);
            #endregion
        }

        protected override void CreateToggles()
        {
            IEnumerable<CollectionData> items = CollectionDataRepository.CollectionDictionary.Values.Where(x => x.Type == CollectionType.SeasonCard);
     
            foreach (var item in items)
            {
                var toggle = Instantiate(toggleItemSample, toggleGroup.transform);
                toggle.SetActive(true);
                toggle.onValueChanged.AddListener(OnValueChangedAbility);
                var displayNameKey = item.DisplayNameKey;
                // When no translation exists, the raw key is shown instead.
                if(LocalizationDataRepository.Contains(displayNameKey))
                    toggle.transform.FindChildByName<Text>("Text_Type").text = LocalizationDataRepository.TranslateText(displayNameKey);
                else
                    toggle.transform.FindChildByName<Text>("Text_Type").text = displayNameKey;
            }
        }
        
        public override void Initialize()
        {
            isStopOnValueChanged = true;
            toggleList.ForEach(x => x.isOn = true);
            toggleSelectType.isOn = true;
            isStopOnValueChanged = false;
        }

        public override int GetFilter()
        {
            int filter = 0;

            // Bit i matches toggleList index i; for example, with only toggles 0 and 2 on the
            // result is 1 + 4 = 5.
            for (int i = 0; i < toggleList.Count; i++)
                if (toggleList[i].isOn)
                    filter |= 1 << i;

            return filter;
        }

        public override void SetFilter(int filter)
        {
            // A zero mask leaves the current toggles unchanged rather than turning them all off.
            if (filter == 0)
                return;

            isStopOnValueChanged = true;
            for (int i = 0; i < toggleList.Count; i++)
                toggleList[i].isOn = ((filter & (1 << i)) > 0);
            toggleSelectType.isOn = IsAllOn;
            isStopOnValueChanged = false;
        }

        private void OnValueChangedSelectType(bool value)
        {
            if (isStopOnValueChanged)
                return;

            SoundModule.PlayUISound(UISound.Click);

            // 함수 내부에서 value 값을 바꾸는 로직이 있으므로 함수 시작 전에 이벤트 정지.
            isStopOnValueChanged = true;
            if (value)
                toggleList.ForEach(x => x.isOn = true);
            else
            {
                toggleList.ForEach(x => x.isOn = false);
                // Switching select-type off still leaves the first toggle on, so the filter is
                // never empty; this needs at least one toggle in toggleList.
                toggleList[0].isOn            = true;
            }
            isStopOnValueChanged = false;
        }

        private void OnValueChangedAbility(bool value)
        {
            if(isStopOnValueChanged)
                return;
            
            SoundModule.PlayUISound(UISound.Click);

            isStopOnValueChanged   = true;
            // Any single change re-syncs select-type, which turns on only when every toggle is on.
            toggleSelectType.isOn  = IsAllOn;
            isStopOnValueChanged   = false;
        }
    }
}
