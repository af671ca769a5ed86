/*
 * Popup listing special-mission rewards for one chapter. It starts hidden, opens when a Show
 * message arrives and takes its title from the chapter's difficulty. Closing it through the
 * background or the close button also sends a Hide message.
 */
using UnityEngine;
using UnityEngine.UI;

using Melvezo;
using ZenviRen.Data;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.Localization;

namespace ZenviRen.UI.SpecialMission
{
    using static ZenviRen.Data.DB;
    public class SpecialMissionRewardPopup : BasePopup
    {
        [SceneObject("./Background")] BackgroundTrigger bgTrigger;
        [SceneObject("./TitleText")] Text titleText;

        [SceneObject("./CloseButton")] Button closeButton;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(() =>
            {
                // Both close paths first close the popup, then dispatch Hide, then play the
                // confirm sound.
                Close();

                new Hide().Dispatch();

                SoundModule.PlayUISound(UISound.Confirm, bgTrigger);
            });

            closeButton.onClick.AddListener(() =>
            {
                Close();

                new Hide().Dispatch();

                SoundModule.PlayUISound(UISound.Confirm, closeButton);
            });

            // Starts inactive until a Show message arrives.
            gameObject.SetActive(false);
        }

        [Handler]
        void OnHandler(Show msg)
        {
            Open();

            var ps = msg.ChapterData.Difficulty;

            // Normal titles show only the chapter number. Hard also shows the translated
            // difficulty name. Any other difficulty keeps the previous title.
            switch (ps)
            {
                case StageDifficulty.Normal:
                    titleText.SetTextTranslator("Text/Popup/SpecialMissionRewardPopup/Title", msg.ChapterData.ChapterNumber);
                    break;

                case StageDifficulty.Hard:
                    var path = string.Format("Text/Difficulty/{0}", msg.ChapterData.Difficulty.ToString());
                    var mapName = LocalizationDataRepository.TranslateText(path);

                    titleText.SetTextTranslator("Text/Popup/SpecialMissionRewardPopup/TitleDifficulty", msg.ChapterData.ChapterNumber, mapName);
                    break;
            }
        }

        public class Show : MessageBase
        {
            public SpecialMissionChapterData ChapterData;
        }

        public class Hide : MessageBase
        {
        }
    }
}
