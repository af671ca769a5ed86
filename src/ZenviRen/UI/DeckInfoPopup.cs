/*
 * Shows a read-only view of another user's deck, including the leader name, the leader description
 * and the cards with their levels. Awake deactivates the object before base.Awake runs. It wires
 * the background and confirm button to Close and collects the card view slots under deckRoot once.
 * A Show message fills those slots from the DeckInfo it carries and then opens the popup.
 */
namespace ZenviRen.UI
{
	using Melvezo;
	using System.Collections.Generic;
	using TMPro;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// 상대/다른 유저의 덱 정보를 보여주는 Popup
	/// </summary>
	public class DeckInfoPopup : BasePopup
	{
		public class Show : MessageBase
		{
			public EvtaRel.DeckInfo DeckInfo;
		}

		[SceneObject("./Background")] private BackgroundTrigger bgTrigger;

		[SceneObject("./LeaderTitleText")] private Text leaderNameText;
		[SceneObject("./DescriptionText")] private Text descriptionText;

		[SceneObject("./DeckCardList")] private Transform deckRoot;
		[SceneObject("./ConfirmButton")] private Button confirmButton;

		private List<CardView> cardList;

		protected override void Awake()
		{
			this.gameObject.SetActive(false); // 기본값 비활성화
			base.Awake();

			this.bgTrigger.AddListener(this.Close);
			this.confirmButton.onClick.AddListener(Close);

			this.cardList = new List<CardView>(deckRoot.GetComponentsInChildren<CardView>());
		}

		[Handler]
		private void ShowPopup(Show msg)
		{
			EvtaRel.DeckInfo deckInfo = msg.DeckInfo;

			// The same LeaderCard key is used twice: for the card table, which gives the name
			// alias, and for the leader repository, which gives the description.
			var LeaderCard = ZenviRen.Data.DB.CardDataRepository.GetCardData(deckInfo.LeaderCard);
			var leaderNameAlias = LeaderCard.currentAliasKey;

			var leaderData = ZenviRen.Data.DB.LeaderDataRepository.Find(deckInfo.LeaderCard);

            // 리더 정보 셋팅
            leaderNameText.SetTextTranslator(leaderNameAlias);

			// The leader's trigger values are passed as arguments when the description text is
			// translated.
			var leaderValues = ZenviRen.Data.DB.LeaderDataRepository.GetLeaderTriggerValue(leaderData.Name).ToArray();
			this.descriptionText.SetTextTranslator(leaderData.DescKey, leaderValues);

            // 카드 정보
            for (int i = 0; i < deckInfo.Cards.Count; i++)
			{
				// Cards.Count must not exceed the number of CardView slots collected in Awake,
				// since each card is written into slot i.
				var card = deckInfo.Cards[i];
				var cardTable = ZenviRen.Data.DB.CardDataRepository.GetCardData(card.CardName);
				// Only the first Cards.Count slots are set; any remaining slots are hidden below.
				this.cardList[i].gameObject.SetActive(true);
				// The level shown is the one stored in the DeckInfo.
				this.cardList[i].Set(cardTable, card.Level);
            }
			for (int i = deckInfo.Cards.Count; i < this.cardList.Count; i++)
			{
				this.cardList[i].gameObject.SetActive(false);
			}

			Open();
		}
    }
}
