/*
 * Shows a popup of guild actions whose visible buttons depend on the viewer's grade. Awake wires
 * each button to close this popup and dispatch a message that opens another popup or runs a guild
 * action, then hides the object until a Show message arrives. The Show handler activates the popup
 * while transparent, waits one frame, stores the detail data that the notice button later reads,
 * toggles buttons by grade and sets the join-request new mark, then makes it opaque and calls
 * Open. Clicking the background closes it with a cancel sound.
 */
using ZenviRen;
using static ZenviRen.Data.DB;
using ZenviRen.ReddotIndicator;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Guild;
using ZenviRen.UI.Modal;
using Melvezo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class GuildEtcPopup : BasePopup
    {
        /// <summary>
        /// Message that opens this popup: DetailData is kept for the notice button, while
        /// MyMemberData is used only to decide which buttons show.
        /// </summary>
        public class Show : MessageBase
        {
            public GuildDetailData DetailData;
            public GuildMemberScrollData MyMemberData;
        }

        [SceneObject("./")]
        private CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./ButtonConfig")]
        private Button configButton;

        [SceneObject("./ButtonJoinRequest")]
        private Button joinRequestButton;

        /// <summary>
        /// Shares its scene path with joinRequestButton; this component switches the new mark on
        /// that same button.
        /// </summary>
        [SceneObject("./ButtonJoinRequest")]
        private StatusSelector joinRequestButtonStatus;

        [SceneObject("./ButtonNotice")]
        private Button noticeButton;

        [SceneObject("./ButtonAuthority")]
        private Button optionButton;

        [SceneObject("./ButtonDismantling")]
        private Button deleteButton;

        [SceneObject("./ButtonLeaveGuild")]
        private Button leaveButton;

        /// <summary>
        /// Set only by the Show handler and read by the notice button's listener, which passes its
        /// notice text on to GuildNoticePopup.
        /// </summary>
        private GuildDetailData guildDetailData;

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(delegate
            {
                Close();
                SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
            });
            configButton.onClick.AddListener(delegate
            {
                // The management buttons call QuickClose first and then dispatch the message that
                // opens the next popup.
                QuickClose();
                new GuildMessage.Call_GuildGradePopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, configButton.gameObject);
            });
            joinRequestButton.onClick.AddListener(delegate
            {
                QuickClose();
                new GuildMessage.Call_GuildJoinRequestPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, joinRequestButton.gameObject);
            });
            noticeButton.onClick.AddListener(delegate
            {
                QuickClose();
                new GuildNoticePopup.Show
                {
                    Notice = guildDetailData.OptionData.Notice
                }.Dispatch();
                SoundModule.PlayUISound(UISound.Click, noticeButton.gameObject);
            });
            optionButton.onClick.AddListener(delegate
            {
                QuickClose();
                new GuildMessage.Call_GuildOptionPopup().Dispatch();
                SoundModule.PlayUISound(UISound.Click, optionButton.gameObject);
            });
            // Dismantling asks for confirmation in a red dialog; DisbandGuild is dispatched only
            // if the player confirms, and this popup is already closed by then.
            deleteButton.onClick.AddListener(delegate
            {
                QuickClose();
                ModalModule.OpenDialogueMessage openDialogueMessage = new ModalModule.OpenDialogueMessage();
                openDialogueMessage.Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/Dismantle");
                openDialogueMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes");
                openDialogueMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/No");
                openDialogueMessage.OnConfirmAction = delegate
                {
                    new GuildMessage.DisbandGuild().Dispatch();
                };
                openDialogueMessage.Color = FrameColor.Red;
                openDialogueMessage.Dispatch();
            });
            // Leaving builds the same kind of red confirmation dialog but calls QuickClose after
            // dispatching it, the reverse of the dismantle button's order.
            leaveButton.onClick.AddListener(delegate
            {
                ModalModule.OpenDialogueMessage openDialogueMessage = new ModalModule.OpenDialogueMessage();
                openDialogueMessage.Description = LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/Leave");
                openDialogueMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Yes");
                openDialogueMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/No");
                openDialogueMessage.OnConfirmAction = delegate
                {
                    new GuildMessage.LeaveGuild().Dispatch();
                };
                openDialogueMessage.Color = FrameColor.Red;
                openDialogueMessage.Dispatch();
                QuickClose();
            });
            // Starts hidden; only OnHandler activates it again.
            base.gameObject.SetActive(false);
        }

        [Handler]
        private IEnumerator OnHandler(Show msg)
        {
            // The popup is active but at alpha 0 across the frame yielded below, and alpha returns
            // to 1 only after every button has been toggled.
            canvasGroup.alpha = 0f;
            base.gameObject.SetActive(true);
            yield return null;
            guildDetailData = msg.DetailData;
            GuildMemberScrollData myMemberData = msg.MyMemberData;
            // Grades are compared by order: Elder and anything above it get the management
            // buttons.
            configButton.SetActive(myMemberData.Grade >= Grade.Elder);
            joinRequestButton.SetActive(myMemberData.Grade >= Grade.Elder);
            optionButton.SetActive(myMemberData.Grade >= Grade.Elder);
            noticeButton.SetActive(myMemberData.Grade >= Grade.Elder);
            // Delete shows only for Leader and leave only for grades ordered below Leader, so
            // these two checks never show both buttons at once.
            deleteButton.SetActive(myMemberData.Grade == Grade.Leader);
            leaveButton.SetActive(myMemberData.Grade < Grade.Leader);
            // The flag at index 1 of GuildModule.Guild_State picks the on or off new mark for the
            // join-request button.
            joinRequestButtonStatus.GetComponent<StatusSelector>().Set(GuildModule.Guild_State[1] ? ReddotIndicatorModule.NEW_MARK_ON : ReddotIndicatorModule.NEW_MARK_OFF);
            canvasGroup.alpha = 1f;
            Open();
        }
    }
}
