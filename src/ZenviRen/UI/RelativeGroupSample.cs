/*
 * Fills one group of a card collection view with a title, one slot per card cloned from a sample
 * slot, and a divider line. A slot receives its card only when the card's name is in
 * FindCardNameList, along with a flag for HaveCardNameList. Clicking any slot opens a detail card
 * popup for that card.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI.Modal;
using UnityEngine.Events;
using ZenviRen.Data;
using ZenviRen.Localization;

namespace ZenviRen.UI
{
    using static ZenviRen.Data.DB;
    public class RelativeGroupSample : MVUIPartBehaviour
    {
        [SceneObject("./TitleText")] private Text titleText;
        [SceneObject("./CardList")] private Transform cardListContainer;
        [SceneObject("./DeckEditor_CollectionsCardSlot")] private CollectionsCardSlot slotSample;
        [SceneObject("./Line")] private Transform line;

        public void SetData(CollectionsScrollData data, bool lineVisible = true)
        {
            // Child references fall back to a lookup by name when the SceneObject fields are still
            // unset.
            if (titleText == null) titleText = transform.FindChildByName<Text>("TitleText");
            if (cardListContainer == null) cardListContainer = transform.FindChildByName<Transform>("CardList");
            if (slotSample == null) slotSample = transform.FindChildByName<CollectionsCardSlot>("DeckEditor_CollectionsCardSlot");
            if (line == null) line = transform.FindChildByName<Transform>("Line");

            titleText.SetTextTranslator(data.DisplayNameKey);

            // When the translation key yields empty text, the raw Name is shown instead.
            if (titleText.text.IsNullOrEmpty())
            {
                titleText.CheckDefaultFont().text = data.Name;
            }

            for (int i = 0; i < data.CardDataList.Count; i++)
            {
                CollectionsCardSlot obj = Instantiate(slotSample);

                string cardName = data.CardDataList[i].name;

                bool isGotCard = data.FindCardNameList.Contains(cardName);
                bool isRecieveCard = data.HaveCardNameList.Contains(cardName);

                obj.SetActive(true);
                // SetParent keeps the world position by default, so local position, scale and
                // rotation are reset after reparenting.
                obj.transform.SetParent(cardListContainer);
                obj.transform.localPosition = Vector3.zero;
                obj.transform.localScale = Vector3.one;
                obj.transform.localRotation = Quaternion.identity;

                if (isGotCard)
                {
                    obj.SetData(data.CardDataList[i], isRecieveCard, OnClick);
                }
                else
                {    
                    // Cards that are not found get null card data, but still get the received flag
                    // and the click handler.
                    obj.SetData(null, isRecieveCard, OnClick);
                }
            }

            line.SetActive(lineVisible);
        }

        private void OnClick(CardView cardView)
        {
            // The popup reloads the card data from the repository by name and carries the clicked
            // card's level.
            var card = cardView.GetCardInfo();

            var popup = new ModalModule.OpenDetailCardPopup();
            popup.CardData = CardDataRepository.GetCardData(card.CardName);
            popup.Level = card.Level;
            popup.SetupUpgrade = true;
            popup.IsRelativeCardPopup = true;
            popup.Dispatch(null);
        }
    }
}
