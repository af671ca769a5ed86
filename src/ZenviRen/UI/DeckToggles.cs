/*
 * Manages the deck selection toggles. The deck toggles under the right-hand group come first,
 * numbered by sibling index; index 5 stands for the mode toggle and 6 for the recent toggle. A
 * toggle turning on sets currentDeckIndex and dispatches SelectDeckCall, with leader voice and a
 * click sound unless muteSound is set. InitDeckToggle resets the labels and which toggles may be
 * used, and SetDeckToggleIndex selects one from code. DeckToggleInit runs in Awake before either
 * handler because both rely on its listeners and the toggles list.
 */
using EvtaRel.Duel;
using Melvezo;
using ZenviRen.Localization;
using ZenviRen.Sound;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    public class DeckToggles : MVUIPartBehaviour
    {
        public class InitDeckToggle : MessageBase
        {
            public DuelParameter.DuelType DuelType;
            public int DeckCount;
            public bool EnableRecent;
            public bool EnableMode;
        }

        public class SetDeckToggleIndex : MessageBase
        {
            public int Index;
            public bool MuteSound;
        }

        public class SelectDeckCall : MessageBase
        {
            public int Index;
            public bool PlayLeaderVoice;
        }

        [SceneObject("./DeckToggle_Mode/Text")]
        Text modeToggleText;

        [SceneObject("./DeckToggle_Recent/Text")]
        Text recentToggleText;

        [SceneObject("./DeckToggleGroup_Right")]
        Transform deckToggleGroup;

        [SceneObject("./DeckToggle_Mode")]
        Toggle modeToggle;

        [SceneObject("./DeckToggle_Recent")]
        Toggle recentToggle;

        /// <summary>
        /// A toggle event that reports the index already held here is ignored.
        /// </summary>
        int currentDeckIndex;
        /// <summary>
        /// While true, selections dispatch SelectDeckCall without leader voice and play no click
        /// sound.
        /// </summary>
        bool muteSound;
        List<Toggle> toggles;

        protected override void Awake()
        {
            base.Awake();

            DeckToggleInit();
        }

        [Handler]
        void Handler(InitDeckToggle msg)
        {
            // Muted while the toggles are reset, so any value-change events fired here stay
            // silent.
            muteSound = true;

            var duelType = msg.DuelType;
            modeToggleText.SetTextTranslator(string.Format("Text/DuelTypeNameUpper/{0}", duelType.ToString()));
            recentToggleText.SetTextTranslator("Text/DeckToggles/Recent");

            var deckToggles = deckToggleGroup.GetComponentsInChildren<Toggle>();

            foreach (var deckToggle in deckToggles)
            {
                var index = deckToggle.transform.GetSiblingIndex();
                // Only the first DeckCount deck toggles can be picked. With DeckCount 3, siblings
                // 0 to 2 are interactable and 3 and up are not.
                deckToggle.interactable = index < msg.DeckCount;
                deckToggle.isOn = false;
            }

            modeToggle.interactable = msg.EnableMode;
            recentToggle.interactable = msg.EnableRecent;

            muteSound = false;
        }

        [Handler]
        void Handler(SetDeckToggleIndex msg)
        {
            muteSound = msg.MuteSound;

            // When the mode toggle is usable, the mode selection (5) replaces the requested index.
            if (!modeToggle.interactable)
                currentDeckIndex = msg.Index;
            else
                currentDeckIndex = 5;

            // currentDeckIndex is already set, so the toggle's listener sees the same index and
            // returns. The call below is what dispatches SelectDeckCall, with PlayLeaderVoice left
            // false.
            toggles[currentDeckIndex].isOn = true;

            var call = new SelectDeckCall();
            call.Index = currentDeckIndex;
            call.Dispatch();

            muteSound = false;
        }

        void DeckToggleInit()
        {
            var deckToggleGroups = deckToggleGroup.GetComponentsInChildren<Toggle>();

            foreach (var deckToggle in deckToggleGroups)
            {
                deckToggle.onValueChanged.AddListener((isOn) =>
                {
                    // This index must match the toggle's position in toggles, which relies on each
                    // toggle being a direct child of the group in hierarchy order.
                    var index = deckToggle.transform.GetSiblingIndex();

                    if (!isOn)
                        return;

                    if (currentDeckIndex == index)
                        return;

                    currentDeckIndex = index;

                    var call = new SelectDeckCall();
                    call.Index = currentDeckIndex;
                    call.PlayLeaderVoice = !muteSound;
                    call.Dispatch();

                    if (!muteSound)
                        SoundModule.PlayUISound(UISound.CheckboxUp, deckToggle.gameObject);
                });
            }

            toggles = new List<Toggle>();

            //노멀덱 0-4
            toggles.AddRange(deckToggleGroups);

            //대전 모드
            modeToggle.onValueChanged.AddListener(ModeToggleValueChanged);
            toggles.Add(modeToggle);

            //최근 전장
            recentToggle.onValueChanged.AddListener(RecentToggleValueChanged);
            toggles.Add(recentToggle);
        }

        void ModeToggleValueChanged(bool isOn)
        {
            if (!isOn) return;
            if (currentDeckIndex == 5) return;

            currentDeckIndex = 5;

            var call = new SelectDeckCall();
            call.Index = currentDeckIndex;
            call.PlayLeaderVoice = !muteSound;
            call.Dispatch();

            if (!muteSound)
                SoundModule.PlayUISound(UISound.CheckboxUp, modeToggle.gameObject);
        }

        void RecentToggleValueChanged(bool isOn)
        {
            if (!isOn) return;
            if (currentDeckIndex == 6) return;

            currentDeckIndex = 6;

            var call = new SelectDeckCall();
            call.Index = currentDeckIndex;
            call.PlayLeaderVoice = !muteSound;
            call.Dispatch();

            if (!muteSound)
                SoundModule.PlayUISound(UISound.CheckboxUp, recentToggle.gameObject);
        }
    }
}
