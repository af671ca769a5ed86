/*
 * Shows the create-guild entry only to players who are not in a guild. It starts hidden, and each
 * JoiningGuild message sets it to the opposite of IsJoin. Its button plays a click sound and
 * dispatches a message that opens the create-guild popup.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI.Guild;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.UI.Guild
{
    public class GuildStartUI : MVUIPartBehaviour
    {
        [SceneObject("./CreateGuildButton")]
        Button createGuildButton;

        protected override void Awake()
        {
            base.Awake();

            createGuildButton.onClick.AddListener(() =>
            {
                SoundModule.PlayUISound(UISound.Click, createGuildButton.gameObject);

                new GuildMessage.Call_CreateGuildPopup().Dispatch();
            });

            gameObject.SetActive(false);
        }

        [Melvezo.Handler]
        private void OnJoinGuild(GuildMessage.JoiningGuild msg)
        {
            // Joining hides the entry and leaving shows it; until the first such message arrives
            // it stays hidden.
            gameObject.SetActive(!msg.IsJoin);
        }

        private void OnClickCreateGuildButton()
        {
            SoundModule.PlayUISound(UISound.Click, createGuildButton.gameObject);

            new GuildMessage.Call_CreateGuildPopup().Dispatch();
        }
    }
}
