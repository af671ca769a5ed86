/*
 * Shows one guild's details, and its join button hands the guild's basic data to the join popup
 * and then closes this popup. The Show message supplies the guild data. A separate JoiningGuild
 * message switches between the joined and not-joined layouts by resizing the background and hiding
 * or showing the join button.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Sirenix.OdinInspector;
using ZenviRen;

namespace ZenviRen.UI.Guild
{
    public class GuildInfoPopup : BasePopup
    {
        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
        }

        [SceneObject("./")]
        CanvasGroup  canvasGroup     = default;
        [SceneObject("./Background")]
        BackgroundTrigger bgTrigger  = default;
        [SceneObject("./BackGroup")]
        RectTransform backRectTF     = default;
        [SceneObject("./ContentsGroup")]
        GuildInfoView guildInfo      = default;
        [SceneObject("./JoinGuildButton")]
        Button joinGuildButton       = default;

        /// <summary>
        /// Taken from the last Show message and sent when the join button is pressed.
        /// </summary>
        GuildBasicData basicData;
        
        /// <summary>
        /// Background heights for each state, set in the inspector; the JoiningGuild handler writes
        /// them into the y of backRectTF's size.
        /// </summary>
        [TitleGroup("UnJoin")]
        [SerializeField] int UnJoinPopupHeight;

        [TitleGroup("Join")]
        [SerializeField] int JoinPopupHeight;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() => {
                Close();
                Sound.SoundModule.PlayUISound(Sound.UISound.Cancel, bgTrigger.gameObject);
            });
            joinGuildButton.onClick.AddListener(() => {
                var msg = new GuildMessage.Call_GuildJoinPopup();
                msg.GuildBasicData = basicData;
                msg.Dispatch();
                QuickClose();
                Sound.SoundModule.PlayUISound(Sound.UISound.Confirm, joinGuildButton.gameObject);
            });
            gameObject.SetActive(false);
        }

        [Melvezo.Handler]
        IEnumerator OnHandler(Show msg)
        {
            canvasGroup.alpha = 0f;
            gameObject.SetActive(true);
            // Content is bound one frame after activation while alpha is 0, then revealed.
            yield return null;
            basicData = msg.DetailData.BasicData;
            guildInfo.SetData(msg.DetailData);
            canvasGroup.alpha = 1f;
            Open();
        }

        [Melvezo.Handler]
        void OnHandler(GuildMessage.JoiningGuild msg)
        {
            // Joined hides the join button and uses JoinPopupHeight; not joined shows it with
            // UnJoinPopupHeight.
            if (msg.IsJoin)
            {
                backRectTF.sizeDelta = backRectTF.sizeDelta.OverrideY(JoinPopupHeight);
                joinGuildButton.SetActive(false);
            }
            else
            {
                backRectTF.sizeDelta = backRectTF.sizeDelta.OverrideY(UnJoinPopupHeight);
                joinGuildButton.SetActive(true);
            }
        }
    }
}
