/*
 * Shows a guild card-request popup: a row of per-rarity request quotas for a guild level, plus a
 * scrolling list of card rows with sort, filter, reset and cancel controls. It is driven by its
 * nested messages. Show makes the popup active while it is invisible, waits a frame, builds the
 * quota row, fills the list and then opens. Update only replaces the sort, the filter and the
 * list. Hide closes the popup. The sort and filter buttons dispatch messages that carry the
 * popup's current sortType and filterData, so SetData must have run first for those values to be
 * meaningful.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.DeckEditor;
using ZenviRen.UI.Guild;
using ZenviRen.UI.Modal;
using ZenviRen.UI.StateSelector;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
	using static ZenviRen.Data.DB;
	using GuildLevelData = ZenviRen.Data.GuildLevelData;
	public partial class RequestCardListPopup : BasePopup
	{
		/// <summary>
		/// Template cloned for every quota entry except the one at the final index of the level's
		/// request list; cardItemLast is used for that final index.
		/// </summary>
		[SerializeField] private GameObject cardItem;
		[SerializeField] private GameObject cardItemLast;
		[SerializeField] private GameObject noResult;
		/// <summary>
		/// Opens the popup; GuildLevel selects the quota row, and the other fields seed the list
		/// state.
		/// </summary>
		public class Show : MessageBase
		{
			public int GuildLevel;

			public SortType SortType;

			public FilterData FilterData;

			public List<RequestCardScrollData> DataList;
		}

		/// <summary>
		/// Refreshes the sort, filter and list without rebuilding the quota row.
		/// </summary>
		public class Update : MessageBase
		{
			public SortType SortType;

			public FilterData FilterData;

			public List<RequestCardScrollData> DataList;
		}

		public class Hide : MessageBase
		{
		}

		[SceneObject("./")]
		private CanvasGroup canvasGroup;

		[SceneObject("./Background")]
		private BackgroundTrigger bgTrigger;

		[SceneObject("./SortButton")]
		private Button sortButton;

		[SceneObject("./SortButton/Text")]
		private global::UnityEngine.UI.Text sortButtonText;

		[SceneObject("./FilterButton")]
		private Button filterButton;

		[SceneObject("./FilterButton/Text")]
		private global::UnityEngine.UI.Text filterButtonText;

		[SceneObject("./RequestCardGroup")]
		private Transform requestCardGroup;

		[SceneObject("./ScrollRect")]
		private MVScrollRect scrollRect;

		[SceneObject("./Button_Reset")]
		private Button resetButton;

		[SceneObject("./CancelButton")]
		private Button cancelButton;

		private FilterData filterData;

		/// <summary>
		/// Stays Rarity only until the first SetData overwrites it.
		/// </summary>
		private SortType sortType = SortType.Rarity;

		[Handler]
		private IEnumerator Handler(Show msg)
		{
			// Kept transparent while active so nothing shows before the data is filled; the
			// one-frame yield comes before Initialize and SetData run.
			canvasGroup.alpha = 0f;
			base.gameObject.SetActive(true);
			yield return null;
			Initialize(msg.GuildLevel);
			SetData(msg.SortType, msg.FilterData, msg.DataList);
			canvasGroup.alpha = 1f;
			Open();
		}

		[Handler]
		private void Handler(Update msg)
		{
			SetData(msg.SortType, msg.FilterData, msg.DataList);
		}

		[Handler]
		private void Handler(Hide msg)
		{
			Close();
		}

		protected override void Awake()
		{
			base.Awake();
			cancelButton.onClick.AddListener(delegate
			{
				SoundModule.PlayUISound(UISound.Cancel, cancelButton.gameObject);
				Close();
			});
			scrollRect.Init();
			// Starts hidden after wiring, so the popup appears only through the Show handler.
			base.gameObject.SetActive(false);
			bgTrigger.AddListener(delegate
			{
				SoundModule.PlayUISound(UISound.Cancel, bgTrigger.gameObject);
				Close();
			});
			sortButton.onClick.AddListener(delegate
			{
				SoundModule.PlayUISound(UISound.Click, sortButton.gameObject);
				new RequestCardListSortPopup.Show
				{
					SortType = sortType
				}.Dispatch();
			});
			filterButton.onClick.AddListener(delegate
			{
				SoundModule.PlayUISound(UISound.Click, filterButton.gameObject);
				new ModalModule.OpenCardFilterPopup
				{
					FilterData = filterData
				}.Dispatch();
			});
			resetButton.onClick.AddListener(delegate
			{
				SoundModule.PlayUISound(UISound.Click, filterButton.gameObject);
				// Clears filtering by dispatching a FilterData with UseFilter false, an empty name
				// and the field values set below, rather than editing filterData directly.
				new CardFilterPopup.ApplyFilter
				{
					FilterData = new FilterData
					{
						UseFilter = false,
						CardName = string.Empty,
						Cost = int.MaxValue,
						Rarity = int.MaxValue,
						Star = int.MaxValue,
						Level = int.MaxValue,
						CardType = 7,
						Synergy = int.MaxValue,
						Ability = int.MaxValue,
						Season = int.MaxValue
					}
				}.Dispatch();
			});
		}

		private void Initialize(int level)
		{
			// Defaults to the dictionary's first entry when the level has no entry; First throws
			// if the dictionary is empty.
			KeyValuePair<int, GuildLevelData> keyValuePair = GuildDataRepository.GuildLevelDataDic.First();
			GuildLevelData guildLevelData = keyValuePair.Value;
			if (GuildDataRepository.GuildLevelDataDic.ContainsKey(level))
			{
				guildLevelData = GuildDataRepository.GuildLevelDataDic[level];
			}
			// Removes the previous quota items so a repeated Show does not stack duplicates.
			TransformExtMethod.ClearChildren(requestCardGroup);
			for (int i = 0; i < guildLevelData.CardRequestList.Count; i++)
			{
				CardRequestData cardRequestData = guildLevelData.CardRequestList[i];
				GuildMessage.CardRequestable cardRequestable = new GuildMessage.CardRequestable
				{
					CardRarity = cardRequestData.CardRarity
				};
				// Skips rarities whose CardRequestable query returns false; skipped entries leave
				// no item in the row.
				if (!cardRequestable.Query(null))
				{
					continue;
				}
				// The template choice goes by position in CardRequestList, not by the number of
				// items built, so if the final entry is skipped, only cardItem clones appear.
				if (i != guildLevelData.CardRequestList.Count - 1)
				{
					GameObject item = global::UnityEngine.Object.Instantiate<GameObject>(cardItem, requestCardGroup);
					item.SetActive(true);
					item.GetComponent<StateSelector_V3>().Set(cardRequestData.CardRarity.ToString());
					item.FindChildByName<global::UnityEngine.UI.Text>("Text").text = cardRequestData.Count.ToString();
					continue;
				}
				GameObject lastItem = global::UnityEngine.Object.Instantiate<GameObject>(cardItemLast, requestCardGroup);
				lastItem.SetActive(true);
				lastItem.GetComponent<StateSelector_V3>().Set(cardRequestData.CardRarity.ToString());
				lastItem.FindChildByName<global::UnityEngine.UI.Text>("Text").text = cardRequestData.Count.ToString();
			}
		}

		private void SetData(SortType sortType, FilterData filterData, List<RequestCardScrollData> DataList)
		{
			this.sortType = sortType;
			this.filterData = filterData;
			FontManager.CheckDefaultFont(sortButtonText).text = CardListHelper.GetSortText(sortType);
			UpdateFilterButton(filterData.UseFilter);
			scrollRect.SetData(DataList);
			// The no-result marker shows exactly when the list is empty, for example after a
			// filter matches nothing.
			noResult.SetActive(DataList.Count == 0);
		}

		private void UpdateFilterButton(bool useFilter)
		{
			if (useFilter)
			{
				filterButtonText.SetTextTranslator("Text/DeckEditor/Filter/Use");
			}
			else
			{
				filterButtonText.SetTextTranslator("Text/DeckEditor/Filter/NotUse");
			}
		}
	}
}
