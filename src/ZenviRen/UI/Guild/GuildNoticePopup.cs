/*
 * Edits the guild notice in a popup. Show copies the current notice into the input field and opens
 * the popup. Confirm dispatches ChangeGuildNotice with the field's text, closes and plays the
 * confirm sound. A tap on the background closes with the cancel sound and sends nothing.
 */
using Melvezo;
using ZenviRen.Sound;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.UI.Guild.GuildMessage;

namespace ZenviRen.UI.Guild
{
    public class GuildNoticePopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger = null;
        [SceneObject("./InputField")]
        private InputField inputField = null;
        [SceneObject("./ConfirmButton")]
        private Button confirmButton = null;

        protected override void Awake()
        {
            base.Awake();

            confirmButton.onClick.AddListener(() =>
            {
                var reDispatchMsg = new ChangeGuildNotice();
                // The text is sent as typed, empty string included; GuildLevelUI shows the
                // EmptyNotice text for an empty notice.
                reDispatchMsg.Notice = inputField.text;

                reDispatchMsg.Dispatch();

                Close();

                SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject);
            });

            this.gameObject.SetActive(value: false);

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });
        }

        /// <summary>
        /// Show here resolves to the nested GuildNoticePopup.Show, not GuildLevelUI.Show, because
        /// the nested type is found first.
        /// </summary>
        [Handler]
        private void OnHandler(Show msg)
        {
            inputField.text = msg.Notice;
            Open();
        }

        public class Show : MessageBase
        {
            public string Notice;
        }
    }
}
