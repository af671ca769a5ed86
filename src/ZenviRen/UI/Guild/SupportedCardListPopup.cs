/*
 * Popups that show who supported a card in a guild, with a scrolling list of those users. A Show
 * message carries the card name and per-user data. The coroutine first reveals the popup fully
 * transparent, waits one frame, fills the card, totals and list, then makes it visible and opens
 * it. Each list row is a SupportedUserScrollItem bound to one SupportedUserScrollData entry.
 */
using System.Collections;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using Melvezo;
using ZenviRen.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
    public class SupportedCardListPopup : BasePopup
    {
        public class Show : MessageBase
        {
            public string CardName;
            public List<SupportedUserScrollData> SupportedUserDataList;
        }
        
        [SceneObject("./")] private CanvasGroup canvasGroup;
        [SceneObject("./Background")] private BackgroundTrigger bgTrigger;
        [SceneObject("./CARD_Hand_RT")] private CardView cardView;
        [SceneObject("./Text_SupportCardNumber")] private Text supportedCountText;
        [SceneObject("./Text_Comment")] private Text descriptionText;
        [SceneObject("./ScrollRect")] private MVScrollRect scrollRect;
        [SceneObject("./ConfirmButton")] private Button confirmButton;

        protected override void Awake()
        {
            base.Awake();
            
            // The background and the confirm button both just close the popup, with no result sent
            // back.
            bgTrigger.AddListener(Close);
            confirmButton.onClick.AddListener(Close);
            
            // The scroll rect is set up once here, before any SetData call from a Show message.
            scrollRect.Init();

            gameObject.SetActive(false);
        }
        
        [Handler]
        IEnumerator OnShow(Show msg)
        {
            // The object is made active while alpha is 0, so the rest of the content is filled
            // without being seen.
            canvasGroup.alpha = 0f;
            gameObject.SetActive(true);
            
            // Waits one frame before filling content, so everything below runs on the next frame.
            yield return null;

            cardView.Set(CardDataRepository.GetCardData(msg.CardName));
            // totalCount counts users, while supportedCount sums their cards. For example, two
            // users giving 3 and 5 cards yield totalCount 2, supportedCount 8 and the label "+8".
            var totalCount = msg.SupportedUserDataList.Count;
            var supportedCount = 0;
            foreach (var _ in msg.SupportedUserDataList)
            {
                supportedCount += _.SupportedCardCount;
            }
                
            supportedCountText.CheckDefaultFont().text = "+" + supportedCount;
            descriptionText.SetTextTranslator("Text/Guild/Popup/CardSupport/Description", totalCount, supportedCount);
            
            // Passes the whole list to the scroll rect, with 0 as the second argument.
            scrollRect.SetData(msg.SupportedUserDataList, 0);

            canvasGroup.alpha = 1f;
            
            Open();
        }
    }

    /// <summary>
    /// Row data for one supporter: name, level, leader card and the number of cards they gave.
    /// </summary>
    public class SupportedUserScrollData : IScrollItemData
    {
        public string UserName;
        public int UserLevel;
        public string LeaderCardName;
        public int SupportedCardCount;
    }

    public class SupportedUserScrollItem : ScrollItem
    {
        [SceneObject("./")] private StateSelector.StateSelector_V3 selector;
        [SceneObject("./CharacterName")] private Text userNameText;
        [SceneObject("./Text_LV")] private Text levelText;
        [SceneObject("./CARD_Leader")] private CardView cardView;
        [SceneObject("./Text_Support")] private Text supportedCardCountText;

        public override void SetData(IScrollItemData scrollData)
        {
            var data = scrollData as SupportedUserScrollData;
            userNameText.CheckDefaultFont().text = data.UserName;
            levelText.text = data.UserLevel.ToString();
            cardView.Set(CardDataRepository.GetCardData(data.LeaderCardName));
            
            supportedCardCountText.text = data.SupportedCardCount.ToString();
            
            // A level of 0 switches the row to the "NotFindUser" state. Name, level, leader card
            // and count are still filled in first.
            selector.Set(data.UserLevel != 0 ? "Default" : "NotFindUser");
        }
    }
}
