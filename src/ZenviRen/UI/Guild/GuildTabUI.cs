/*
 * Shows the guild tab strip only while the player belongs to a guild, and keeps two tab red dots
 * in step with GuildModule.Guild_State. A tab switch is rebroadcast as a ChangeTab message and
 * refreshes the dots. A JoiningGuild message either opens the strip on Chat and hides guild
 * search, or hides the chat, info and level panels and this strip and shows search.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.Events;
using ZenviRen.UI.Tab;
using ZenviRen.ReddotIndicator;

namespace ZenviRen.UI.Guild
{
    public class GuildTabUI : MVUIPartBehaviour
    {
        [SerializeField] private GameObject inputBlock;
        [SceneObject("./TabUI")]
        private TabUI tabUI;
        [SceneObject("./TabUI/TabMenu_Skyblue40_#0")]
        private StatusSelector donateReddot;
        [SceneObject("./TabUI/TabMenu_Skyblue40_#1")]
        private StatusSelector joinRequestReddot;

        /// <summary>
        /// Values double as TabUI indices (Chat 0, Info 1, Level 2); the casts in Awake and
        /// OnJoinGuild depend on this order.
        /// </summary>
        public enum Tab
        {
            Chat,
            Info,
            Level
        }

        protected override void Awake()
        {
            base.Awake();
            tabUI.onValueChange.AddListener(index => {
                new GuildMessage.ChangeTab { Tab = (Tab)index }.Dispatch();
                UpdateReddot();
            });
            // Input stays blocked until the first JoiningGuild message, which lifts it on both
            // branches.
            inputBlock.SetActive(true);
        }

        [Handler]
        void OnJoinGuild(GuildMessage.JoiningGuild msg)
        {
            if (msg.IsJoin)
            {
                base.gameObject.SetActive(true);
                tabUI.ResetIndex();
                tabUI.SetIndex((int)Tab.Chat, true);
                new GuildSearchUI.Hide().Dispatch();
                UpdateReddot();
            }
            else
            {
                new GuildSearchUI.Show().Dispatch();
                new GuildChatUI.Hide().Dispatch();
                new GuildInfoUI.Hide().Dispatch();
                new GuildLevelUI.Hide().Dispatch();
                base.gameObject.SetActive(false);
            }

            inputBlock.SetActive(false);
        }

        [Handler]
        void OnHandler(GuildMessage.UpdateJoinRequestReddotUI msg)
        {
            UpdateReddot();
        }

        void UpdateReddot()
        {
            // Slot 0 of Guild_State drives the first tab's dot and slot 1 the second; true shows
            // NEW_MARK_ON.
            donateReddot.Set(GuildModule.Guild_State[0] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
            joinRequestReddot.Set(GuildModule.Guild_State[1] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
        }
    }
}
