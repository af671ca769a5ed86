/*
 * Shows a popup for editing guild options, filled from the guild detail data carried by a Show
 * message. Awake wires a background tap to close with a cancel sound, and the edit button to send
 * the edited options as a change message, then close with a confirm sound. Start hides the popup
 * until a Show arrives.
 */
namespace ZenviRen.UI.Guild
{
    using System.Collections;
    using Melvezo;
    using Sound;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// 길드 옵션 창 팝업.
    /// </summary>
    public class GuildOptionPopup : BasePopup
    {
        [SceneObject("./")]
        private CanvasGroup canvasGroup = default!;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger = default!;

        [SceneObject("./ContentsGroup")]
        private GuildOptionUI guildOption = default!;

        [SceneObject("./EditGuildOptionButton")]
        private Button editOptionButton = default!;

        /// <summary>
        /// GuildOptionPopup의 생성자.
        /// </summary>
        public GuildOptionPopup()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            this.bgTrigger.AddListener(
                () =>
                {
                    this.Close();

                    SoundModule.PlayUISound(UISound.Cancel, this.bgTrigger.gameObject);
                });

            this.editOptionButton.onClick.AddListener(
                () =>
                {
                    // The edited values are read from the option UI and dispatched before the
                    // popup closes.
                    new GuildMessage.ChangeGuildOptionData { OptionData = this.guildOption.GetData() }.Dispatch();
                    this.Close();
                    
                    SoundModule.PlayUISound(UISound.Confirm, this.editOptionButton.gameObject);
                });

            this.guildOption.ResetOption();
        }

        protected override void Start()
        {
            base.Start();
            this.gameObject.SetActive(false);
        }
        
        [Handler]
        private IEnumerator OnHandler(Show msg)
        {
            // The popup is made active but kept invisible, so it can be filled over the next
            // frames without showing stale data.
            this.canvasGroup.alpha = 0f;
            this.gameObject.SetActive(true);
            yield return null;
            
            this.guildOption.SetData(msg.DetailData.OptionData, msg.DetailData.BasicData.GuildName);
            // One more frame passes after filling before the popup is made visible and opened.
            yield return null;
            
            this.canvasGroup.alpha = 1f;
            this.Open();
        }

        /// <summary>
        /// Show 메시지.
        /// </summary>
        public class Show : MessageBase
        {
            /// <summary>
            /// Both OptionData and BasicData.GuildName are read when shown.
            /// </summary>
            public GuildDetailData DetailData;
        }
    }
}
