/*
 * Shows a waiting popup to the player who sent a duel request. Initialize opens it with only the
 * cancel button and a waiting text. When a RejectDuel message arrives, the popup switches to only
 * the confirm button and a cancellation text. Both buttons play the click sound and close the
 * popup.
 */
using System;
using Melvezo;
using ZenviRen.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZenviRen
{
    /// <summary>
    /// 듀얼 요청 을 수락/거절 있는 팝업
    /// </summary>
    public class DuelRequestPopup : BasePopup
    {
        #region // UI 요소

        [SceneObject("./DescriptionText")]
        private Text descriptionText = null;

        [SceneObject("./ButtonConfirm")]
        private Button confirmButton = null;

        [SceneObject("./ButtonCancel")]
        private Button cancelButton = null;

        #endregion

        #region // 팝업 Open/Close

        protected override void Awake()
        {
            base.Awake();

            // Listeners run in the order they were added. Confirm plays its sound before closing,
            // while cancel closes first and then plays its sound. Awake runs once per instance, so
            // reopening the popup does not add the listeners again.
            confirmButton.onClick.AddListener(AudioConfirm);
            cancelButton.onClick.AddListener(Close);
            cancelButton.onClick.AddListener(AudioCancel);

            confirmButton.onClick.AddListener(Close);
        }

        #endregion

        #region // Action 만들어준때까지 임시로 이용하는 코드...

        void AudioConfirm()
        {
            ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);
        }

        void AudioCancel()
        {
            ZenviRen.Sound.SoundModule.PlayUISound(ZenviRen.Sound.UISound.Click);
        }

        #endregion

        #region // 팝업 세팅, 이벤트

        /// <summary>
        /// Open is called before the layout is set. Calling this again after a rejection restores
        /// the waiting layout.
        /// </summary>
        public void Initialize(long userId)
        {
            Open();

            // 팝업 세팅
            cancelButton.SetActive(true);

            // 텍스트 초기화
            descriptionText.SetTextTranslator("Text/Popup/DuelRequest/Waiting");

            // 버튼 초기화
            confirmButton.SetActive(false);
        }
        #endregion

        #region // Message

        // 거절 메세지
        [Melvezo.Handler]
        void OnHandler(DuelRequestPopup.RejectDuel msg)
        {
            // 버튼 초기화
            cancelButton.SetActive(false);

            // 텍스트 초기화
            descriptionText.SetTextTranslator("Text/Popup/DuelRequest/Cancel");

            // 버튼 초기화
            confirmButton.SetActive(true);
        }

        /// <summary>
        /// This message carries no data. The duel request module dispatches it when it receives a
        /// rejected message.
        /// </summary>
        public class RejectDuel : MessageBase { }

        #endregion
    }
}
