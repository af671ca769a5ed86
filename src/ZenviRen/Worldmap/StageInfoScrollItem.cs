/*
 * Draws one stage row in the world-map stage list and starts that stage when tapped. SetData takes
 * a StageInfoScrollData, picks the presentation from the clear state, and fills in the opponent
 * leader card and the stage number. The button handler then dispatches StartCampain with the
 * stored stage ID, so SetData must run before any click.
 */
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Data;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.SpecialMission;
using Melvezo;
using ZenviRen.Localization;


namespace ZenviRen.Worldmap
{
    using static ZenviRen.Data.DB;
    //___EXTENSION_BEGIN___
    public partial class StageInfoScrollItem : UI.ScrollItem
    {
        /// <summary>
        /// Optional info panel; when it is left unassigned, the title and description are skipped
        /// for the stage still to clear.
        /// </summary>
        [SerializeField] private GameObject info;
        /// <summary>
        /// Dispatched on tap, carrying the tapped stage's ID.
        /// </summary>
        public class StartCampain : MessageBase
        {
            public int StageID;
        }

        [SceneObject("./")]
        private StageInfoItemPresentation presentation;

        [SceneObject("./Button")]
        private Button button;

        [SceneObject("./CARD_Leader")]
        private CardView opponentLeader;

        [SceneObject("./StageNumberText")]
        private Text stageNumberText;

        [SceneObject("./Info/StageTitleText")]
        private Text infoStageTitleText;

        [SceneObject("./Info/StageDescriptionText")]
        private Text infoStageDescriptionText;

        StageDataBase data;

        /// <summary>
        /// Reads 0 until SetData has supplied a stage.
        /// </summary>
        public int StageNumber
        {
            get
            {
                if (data == null)
                {
                    return 0;
                }

                return data.Number;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            button.onClick.AddListener(ButtonClicked);
        }

        public override void SetData(UI.IScrollItemData scrollData)
        {
            // scrollData must be a StageInfoScrollData; with any other type the cast yields null
            // and the StageData access throws.
            data = (scrollData as StageInfoScrollData).StageData;
            var state = data.ClearData.State;

            // The cleared and to-clear looks both use Normal difficulty, and only the to-clear
            // stage fills in the info panel texts.
            switch (state)
            {
                case StageState.NotCleared:
                    presentation.Init_NotCleared();
                    break;
                case StageState.Cleared:
                    presentation.Init_Cleared(StageDifficulty.Normal);
                    break;
                case StageState.ToClear:
                    presentation.Init_ToClear(StageDifficulty.Normal);

                    if (info != null)
                    {
                        info.SetActive(true);
                        infoStageTitleText.TranslateOrSetDefault(data.TitleKey);
                        infoStageDescriptionText.TranslateOrSetDefault(data.CommentKey);
                    }
                    break;
            }

            // With no opponent leader key the card is hidden; otherwise the card is looked up by
            // that key and set with the value 1.
            if (!data.OpponentLeader.IsNullOrEmpty())
            {
                opponentLeader.Set(CardDataRepository.GetCardData(data.OpponentLeader), 1);
                opponentLeader.SetActive(true);
            }
            else
            {
                opponentLeader.SetActive(false);
            }

            stageNumberText.CheckDefaultFont().text = data.Number.ToString();
        }

        void ButtonClicked()
        {
            SoundModule.PlayUISound(UISound.Click);

            var message = new StartCampain();
            // Reads data.ID from the last SetData call.
            message.StageID = data.ID;
            message.Dispatch();
        }
    }
}
//___EXTENSION_END___
