/*
 * Lets the user type a friend's name and send a request to that name. The send button dispatches
 * SendFriendRequest with the field's text exactly as typed, then closes the popup. Closing through
 * the background or the close button sends nothing. The send button is enabled only while the
 * field holds text.
 */
namespace ZenviRen.UI.Friend
{
    using ZenviRen.Data;
    using ZenviRen.ReddotIndicator;
    using static ZenviRen.ReddotMessage;
    using ZenviRen.Sound;
    using static ZenviRen.UI.Modal.ModalModule;
    using DG.Tweening;
    using Melvezo;
    using UnityEngine;
    using UnityEngine.UI;

    public class FriendRequestPopup : BasePopup
    {
        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger;

        [SceneObject("./InputField")]
        private InputField inputField;

        [SceneObject("./SendButton")]
        private Button sendButton;

        [SceneObject("./CloseButton")]
        private Button closeButton;

        protected override void Awake()
        {
            base.Awake();

            this.bgTrigger.AddListener(() =>
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });

            this.closeButton.onClick.AddListener(() =>
            {
                this.Close();
                SoundModule.PlayUISound(UISound.Cancel);
            });

            this.sendButton.onClick.AddListener(() =>
            {
                new FriendUIModule.SendFriendRequest()
                {
                    FriendName = this.inputField.text,
                }.Dispatch();
                
                SoundModule.PlayUISound(UISound.Click, this.sendButton.gameObject);

                this.Close();
            });

            this.inputField.onValueChanged.AddListener(text =>
            {
                // Re-evaluated on every edit, so clearing the field disables sending again.
                this.sendButton.interactable = !text.IsNullOrEmpty();
            });
        }

        public void Initialize()
        {
            // The button is also disabled explicitly, because assigning text that is already empty
            // may not raise a change event.
            this.inputField.text = string.Empty;
            this.sendButton.interactable = false;

            this.Open();
        }
    }
}
