namespace Assets.Scripts.UI.Deck
{
    using System.Collections.Generic;
    using ZenviRen.UI;
    using ZenviRen.UI.DeckEditor;
    using Melvezo;
    using EvtaRel.Duel;
    using UnityEngine.UI;

    /// <summary>
    /// 스테이지 덱 상세 보기 팝업입니다.
    /// </summary>
    class StageDeckDetailPopup : DeckDetailViewPopup
    {
        [SceneObject("./Toggle_Mode/Text")]
        private Text modeToggleText;

        public StageDeckDetailPopup() {}

        /// <summary>
        /// 초기화를 진행합니다. 대전 기록 등 탭이 필요 없으므로 탭 설정은 안합니다..
        /// </summary>
        public void Initialize(DuelParameter.DuelType duelType, List<ZenviRen.DeckData> deckDataList, int currentIndex)
        {
            // Only campaign stages and special missions relabel the mode toggle; any other duel
            // type keeps whatever text the prefab already has.
            switch (duelType)
            {
                case DuelParameter.DuelType.CampaignStage:
                    this.modeToggleText.SetTextTranslator("Text/UIHistory/UIHistoryData/Name/WorldMap");
                    break;
                case DuelParameter.DuelType.SpecialMission:
                    this.modeToggleText.SetTextTranslator("ShopUI/Tab/SpecialMission");
                    break;
                default:
                    break;
            }
            // This view has no match history tabs and shows no share button.
            this.Initialize(deckDataList, currentIndex, false);

        }
    }
}
