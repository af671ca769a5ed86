/*
 * Fills one ranking row from an ItemData: tier icon and name, rank, user name, a translated
 * win/score line, a highlight state for the player's own row and, when present, a leader card.
 */
using Melvezo;

using UnityEngine.UI;
using ZenviRen.UI.StateSelector;
using EvtaRel.Data;
using ZenviRen.Localization;

namespace ZenviRen.UI.ArenaPreparation
{
    public class RankerListItem : ScrollItem
    {
        public class ItemData : IScrollItemData
        {
            public int Rank;
            public string TierDisplayName;
            public string TierIcon;
            public string Name;
            public int Win;
            public int Lose;
            public int Score;
            public CardData CardData;
            public bool IsMyData;
        }

        [SceneObject("./")] 
        StatusSelector myInfoSelector;
        [SceneObject("./TierIcon")] 
        StateSelector_V3 tierIconSelector;
        [SceneObject("./Text_Tier")] 
        Text tierText;
        [SceneObject("./Text_RankNumber")] 
        Text rankText;
        [SceneObject("./Text_UserName")] 
        Text userNameText;
        [SceneObject("./Text_Score")] 
        Text scoreText;
        [SceneObject("./CharacterMask/CARD_Leader")]
        CardViewLeaderLayout cardView;

        public override void SetData(IScrollItemData scrollData)
        {
            // The passed data is expected to be an ItemData, and the fields below read from it
            // directly.
            ItemData data = scrollData as ItemData;

            tierIconSelector.Set(data.TierIcon);
            tierText.CheckDefaultFont().text = data.TierDisplayName;
            userNameText.CheckDefaultFont().text = data.Name;
            rankText.CheckDefaultFont().text = data.Rank.ToString();

            // Win and Score are the arguments handed to the translated WinScore text.
            scoreText.SetTextTranslator("Text/RankerListItem/WinScore", data.Win, data.Score);
            // The player's own row gets the MyRankListItem state, and every other row gets Enable.
            myInfoSelector.Set(data.IsMyData ? "MyRankListItem" : "Enable");
            
            // With no CardData, the card view is left as it was.
            if(data.CardData != null)
                cardView.Set(data.CardData);
        }
    }
}
