/*
 * Shows the deck editor's card binder as rows of card slots in a recycling scroll view, driven by
 * messages. OnSetBinder splits the incoming card list into rows of BinderScrollItem.slotCount
 * cards, hands them to the scroll rect and updates the count label. Later handlers look up visible
 * slots by card name or index, scroll to the row holding a card, or refresh one slot in place. The
 * sort, filter and reset buttons only dispatch messages, and the button labels change when the
 * SortBinder, ApplyFilter or InitializeDeckEditor messages are handled. Awake sets the shared slot
 * count before the scroll rect is initialised, so rows are built with the right width.
 */
namespace ZenviRen.UI.DeckEditor
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;
	using Melvezo;
	using ZenviRen.UI;
	using ZenviRen.DeckEditor;
	using ZenviRen.Sound;
	using ZenviRen;
	using ZenviRen.Localization;

	//============================================================================================================================
	// 덱 카드 슬롯 리스트
	//============================================================================================================================
	public class BinderContainer : MVUIPartBehaviour
	{
		/// <summary>
		/// Shown only when the current card list produces no rows.
		/// </summary>
		[SerializeField] private GameObject noResult;
		/// <summary>
		/// Carries no data and is dispatched as a signal when the filter button is clicked.
		/// </summary>
		public class Call_CardFilterPopup : MessageBase { }

		// Private Fields ==============================================
		[SceneObject("./NumberOfCardsText")]
		private Text cardCountText;
		[SceneObject("./SortPopupPos")]
		private Transform sortPopupPos;
        [SceneObject("./SortButton")]
        private Button sortButton;
        [SceneObject("./SortButton/Text")]
        private Text sortButtonText;
        [SceneObject("./FilterButton")]
        private Button filterButton;
        [SceneObject("./FilterButton/Text")]
        private Text filterButtonText;
        [SceneObject("./Button_Reset")]
        private Button resetButton;

        [SceneObject("./ScrollRect")]
		private MVScrollRect scrollRect;

		private List<CardElement> currentCardList;
		/// <summary>
		/// Rarity until InitializeDeckEditor or SortBinder replaces it, and passed to the sort
		/// popup so it opens on the current choice.
		/// </summary>
		private SortType sortType = SortType.Rarity;

		// Methods =====================================================
		protected override void Awake()
		{
			base.Awake();
			this.sortButton.onClick.AddListener(() => {
				new BinderSortPopup.Show
				{
					Button = sortPopupPos,
					SortType = this.sortType,
				}.Dispatch();
				SoundModule.PlayUISound(UISound.Click, sortButton.gameObject);
			});

			this.filterButton.onClick.AddListener(() => {
				new Call_CardFilterPopup().Dispatch();
				SoundModule.PlayUISound(UISound.Click, filterButton.gameObject);
			});

			this.resetButton.onClick.AddListener(() =>
			{
				SoundModule.PlayUISound(UISound.Click, filterButton.gameObject);

				// Reset is sent as an ordinary ApplyFilter with UseFilter off, an empty name and
				// int.MaxValue in every numeric field, the same message type OnFilterBinder
				// handles.
				FilterData filterData = new FilterData
				{
					UseFilter = false,
					CardName = string.Empty,
					Cost = int.MaxValue,
					Rarity = int.MaxValue,
					Star = int.MaxValue,
					Level = int.MaxValue,
					CardType = int.MaxValue,
					Synergy = int.MaxValue,
					Ability = int.MaxValue,
					Season = int.MaxValue
				};

				new CardFilterPopup.ApplyFilter
				{
					FilterData = filterData
				}.Dispatch();
			});

            // The label starts as "not in use" until InitializeDeckEditor reports the saved
            // filter.
            UpdateFilterButton(false);

            // Tall screens get four slots per row: 2400x1080 gives 2.22, so 4, and 1920x1080 gives
            // 1.78, so 3; the static value is shared by every row item.
            float ratio = (float)Screen.height / (float)Screen.width;
            BinderScrollItem.slotCount = ratio > 2f ? 4 : 3;
			this.scrollRect.Init();
		}

		[Handler]
		private void OnSetBinder(DeckEditorMessage.SetBinderCardList msg)
		{
			currentCardList = msg.CardElementList;
			// Cards are consumed from a copy so the stored list stays intact.
			Queue<CardElement> cardQueue = new Queue<CardElement>(currentCardList);

			List<BinderScrollData> scrollData = new List<BinderScrollData>();
			BinderScrollData data = new BinderScrollData { CardElementList = new List<CardElement>() };
			// Cards fill rows in order: 7 cards with 3 slots give rows of 3, 3 and 1, and the last
			// partial row is added when the queue empties, so a full final row never leaves an
			// empty row behind.
			while (cardQueue.Count > 0)
			{
				data.CardElementList.Add(cardQueue.Dequeue());
				if (data.CardElementList.Count >= BinderScrollItem.slotCount)
				{
					scrollData.Add(data);
					data = new BinderScrollData { CardElementList = new List<CardElement>() };
				}
				else if (cardQueue.Count == 0)
				{
					scrollData.Add(data);
				}
			}

			TutorialModule tutorialModule = GameSystem.FindModule<TutorialModule>();
			bool isTutorialPlay = tutorialModule != null && tutorialModule.IsPlaying;
			// During the tutorial the scroll jumps at once instead of animating for half a second.
			float scrollDuration = isTutorialPlay ? 0 : 0.5f;
			this.scrollRect.SetData(scrollData, scrollDuration);
			this.scrollRect.SetAlignCenter();

			string count = currentCardList.Count.ToString();
			// When the list is filtered the shown count is coloured, for example "12 / 40" with 12
			// highlighted.
			if (currentCardList.Count != msg.TotalCardCount)
				count = string.Format("<color=#FF4E00FF>{0}</color>", currentCardList.Count);
			this.cardCountText.text = string.Format("{0} / {1}", count, msg.TotalCardCount);
			this.noResult.SetActive(scrollData.Count == 0);

		}

		[Handler]
		private void OnHandler(DeckEditorMessage.SetDeckCardList msg)
		{
			// Changes to the deck only refresh the rows already built.
			this.scrollRect.UpdateItemList();
		}

		[Handler]
		private void OnInitializeDeckEditor(DeckEditorMessage.InitializeDeckEditor msg)
		{
			this.UpdateSortButton(msg.SortType);
            // A missing FilterData counts as no filter.
            this.UpdateFilterButton(null != msg.FilterData && msg.FilterData.UseFilter);
        }

		[Handler]
		private void OnSortBinder(BinderSortPopup.SortBinder msg)
		{
			this.UpdateSortButton(msg.SortType);
		}

		[Handler]
		private void OnFilterBinder(CardFilterPopup.ApplyFilter msg)
		{
			this.UpdateFilterButton(msg.FilterData.UseFilter);
		}

		[Handler]
		private bool OnGetBinderCardSlot(DeckEditorMessage.GetBinderCardSlot msg)
		{
			// Only rows returned by GetItemList are searched, and the first slot whose card name
			// matches is stored in the message; empty slots are skipped by the null-conditional.
			foreach (ScrollItem item in this.scrollRect.GetItemList())
			{
				foreach (BinderCardSlot slot in (item as BinderScrollItem).slotList)
				{
					if (slot.CardData?.name == msg.CardName)
					{
						msg.BinderCardSlot = slot;
						return true;
					}
				}
			}
			return false;
		}

		[Handler]
		void OnGoToBinderItem(DeckEditorMessage.GoToBinderItem msg)
		{
			// Searches row data rather than built items, so a row not currently shown can still be
			// found; the first row holding the card is centred.
			List<IScrollItemData> dataList = scrollRect.GetData();
			for (int i = 0; i < dataList.Count; i++)
			{
				BinderScrollData binderScrollData = dataList[i] as BinderScrollData;
				bool findCard = binderScrollData.CardElementList.Exists(element => element.CardData.name == msg.FindCardName);
				if (findCard)
				{
					TutorialModule tutorialModule = GameSystem.FindModule<TutorialModule>();
					bool isTutorialPlay = tutorialModule != null && tutorialModule.IsPlaying;
					float scrollDuration = isTutorialPlay ? 0 : 0.5f;
					this.scrollRect.MoveToItem(i, MVScrollRect.SnapPosition.Center, scrollDuration);
					break;
				}
			}
		}

		[Handler]
		void OnUpdateDeckCard(DeckEditorMessage.UpdateBinderCard msg)
		{
			// Slots are matched by card index and only the first match is updated; a card that has
			// left the deck also plays its scale-up effect.
			foreach (ScrollItem item in this.scrollRect.GetItemList())
			{
				foreach (BinderCardSlot slot in (item as BinderScrollItem).slotList)
				{
					if (slot.CardIndex == msg.CardElement.Index)
					{
						slot.SetCard(msg.CardElement);
						if(!msg.CardElement.IsInDeck)
							slot.PlayCardScaleUp(0f);
						
						return;
					}
				}
			}
		}
		
		[Handler]
		void OnDeleteBinderNew(DeckEditorMessage.DeleteBinderNew msg)
		{
			// Same lookup as OnUpdateDeckCard, but the slot is only redrawn.
			foreach (ScrollItem item in this.scrollRect.GetItemList())
			{
				foreach (BinderCardSlot slot in (item as BinderScrollItem).slotList)
				{
					if (slot.CardIndex == msg.CardElement.Index)
					{
						slot.SetCard(msg.CardElement);
						return;
					}
				}
			}
		}

		private void UpdateSortButton(SortType type)
		{
			sortType = type;
			// Storing the type lets the next sort popup open with it selected.
			sortButtonText.CheckDefaultFont().text = CardListHelper.GetSortText(type);
		}

		private void UpdateFilterButton(bool useFilter){
			switch(useFilter){
				case true:{
					filterButtonText.SetTextTranslator("Text/DeckEditor/Filter/Use");
					break;
				}
				case false:{
					filterButtonText.SetTextTranslator("Text/DeckEditor/Filter/NotUse");
					break;
				}
			}
		}
	}
}
