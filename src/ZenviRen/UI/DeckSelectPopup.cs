/*
 * Lets the player choose which deck becomes current. Initialize stores the deck list, the select
 * callback and the starting index. It also enables only the tabs whose deck has exactly 12 cards,
 * selects the starting tab and opens the popup. Each tab change runs SetDeckCard, which shows that
 * deck's cards, leader and description and records the index. Select dispatches
 * ChangeCurrentDeckIndex with that index, then SaveDeck, and then either runs the callback or
 * closes. Cancel and background close the popup and play the cancel sound.
 */
namespace ZenviRen.UI
{
	using System;
	using System.Collections.Generic;
	using Localization;
	using ZenviRen.Data;
	using UnityEngine;
	using UnityEngine.UI;
	using ZenviRen.Sound;
	using ZenviRen.UI.Tab;
	using Melvezo;
	using MVTCG.Network;
	using TMPro;
	using Newtonsoft.Json;

	public class DeckSelectPopup : BasePopup
	{
		[SceneObject("./Background")]
		private BackgroundTrigger bgTrigger;

		[SceneObject("./CARD_Leader")]
		private CardViewLayout leaderCard;
		[SceneObject("./DescriptionText")]
		private Text descriptionText;
		[SceneObject("./LeaderTitleText")]
		private Text titleText;

		[SceneObject("./CancelButton")]
		private Button cancelButton;
		[SceneObject("./SelectButton")]
		private Button selectButton;

		[SceneObject("./DeckCardList")]
		private Transform deckRoot;
		
		[SceneObject("./TabUI")]
		private TabUI tabUI;

		private List<CardViewImage> deckCardList;

		private List<DeckData> deckDataList;
		/// <summary>
		/// Stays -1 until Initialize runs, and afterwards follows the selected tab.
		/// </summary>
		private int currentIndex = -1;
		private Action onClickSelect;

		protected override void Awake()
		{
			base.Awake();

			this.bgTrigger.AddListener(() =>
			{
				this.Close();

				SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
			});

			this.cancelButton.onClick.AddListener(() =>
			{
				this.Close();

				SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject);
			});

			this.selectButton.onClick.AddListener(() =>
			{
				var msg = new DeckModule.ChangeCurrentDeckIndex();
				msg.Index = this.currentIndex;
                msg.Dispatch();

				new DeckEditor.DeckEditorMessage.SaveDeck().Dispatch();

				// The popup closes itself only when no callback was given; with a callback,
				// closing is left to the callback.
				if (onClickSelect != null)
				{
					onClickSelect();
				}
				else
				{ 
					this.Close();
				}

				SoundModule.PlayUISound(UISound.Confirm, selectButton.gameObject);
			});

			this.tabUI.onValueChange.AddListener(index =>
			{
				this.SetDeckCard(index);
			});

			deckCardList = new List<CardViewImage>(deckRoot.GetComponentsInChildren<CardViewImage>());
		}

		public void Initialize(Action onClickSelect, List<DeckData> deckDataList, int currentIndex)
		{
			this.onClickSelect = onClickSelect;
			this.deckDataList = deckDataList;
			this.currentIndex = currentIndex;

			// deckDataList needs at least tabUI.Count entries, which DeckSelector's five-entry
			// list provides. A deck counts as full at 12 cards, and any other count locks its tab.
			for(int i=0; i<this.tabUI.Count; ++i) // 덱이 꽉찬지 안 찬지에 따라서 인터렉션 및 캐릭터 잠금 건다
				this.tabUI.SetInteractable(i, deckDataList[i].CardDataList.Count == 12);

			this.tabUI.SetIndex(currentIndex, true);

			Open();
		}

		private void SetDeckCard(int index)
		{
			// 현재 선택된 덱 인덱스 변경
			currentIndex = index;

            // The selected deck's lists are indexed by slot number. They must hold at least as
            // many entries as there are image slots, which is why tabs for decks without 12 cards
            // are disabled.
            for (int i = 0; i < this.deckCardList.Count; i++)
			{
				var cardData = deckDataList[currentIndex].CardDataList[i];
				var cardLevel = deckDataList[currentIndex].CardLevelList[i];
				deckCardList[i].Set(cardData, cardLevel);
			}

			// The leader's card table is found by the leader's Name and always shown at level 1.
			var cardTable = ZenviRen.Data.DB.CardDataRepository.GetCardData(deckDataList[currentIndex].LeaderData.Name);
			var cardTitle = cardTable.currentAliasKey;
			this.leaderCard.Set(cardTable, 1);

			// A leader that is the player character shows the server user name when one is set.
			// Otherwise the leader's alias is translated.
			if(ZenviRen.Data.DB.LeaderDataRepository.IsPlayerCharacterName(cardTable.name))
			{
				var serverData = GameSystem.FindModule<ServerDataModule>();
				if (!serverData.UserName.IsNullOrEmpty())
				{
					this.titleText.CheckDefaultFont().text = serverData.UserName;
				}
				else
				{
					this.titleText.SetTextTranslator(cardTitle);
				}
			}
            else
            {
                this.titleText.SetTextTranslator(cardTitle);
            }

			var leaderData = deckDataList[currentIndex].LeaderData;
			// The trigger values come from the same leader name and fill the description
			// arguments, as in DeckInfoPopup.
			var leaderValues = ZenviRen.Data.DB.LeaderDataRepository.GetLeaderTriggerValue(deckDataList[currentIndex].LeaderData.Name).ToArray();
			this.descriptionText.SetTextTranslator(leaderData.DescKey, leaderValues);
		}
	}
}
