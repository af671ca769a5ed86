/*
 * Popup of actions on one guild member, opened by a Show message that places the frame at a given
 * transform and shows only the buttons the viewer's grade allows. A Leader viewer may hand over
 * leadership or set co-leader; viewers at or above CoLeader in the Grade ordering may set elder or
 * member, or kick. Each action dispatches a GuildMessage and closes the popup. Handing over
 * leadership and kicking first open a confirm dialog whose cancel also closes the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Melvezo;
using static ZenviRen.Data.DB;

namespace ZenviRen.UI.Guild
{
    public class MemberGradePopup : BasePopup
    {
        [SceneObject("./")]
        private CanvasGroup canvasGroup;

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./Frame")]
        private Transform frame;

        [SceneObject("./ButtonLeader")]
        private Button leaderButton;

        [SceneObject("./ButtonCoLeader")]
        private Button coLeaderButton;

        [SceneObject("./ButtonElder")]
        private Button elderButton;

        [SceneObject("./ButtonMember")]
        private Button memberButton;

        [SceneObject("./ButtonKick")]
        private Button kickButton;

        /// <summary>
        /// memberData is the member being acted on and myData the viewer; both are set on each Show
        /// and read later by the button actions.
        /// </summary>
        GuildMemberScrollData memberData, myData;

        public class Show : MessageBase
        {
            public Transform PopupRoot; 
            public GuildMemberScrollData MemberData, MyData;
        }

        protected override void Awake()
        {
            base.Awake();
            bgTrigger.AddListener(Close);
            leaderButton.onClick.AddListener(ChangeLeader);
            coLeaderButton.onClick.AddListener(() => ChangeMemberGrade(Grade.CoLeader));
            elderButton.onClick.AddListener(() => ChangeMemberGrade(Grade.Elder));
            memberButton.onClick.AddListener(() => ChangeMemberGrade(Grade.Member));
            kickButton.onClick.AddListener(KickMember);
            // Starts hidden; the Show handler activates it.
            gameObject.SetActive(false);
        }

        [Handler]
        IEnumerator OnHandler(Show msg)
        {
            // The popup is active but at alpha zero for one frame while the handler waits, then
            // gets its data, position and buttons and is revealed at alpha 1, so it stays
            // invisible during that frame.
            canvasGroup.alpha = 0;
            gameObject.SetActive(true);
            yield return null;
            memberData = msg.MemberData;
            myData = msg.MyData;
            // Aligns the frame to the world position of the row's PopupRoot.
            frame.position = msg.PopupRoot.position;
            // Leader and co-leader buttons need exactly Leader; the other three need CoLeader or
            // higher.
            leaderButton.SetActive(msg.MyData.Grade == Grade.Leader);
            coLeaderButton.SetActive(msg.MyData.Grade == Grade.Leader);
            elderButton.SetActive(msg.MyData.Grade >= Grade.CoLeader);
            memberButton.SetActive(msg.MyData.Grade >= Grade.CoLeader);
            kickButton.SetActive(msg.MyData.Grade >= Grade.CoLeader);
            canvasGroup.alpha = 1;
            Open();
        }

        void ChangeLeader()
        {
            string name = string.Format("<color=\"FFFFFF\">{0}</color>", memberData.CharacterName);
            // The template gets the target's name as {0} and the viewer's as {1}, both in white
            // color tags.
            string description = string.Format(LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/LeaderMandate"), name, string.Format("<color=\"FFFFFF\">{0}</color>", myData.CharacterName));
            string confirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            string cancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");
            new Modal.ModalModule.OpenDialogueMessage {
                Description = description,
                ConfirmText = confirmText,
                CancelText = cancelText,
                OnConfirmAction = () => ChangeMemberGrade(Grade.Leader),
                OnCancelAction = Close
            }.Dispatch();
        }

        void ChangeMemberGrade(Grade grade)
        {
            new GuildMessage.ChangeMemberGrade()
            {
                // Sends a new GuildMemberScrollData built from memberData with only Grade set to
                // the chosen value.
                MemberData = new GuildMemberScrollData(memberData) { Grade = grade }
            }.Dispatch();
            Close();
        }

        void KickMember()
        {
            string name = string.Format("<color=\"FFFFFF\">{0}</color>", memberData.CharacterName);
            // The kick template receives the same colored target name for both {0} and {1}.
            string description = string.Format(LocalizationDataRepository.TranslateText("Text/Guild/Popup/Comment/Kick"), name, name);
            string confirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            string cancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");
            new Modal.ModalModule.OpenDialogueMessage {
                Description = description,
                ConfirmText = confirmText,
                CancelText = cancelText,
                OnConfirmAction = KickConfirm,
                OnCancelAction = Close
            }.Dispatch();
        }

        void KickConfirm()
        {
            new GuildMessage.KickMember()
            {
                // The kick request identifies the member only by character name.
                MemberName = memberData.CharacterName,
            }.Dispatch();
            Close();
        }
    }
}
