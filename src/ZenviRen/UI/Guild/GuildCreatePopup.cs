/*
 * Shows the guild creation popup, displays the creation cost and sends a create-guild request
 * built from the option panel. Awake reads the cost and wires the buttons. The Show message
 * reveals the popup, and a successful create reply closes it.
 */
using System.Collections;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

using ZenviRen.Localization;
using ZenviRen.Data;
using ZenviRen.Sound;

namespace ZenviRen.UI.Guild
{
    using static ZenviRen.Data.DB;
    public class GuildCreatePopup : BasePopup
    {

        [SceneObject("./")]
        CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger;

        [SceneObject("./ContentsGroup")]
        GuildOptionUI guildOption;

        [SceneObject("./InputField")]
        InputField inputField;

        [SceneObject("./CreateGuildButton")]
        Button createGuildButton;

        [SceneObject("./CreateGuildButton/CostText")]
        Text createGuildCostText;

        /// <summary>
        /// Creation cost in gold; stays 5000 unless Awake finds the server constant
        /// GuildCreationCost.
        /// </summary>
        int needGold = 5000;

        protected override void Awake()
        {
            gameObject.SetActive(false);
            base.Awake();
            ServerConstatntData needGoldData = ServerContantsRepository.Find("GuildCreationCost");
            if (needGoldData != null)
            {
                needGold = needGoldData.Value.ToInt(5000);
            }

            bgTrigger.AddListener(() => 
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });
            createGuildButton.onClick.AddListener(() => 
            {
                GuildMessage.CreateGuild req = new GuildMessage.CreateGuild();
                req.GuildName = guildOption.GetGuildName();
                req.CreateData = guildOption.GetData();
                // The request is sent with this popup passed in; a successful CreateGuild reply
                // closes the popup in OnHandler.
                req.Request(this);
                SoundModule.PlayUISound(UISound.Confirm, createGuildButton.gameObject);
            });

            inputField.characterLimit = 12;
        }
        public class Show : MessageBase
        {
            public int Gold;
        }
        [Handler]
        IEnumerator OnShowCreateGuild(Show msg)
        {
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);

            // Waits one frame with the popup active but fully transparent before resetting options
            // and showing it.
            yield return null;

            guildOption.ResetOption();
            // Red marks a cost the player cannot pay: with Gold 3000 and needGold 5000 the text
            // turns red, and at 5000 or more it stays white.
            createGuildCostText.color = msg.Gold < needGold ? Color.red : Color.white;
            createGuildCostText.CheckDefaultFont().text = needGold.ToString();
            canvasGroup.alpha = 1;
            Open();
        }

        [ReplyHandler]
        void OnHandler(GuildMessage.CreateGuild msg)
        {
            if (msg.IsSuccess)
            {
                Close();
            }
        }
    }
}
