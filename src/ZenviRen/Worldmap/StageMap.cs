/*
 * Shows one page of campaign stages and lets the player move to the neighbouring pages. Initialize
 * takes a stage group and does several things: it sets the chapter and location labels, enables
 * the previous and next buttons only for reachable pages, fills a horizontal scroll list with one
 * item per stage, and loads the background sprite. FindStageItem and both button handlers read the
 * stored Data, so Initialize must run before them. A page change first dispatches an AddHistory
 * message that carries the change action, then runs that same action, which dispatches
 * ChangeChapter with the new page number.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using Melvezo;
using IxmeZa;
using static MVStateModule;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static TextTranslatorEx;

namespace ZenviRen.Worldmap
{
	using static ZenviRen.Data.DB;
	public partial class StageMap : MonoBehaviour
	{
		[SerializeField] private Text chapterText;
		[SerializeField] private Text locationText;
		[SerializeField] private Button nextButton;
		[SerializeField] private Button prevButton;
		[SerializeField] private MVScrollRect scrollRect;
		[SerializeField] private Image stageBackground;
		[SerializeField] private Text worldLocationText;
		public CampaignStageGroupData Data { get; private set; }

		/// <summary>
		/// Registers with GameSystem here and unregisters in OnDestroy, so the object is known to
		/// it only while alive.
		/// </summary>
		void Awake()
		{
			GameSystem.RegisterObject(this);
			scrollRect.Init();
			prevButton.onClick.AddListener(OnClickPrev);
			nextButton.onClick.AddListener(OnClickNext);
		}

		void OnDestroy()
		{
			GameSystem.UnregisterObject(this);
		}

		public void Initialize(CampaignStageGroupData data)
		{
			Data = data;

			var chapter = data.ChapterNum;
			var worldLocation = data.WorldLocationKey;
			var location = data.LocationKey;

			TextTranslatorEx.SetTextData(chapterText, Language.English, FontEnum.BMDOHYEON);
			TextTranslatorEx.SetTextData(chapterText, Language.Korean, FontEnum.BMDOHYEON);
			TextTranslatorEx.SetTextTranslator(chapterText, "Text/StageMap/ChanpterFormat", chapter);
			TextTranslatorEx.SetTextTranslator(worldLocationText, worldLocation);
			TextTranslatorEx.SetTextTranslator(locationText, location);

			// For page 1 this asks about page 0, and the data manager's reachability answer alone
			// decides whether the button works.
			prevButton.interactable = CampaignStageDataManager.IsReachableStageGroupData(data.Page - 1);
			nextButton.interactable = CampaignStageDataManager.IsReachableStageGroupData(data.Page + 1);

			var itemList = new List<IScrollItemData>();
			var queue = new Queue<CampaignStageData>(data.Stages);
			int index = 0;
			// Stays -1 when no stage is in the ToClear state; if several are, the last one's index
			// wins.
			int target = -1;
			while (queue.Count > 0)
			{
				var stage = queue.Dequeue();
				itemList.Add(new StageInfoScrollData { StageData = stage });

				if (stage.ClearData.State == StageState.ToClear)
				{
					target = index;
				}
				index++;
			}
			scrollRect.SetData(itemList);
			scrollRect.SetAlignCenter();

			// When the stage to clear is the last item, the list gets right padding of half the
			// canvas width plus 34 and scrolls fully right; e.g. 5 stages with index 4 to clear
			// and a 1280-wide canvas give padding 674. With no stages, target -1 equals index - 1,
			// so this branch also runs.
			if (target == index - 1)
			{
				var rect = transform.root.GetComponentInChildren<Canvas>().GetComponent<RectTransform>().rect;
				scrollRect.content.GetComponent<HorizontalLayoutGroup>().padding.right = (int)(rect.width * 0.5f) + 34;
				scrollRect.horizontalNormalizedPosition = 1f;
			}

			var imgPath = "Images/StageMap/" + data.BackgroundImage;
			var sprite = BundleResources.Load<Sprite>(imgPath);
			stageBackground.sprite = sprite;
		}

		public GameObject FindStageItem(int stageNumber)
		{
			// Matches the stage ID, not its display number; FindIndex yields -1 when no stage has
			// that ID, and the method returns null when no scroll item carries the index.
			var index = Data.Stages.FindIndex(data => data.ID == stageNumber);
			var item = scrollRect.GetItemList().Find(scrollItem => scrollItem is StageInfoScrollItem && (scrollItem as StageInfoScrollItem).Index == index);

			if (item == null)
				return null;

			return item.gameObject;
		}

		void OnClickPrev()
		{
			var pageNo = Data.Page - 1;
			// The page number is computed before the closure, so the action kept in history
			// replays the same page even after Data changes.
			Action action = () =>
			{
				var msg = new ChangeChapter();
				msg.PageNo = pageNo;
				msg.Dispatch();
			};

            AddHistory addHistory = new AddHistory
            {
                Name = "Scroll",
                Action = action
            };
            // History is recorded before the page change runs.
            addHistory.Dispatch();
            action();

            SoundModule.PlayUISound(UISound.Click, prevButton.gameObject);
		}

		void OnClickNext()
		{
			var pageNo = Data.Page + 1;
			Action action = () =>
			{
				var msg = new ChangeChapter();
				msg.PageNo = pageNo;
				msg.Dispatch();
			};

            AddHistory addHistory = new AddHistory
            {
                Name = "Scroll",
                Action = action
            };
            addHistory.Dispatch();
            action();

			SoundModule.PlayUISound(UISound.Click, nextButton.gameObject);		
		}

		/// <summary>
		/// Message telling listeners which page to show.
		/// </summary>
		public class ChangeChapter : MessageBase
		{
			public int PageNo;
		}
	}
}
