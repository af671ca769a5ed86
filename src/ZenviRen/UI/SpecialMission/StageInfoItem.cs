/*
 * A list entry for one special mission stage. SetData stores the stage and sets the entry up from
 * it: the look for its clear state, the opponent leader card, the stage's order number and the
 * sub-quest markers. Clicking the button dispatches ShowSpecialMissionPopUp with the stored stage
 * ID, so SetData must run before any click.
 */
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI.SpecialMission
{
	using static ZenviRen.Data.DB;
	public class StageInfoItem : MVUIPartBehaviour
	{
		/// <summary>
		/// Gives 0 until SetData has supplied a stage.
		/// </summary>
		public int StageNumber
		{
			get
			{
				if (data == null)
				{
					return 0;
				}
				return data.Number;
			}
		}

		[Injection]
		private StoryHistoryModule storyModule;

		[SceneObject("./")]
		private StageInfoItemPresentation presentation;

		[SceneObject("./Button")]
		private Button button;

		[SceneObject("./CARD_Leader")]
		private CardView opponentLeader;

		[SceneObject("./StageNumberText")]
		private Text stageNumberText;

		[SceneObject("./SubQuest")]
		private Transform subQuestRoot;

		private List<StatusSelector> subQuestClearList;

		private StageDataBase data;

		protected override void Awake()
		{
			base.Awake();
			// One selector per child of SubQuest, in child order, collected once; the count of
			// markers comes from the scene.
			subQuestClearList = new List<StatusSelector>();
			for (int i = 0; i < subQuestRoot.childCount; i++)
			{
				subQuestClearList.Add(subQuestRoot.GetChild(i).GetComponent<StatusSelector>());
			}
			button.onClick.AddListener(delegate
			{
				SoundModule.PlayUISound(UISound.Click, null);
				SpecialMissionMessage.ShowSpecialMissionPopUp showSpecialMissionPopUp = new SpecialMissionMessage.ShowSpecialMissionPopUp();
				showSpecialMissionPopUp.StageID = data.ID;
				showSpecialMissionPopUp.Dispatch(null);
			});
		}

		public void SetData(StageDataBase data, StageDifficulty difficulty)
		{
			this.data = data;
			StageState state = data.ClearData.State;
			// States without a case leave the presentation as it was.
			switch (state)
			{
			case StageState.Cleared:
				presentation.Init_Cleared(difficulty);
				break;
			case StageState.NotCleared:
				presentation.Init_NotCleared();
				break;
			case StageState.ToClear:
				presentation.Init_ToClear(difficulty);
				break;
			}
			opponentLeader.Set(CardDataRepository.GetCardData(data.OpponentLeader), 1, 0);
			// The number shown is the stage's order from SpecialMissionDataManager, not
			// data.Number.
			FontManager.CheckDefaultFont(stageNumberText).text = SpecialMissionDataManager.GetStageOrderByID(data.ID).ToString();
			int subQuestClearCount = storyModule.GetSubQuestClearCount(data.ID);
			for (int i = 0; i < subQuestClearList.Count; i++)
			{
				// Each marker lights up while its index is below the clear count. With 3 markers
				// and 2 clears, the first two are "Active" and the third is "Deactive"; a count
				// above 3 lights all three.
				subQuestClearList[i].Set((i < subQuestClearCount) ? "Active" : "Deactive");
			}
		}
	}
}
