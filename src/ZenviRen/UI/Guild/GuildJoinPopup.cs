/*
 * Lets the player apply to join a guild with an optional introduction. Show stores the guild, puts
 * the guild name into the translated title, clears the input and opens the popup. Confirm
 * dispatches an apply message with the stored guild and the introduction text, then closes. A
 * background tap closes the popup with the cancel sound.
 */
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildJoinPopup : BasePopup
    {
        [SerializeField] private TextTranslator titleText;
        public class Show : MessageBase
        {
            public GuildBasicData GuildBasicData;
        }

        [SceneObject("./")]
        CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./InputField")]
        InputField inputField;

        [SceneObject("./Placeholder")]
        Text placeHolder;

        [SceneObject("./ConfirmButton")]
        Button confirmButton;

        GuildBasicData guildBasicData = null;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });

            confirmButton.onClick.AddListener(OnClickConfirm);

            gameObject.SetActive(false);
        }

        [Handler]
        IEnumerator OnHandler(Show msg)
        {
            // The handler is a coroutine. It activates the popup at zero alpha, waits one frame,
            // fills the contents, and then restores alpha before Open.
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);

            yield return null;

            // The guild is kept for OnClickConfirm, which sends it with the application. It is
            // null until the first Show.
            guildBasicData = msg.GuildBasicData;

            // The guild name is a format argument for the translated title, and ApplyTranslate
            // renders the title with it.
            titleText.SetStringFormatArgs(msg.GuildBasicData.GuildName);
            titleText.ApplyTranslate();

            // Clearing the input keeps text from an earlier application out of this one.
            inputField.text = string.Empty;

            canvasGroup.alpha = 1;
            Open();
        }

        private void OnClickCancel()
        {
            Close();

            SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
        }

        private void OnClickConfirm()
        {
            SoundModule.PlayUISound(UISound.Confirm, confirmButton.gameObject);

            var evt = new GuildMessage.ApplyGuild();
            evt.GuildBasicData = this.guildBasicData;
            // If the input is empty, the placeholder's current text is sent as the introduction
            // instead.
            evt.IntroduceText = !inputField.text.IsNullOrEmpty() ? inputField.text : placeHolder.text;
            evt.Dispatch();

            Close();
        }
    }
}
