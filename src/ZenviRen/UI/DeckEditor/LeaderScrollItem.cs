/*
 * Builds one row of the leader list and turns a click on it into a SelectLeader message. SetData
 * reads the leader's card data and sets the name, the skill text and the card view. It then sets
 * the selector to "Current" when the row's leader matches the static currentLeaderName, or to
 * "Default" otherwise. The list's owner must set that static name before rows are filled, because
 * every row reads it. A click dispatches the row's leader name and plays the click sound; the
 * receiver decides what the choice means.
 */
using DG.Tweening;
using Melvezo;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;
using ZenviRen.Data;
using EvtaRel.Data;
using ZenviRen.Sound;
using MVTCG.Network;
using EvtaRel;
using ZenviRen.Localization;

namespace ZenviRen.UI.DeckEditor
{
    using static ZenviRen.Data.DB;
    public class LeaderScrollItemData : IScrollItemData
    {
        public LeaderData LeaderData;
        public LeaderOffsetData OffsetData;
    }

    public class LeaderScrollItem : ScrollItem
    {
        /// <summary>
        /// Sent by OnClickButton and handled by LeaderSelectPopup.
        /// </summary>
        public class SelectLeader : MessageBase
        {
            public string LeaderName;
        }

        [SceneObject("./")]
        private Button button;
        [SceneObject("./CARD_Leader")]
        private CardViewLayout leader;
        [SceneObject("./Select")]
        private StatusSelector statusSelector;
        [SceneObject("./LeaderName")]
        private Text leaderNameText;
        [SceneObject("./SkillText")]
        private Text skillText;

        /// <summary>
        /// Static, so every row shares one value; it must be assigned before SetData, or the
        /// "Current" state marks the wrong row.
        /// </summary>
        public static string currentLeaderName;
        private LeaderScrollItemData scrollData;

        protected override void Awake()
        {
            base.Awake();
            button.onClick.AddListener(OnClickButton);
        }

        public override void SetData(IScrollItemData data)
        {
            // The 'as' cast yields null for any other data type, and the LeaderData accesses below
            // would then throw.
            var scrollData = data as LeaderScrollItemData;

            this.scrollData = scrollData;

            var leaderData = CardDataRepository.GetCardData(scrollData.LeaderData.Name);
            string cardName = leaderData.currentAliasKey;

            // The player character's row shows the server user name in place of the card's alias,
            // and falls back to the alias when that name is empty.
            if (LeaderDataRepository.IsPlayerCharacterName(scrollData.LeaderData.Name))
            {
                var serverData = GameSystem.FindModule<ServerDataModule>();
                if (!serverData.UserName.IsNullOrEmpty())
                {
                    // The user name is set as plain text through the font check rather than with
                    // SetTextTranslator.
                    FontManager.CheckDefaultFont(leaderNameText)
                        .text = serverData.UserName;
                }
                else
                {
                    leaderNameText.SetTextTranslator(cardName);
                }
            }
            else
            {
                leaderNameText.SetTextTranslator(cardName);
            }
            // The leader's trigger values are passed as arguments to the translated skill
            // description.
            var values = LeaderDataRepository.GetLeaderTriggerValue(scrollData.LeaderData.Name).ToArray();
            skillText.SetTextTranslator(scrollData.LeaderData.DescKey, values);

            this.leader.Set(leaderData, 1, 0);

            if (scrollData.LeaderData.Name == currentLeaderName)
            {
                this.statusSelector.Set("Current");
            }
            else
            {
                this.statusSelector.Set("Default");
            }
        }

        public string GetLeaderName()
        {
            // Returns an empty string before the first SetData.
            if (this.scrollData != null)
                return this.scrollData.LeaderData.Name;
            else
                return string.Empty;
        }

        private void OnClickButton()
        {
            // The name is sent even when this leader is already current; LeaderSelectPopup ignores
            // that case.
            var message = new SelectLeader { LeaderName = scrollData.LeaderData.Name };
            message.Dispatch();

            SoundModule.PlayUISound(UISound.Click, button.gameObject);
        }
    }
}
