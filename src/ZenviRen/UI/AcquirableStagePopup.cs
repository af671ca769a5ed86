/*
 * Opens a popup that lists every stage a card can be acquired from. It creates one
 * AcquirableStageItem row per id returned by the GetAcquirableStageIdList query, and shows a
 * purchase group only when the card can be bought with gold. Clicking the background closes the
 * popup, and a CloseMessage sent from a row closes it as well. The purchase button opens the card
 * purchase popup for the card name last passed to Show.
 */
using static ZenviRen.CardModule;
using ZenviRen.Data;
using ZenviRen.UI.Modal;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class AcquirableStagePopup : BasePopup
    {
        [SerializeField] private GameObject itemSample;
        [SerializeField] private GameObject purchaseGroup;
        public class CloseMessage : MessageBase
        {

        }

        [SceneObject("./Background")]
        private BackgroundTrigger bgTrigger = null;
        [SceneObject("./Content")]
        private Transform content = null;
        [SceneObject("./PurchaseButton")]
        private Button purchaseButton = null;

        private string cardName;

        protected override void Awake()
        {
            base.Awake();

            bgTrigger.AddListener(Close);

            purchaseButton.onClick.AddListener(() =>
            {
                // 구입 버튼
                var popup = new ModalModule.OpenCardPurchasePopup();
                popup.CardName = cardName;

                popup.Dispatch();
            });
        }

        public void Show(string cardName)
        {
            this.cardName = cardName;

						// If the query returns false, no rows are created, but the purchase group
						// is still set and the popup still opens.
						GetAcquirableStageIdList get = new GetAcquirableStageIdList(){CardName = cardName};
            var query = get;

            CardData cardData = CardDataRepository.GetCardData(cardName);
            bool purchaseGroupVisible = cardData.IsPurchasableByGold();

            if (query.Query() == true)
            {
                for (int i = 0; i < query.AcquirableStageIdList.Count; i++)
                {
                    int stageId = query.AcquirableStageIdList[i];

                    var btnObj = Instantiate(itemSample, content);
                    btnObj.SetActive(true);

                    var item = btnObj.GetComponent<AcquirableStageItem>();
                    item.SetData(stageId);
                    // Underlines appear only between rows. With three rows and no purchase group,
                    // rows 0 and 1 show the line and row 2 does not; with the purchase group
                    // visible, no row shows it. This overrides the true that SetData sets.
                    item.SetUnderLineVisible((i == (query.AcquirableStageIdList.Count - 1)) == false && purchaseGroupVisible == false);
                }
            }
            purchaseGroup.SetActive(purchaseGroupVisible);

            // 인게임에서 목표카드UI팝업이 출력되지만 목표카드 UI에서 네비게이션메뉴가 가리는 문제 해결
            purchaseGroup.transform.SetAsLastSibling();

            Open();
        }

        /// <summary>
        /// Runs when a row dispatches CloseMessage because its stage start popup is already open.
        /// </summary>
        [Handler]
        private void CloseHandler(CloseMessage msg)
        {
            Close();
        }
    }
}
