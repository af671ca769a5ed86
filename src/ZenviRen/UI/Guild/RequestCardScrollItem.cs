/*
 * Renders one row of the request-card scroll list, with one child button per card slot. Awake
 * collects the buttons in hierarchy order and builds matching lists of selector, card view and
 * count text, so one index refers to the same slot in all four lists. A click dispatches a request
 * popup for the card at that slot. SetData fills the slots from RequestCardScrollData and hides
 * any extra buttons. It marks each card as upgradable or in progress by comparing the owned count
 * with the count needed.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Guild;
using ZenviRen.UI.StateSelector;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.Guild
{
	using static ZenviRen.Data.DB;
	using CardData = EvtaRel.Data.CardData;
	public class RequestCardScrollItem : ScrollItem
	{
		private List<Button> buttonList;

		private List<StateSelector_V3> selectorList = new List<StateSelector_V3>();

		private List<CardView> cardViewList = new List<CardView>();

		private List<global::UnityEngine.UI.Text> countTextList = new List<global::UnityEngine.UI.Text>();

		private RequestCardScrollData data;

		protected override void Awake()
		{
			base.Awake();
			buttonList = new List<Button>(GetComponentsInChildren<Button>());
			foreach (Button button in buttonList)
			{
				// The sibling index is captured per button, so the buttons must be direct siblings
				// in CardRowList order. data is read when the click happens, so a click always
				// uses the latest SetData.
				int index = button.transform.GetSiblingIndex();
				button.onClick.AddListener(delegate
				{
					new CardRequestAndSupportPopup.Show_RequestCard
					{
						CardRow = data.CardRowList[index]
					}.Dispatch();
					SoundModule.PlayUISound(UISound.Click, button.gameObject);
				});
				selectorList.Add(button.GetComponent<StateSelector_V3>());
				cardViewList.Add(button.GetComponentInChildren<CardView>());
				countTextList.Add(button.transform.FindChildByName<global::UnityEngine.UI.Text>("Text_Status"));
				// Disables the detail handler so that a press on the card opens the request popup
				// only.
				button.GetComponentInChildren<ShowDetailCardPointerHandler>().enabled = false;
			}
		}

		public override void SetData(IScrollItemData scrollData)
		{
			data = scrollData as RequestCardScrollData;
			for (int i = 0; i < buttonList.Count; i++)
			{
				// There are more buttons than rows, so the extras are hidden; a row with 2 cards
				// and 4 buttons shows slots 0 and 1.
				if (i >= data.CardRowList.Count)
				{
					buttonList[i].SetActive(false);
					continue;
				}
				CardRow cardRow = data.CardRowList[i];
				CardData cardData = CardDataRepository.GetCardData(cardRow.cardName.RawValue);
				int requiredCount = CardLevelUpRepository.GetRequiredCount(cardData.rarity, cardRow.level);
				// At level 1, both owned and target gain one. For example, extra 2 with required 3
				// gives 3/4, which is in progress, while at level 2, extra 3 with required 3 gives
				// 3/3, which is upgradable.
				int ownedCount = ((cardRow.level != 1) ? cardRow.extra : (cardRow.extra + 1));
				int targetCount = ((cardRow.level != 1) ? requiredCount : (requiredCount + 1));
				cardViewList[i].Set(cardData, cardRow.level);
				if (ownedCount >= targetCount)
				{
					selectorList[i].Set("Status_Upgradable");
				}
				else
				{
					selectorList[i].Set("Status_Progress");
					// The count text is written only in the progress state.
					countTextList[i].text = $"{ownedCount}/{targetCount}";
				}
				buttonList[i].SetActive(true);
			}
		}
	}
}
