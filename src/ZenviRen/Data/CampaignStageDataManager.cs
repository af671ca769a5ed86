namespace ZenviRen.Data
{
	using EvtaRel.Duel;
	using Melvezo;
	using IxmeZa;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using UnityEngine;

	/// <summary>
	/// 캠페인 스테이지 데이터 관리자
	/// </summary>
	public class CampaignStageDataManager
	{
		/// <summary>
		/// 스테이지 데이터 경로
		/// </summary>
		private readonly string stageDataPath;

		public Dictionary<int, CampaignStageData> stageDataTable;

		/// <summary>
		/// 그룹 데이터 경로
		/// </summary>
		private readonly string stageGroupDataPath;

		/// <summary>
		/// 스테이지 그룹 데이터 테이블. 진행상황에 대해서 아직 아무런 인식도 가지지 않는다. 따라서 단순히 Table과 동일하다고 생각하면 된다.
		/// </summary>
		private Dictionary<int, CampaignStageGroupData> stageGroupDataTable;

		public CampaignStageDataManager()
		{
			stageDataPath = @"StageTable/CampaignStageData";
			stageGroupDataPath = @"StageTable/CampaignStageGroupData";
		}

		/// <summary>
		/// 스테이지 데이터를 불러온다: 그룹 데이터와는 연관이 없다 (Load 순서 지킬 필요 없음)
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadStageData()
		{
			if (stageDataTable != null)
			{
				return;
			}

			// The table is loaded only once; later calls return at the guard above.
			this.stageDataTable = BundleResources.LoadEncodedJson<Dictionary<int, CampaignStageData>>(stageDataPath, new StageDataConverter());
			List<int> stageIDs = this.stageDataTable.Keys.ToList();
			// Sorting is needed because dictionary key order is not relied on for the next-stage
			// chain.
			stageIDs.Sort();

            // Stops one short so the highest ID gets no successor; e.g. IDs 1, 2, 5 link 1 to 2
            // and 2 to 5.
            for (int i = 0; i < stageIDs.Count - 1; i++)
			{
                stageDataTable[stageIDs[i]].SetNextStageID(stageIDs[i + 1]);
			}
		}

		/// <summary>
		/// 스테이지 그룹 데이터를 불러온다. 스테이지 데이터가 먼저 로드되어 있어야 한다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadStageGroupData()
		{
			if (stageGroupDataTable != null)
			{
				return;
			}

			// Stage data must already be loaded, since group filling below reads stageDataTable.
			this.stageGroupDataTable = BundleResources.LoadEncodedJson<Dictionary<int, CampaignStageGroupData>>(stageGroupDataPath);

			foreach (KeyValuePair<int, CampaignStageGroupData> pair in stageGroupDataTable)
			{
				CampaignStageGroupData groupData = pair.Value;
				groupData.Stages = new List<CampaignStageData>();
                // IDs inside the range with no stage row are skipped, so a group can hold fewer
                // stages than its range spans.
                for (int stageID = groupData.StageIDFrom; stageID <= groupData.StageIDTo; stageID++)
                {
					if (!this.stageDataTable.ContainsKey(stageID))
					{
						continue;
					}
					groupData.Stages.Add(this.stageDataTable[stageID]);
                }
			}
		}

		/// <summary>
		/// 진행상황을 로드한다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadProgress()
		{
			if (JoinBattleLineModule.IsTutorial)
			{
				JoinBattleLineModule lineModule = Melvezo.GameSystem.FindModule<JoinBattleLineModule>();

				int[] clearedStageIDs = lineModule.GetClearedCampaignStageIDs();

				for (int i = 0; i < clearedStageIDs.Length; i++)
				{
					int clearedStageID = clearedStageIDs[i];
					// A fresh clear data with count 1 replaces the default; a cleared ID missing
					// from the table throws here.
					this.stageDataTable[clearedStageID].ClearData = new StageClearData(1);
					this.stageDataTable[clearedStageID].ClearData.State = StageState.Cleared;
				}

				// Run after marking cleared stages, so the first stage not in the NotCleared state
				// becomes the one to play.
				this.stageDataTable[this.GetSucceedingStageID()].ClearData.State = StageState.ToClear;
				return;
			}

			//클리어 최대스테이지
			int playerLastStoryId = 0;
			StoryHistoryModule.GetMaxFinishedQuery getMaxFinishedQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.CampaignStage, StageDifficulty.Normal);
			if (getMaxFinishedQuery.Query())
			{
                playerLastStoryId = getMaxFinishedQuery.LastID;
			}
            else
			{
				// With no history, only the first stage in table order is opened; the other states
				// are left as they were.
				var firstData = this.stageDataTable.First();
				firstData.Value.ClearData.State = StageState.ToClear;
				return;
			}
			//최근데이터 이전도 다 클리어가 된 상태: 사용자 커스텀 스테이지의 경우 이럴 수 있음
			//다음 스테이지가 해금되지 못하는 것을 판단하는 변수
			bool isFirstToClear = false;

            // Relies on the table enumerating in ascending ID order so the first stage past the
            // last cleared one becomes ToClear and all later ones NotCleared.
            foreach (KeyValuePair<int, CampaignStageData> pair in this.stageDataTable)
			{

				//플레이어의 history에 해당스테이지까지 다 기입했다면: 클리어
				if (pair.Value.ID <= playerLastStoryId)
				{
					pair.Value.ClearData.State = StageState.Cleared;
					continue;
				}

				//최근 스테이지는 클리어 바로 전이므로 isFirstToClear의 최초값은 false이다.
				if (isFirstToClear)
				{
					pair.Value.ClearData.State = StageState.NotCleared;
					continue;
				}

				pair.Value.ClearData.State = StageState.ToClear;
				isFirstToClear = true;
			}
		}

		/// <summary>
		/// 전체 스테이지 클리어 상황 초기화
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResetProgress()
		{
			if (this.stageDataTable == null)
			{
				return;
			}

			foreach (KeyValuePair<int, CampaignStageData> pair in this.stageDataTable)
			{
				StageClearData clearData = pair.Value.ClearData;
				// Both count and state are reset; LoadProgress must run again to restore them.
				clearData.ClearCount = 0;
				clearData.State = StageState.NotCleared;
			}
		}

		/// <summary>
		/// 배틀라인에서 정보 조회 및 변경에 사용됨.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CampaignStageData GetStageDataByID(int id)
		{
			// Throws on an unknown ID; use ContainsStageData first when the ID may be absent.
			return this.stageDataTable[id];
		}

		/// <summary>
		/// 사용에 주의!
		/// </summary>
		/// <param name="stageID"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ContainsStageData(int stageID)
		{
			return this.stageDataTable.ContainsKey(stageID);
		}

		/// <summary>
		/// '특정 스테이지'가 클리어 되었는지 여부를 구한다.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsStageCleared(int id)
		{
			return this.stageDataTable.ContainsKey(id) && this.stageDataTable[id].ClearData.State == StageState.Cleared;
		}

		/// <summary>
		/// '다음 진행 스테이지 ID'를 구한다.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetSucceedingStageID()
		{
			// Keeps the last Cleared ID seen, returned only when every stage is Cleared; 0
			// if the table is empty.
			int lastClearedStageID = 0;

			foreach (KeyValuePair<int, CampaignStageData> pair in this.stageDataTable)
			{
				CampaignStageData stageData = pair.Value;
				if (stageData.ClearData.State == StageState.Cleared)
				{
					lastClearedStageID = stageData.ID;
					continue;
				}

				// The first stage in enumeration order that is not Cleared is returned, so
				// this relies on states set by LoadProgress.
				return stageData.ID;
			}

			return lastClearedStageID;
		}

		/// <summary>
		/// 첫 번째 스테이지 ID를 구한다.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetFirstStageID()
		{
			// First and Last follow the dictionary's enumeration order, not the smallest or
			// largest ID.
			return this.stageDataTable.First().Value.ID;
		}

		/// <summary>
		/// 마지막 스테이지 ID를 구한다.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetLastStageID()
		{
			return this.stageDataTable.Last().Value.ID;
		}

		/// <summary>
		/// 해당 스테이지 ID가 속한 챕터 번호를 구한다.
		/// </summary>
		/// <param name="stageID"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int GetChapterNumByStageID(int stageID)
		{
			return this.GetStageGroupDataByStageID(stageID).ChapterNum;
		}

		/// <summary>
		/// 해당 스테이지 그룹을 구한다.
		/// </summary>
		/// <param name="pageNo"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CampaignStageGroupData GetStageGroupData(int pageNo)
		{
			return stageGroupDataTable[pageNo];
		}

		/// <summary>
		/// 해당 스테이지 ID를 가지는 스테이지 그룹을 구한다.
		/// </summary>
		/// <param name="stageID"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CampaignStageGroupData GetStageGroupDataByStageID(int stageID)
		{
			foreach (KeyValuePair<int, CampaignStageGroupData> pair in stageGroupDataTable)
			{
				if (!pair.Value.Contains(stageID))
				{
					continue;
				}

				return pair.Value;
			}

			// Thrown when no group range includes the ID, so callers must pass a stage covered by
			// some group.
			throw new InvalidOperationException($"StageID {stageID}를 포함하는 StageGroupData가 없습니다.");
		}

		/// <summary>
		/// '특정 페이지 번호'를 구할 수 있는 상황인지 판단한다.
		/// </summary>
		/// <param name="pageNo"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsReachableStageGroupData(int pageNo)
		{
			if (!this.stageGroupDataTable.TryGetValue(pageNo, out CampaignStageGroupData pageData))
			{
				return false;
			}

			// Throws through GetStageGroupDataByStageID if the next stage lies in no group.
			int succeedingStageID = this.GetSucceedingStageID();
			CampaignStageGroupData succeedingData = GetStageGroupDataByStageID(succeedingStageID);

			// A page is reachable when it is at or before the page of the stage to play next.
			return pageData.Page <= succeedingData.Page;
		}

		/// <summary>
		/// StoryHistory에 의존해 Stage의 ID로 해당 Stage의 상태를 파악한다
		/// </summary>
		/// <param name="stageId"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public StageState GetStageClearStateFromUserDocument(int stageId)
		{
			int clearedId;

			if (!ContainsStageData(stageId))
			{
				return StageState.NotCleared;
			}

			clearedId = -1;
			var getMaxFinishedQuery = new StoryHistoryModule.GetMaxFinishedQuery(DuelParameter.DuelType.CampaignStage, StageDifficulty.Normal);

			// The do-while(false) lets each fallback break out to the shared checks below.
			do
			{
                //기본적으로 사용자의 story history에 있는 튜토리얼ID로 지정
				if (getMaxFinishedQuery.Query())
				{
                    clearedId = getMaxFinishedQuery.LastID;
					break;
				}

				//튜토리얼에 해당 값이 없으면 마지막 클리어한 스테이지로 지정하려는 시도
				if (!JoinBattleLineModule.IsTutorial)
				{
					break;
				}

				var lineModule = Melvezo.GameSystem.FindModule<JoinBattleLineModule>();
				var clearedStageIDs = lineModule.GetClearedCampaignStageIDs();
				if (clearedStageIDs.IsNullOrEmpty())
				{
					break;
				}

                // Takes the last array element as the latest cleared stage, not the largest ID.
                clearedId = clearedStageIDs.Last();
                
			} while (false);


            //클리어 최대 스테이지
            //캠페인 스토리 히스토리부터 인식을 가져온다.	스토리 히스토리에 기록이 없으면 튜토리얼 클리어 최대값을 기준으로 계산한다.
            //튜토리얼의 경우:
            //요구는 이렇다: 
            //첫스테이지일 때 -> 다음(toClear)
            //기본적인 경우 with History -> stageID 기준 클리어 처리
            //클리어가 진행된 경우: stageID보다 하나 더 작은 스테이지가 clear, 클리어 상태에서 순차 검사해서 nextID를 가질 경우
            //-> 다음(ToClear)
            //with history의 값 없는 경우 튜토리얼 마지막 값으로 지정해서
            if (clearedId != -1)
            {
                // A cleared ID absent from the table makes every stage NotCleared.
                if (!this.ContainsStageData(clearedId))
                {
                    return StageState.NotCleared;
                }

                CampaignStageData lastCampaignData = this.stageDataTable[clearedId];
                if (stageId <= clearedId)
				{
                    return StageState.Cleared;
				}

                // Only the immediate successor of the last cleared stage is playable; the null
                // check keeps the final stage from matching.
                if (lastCampaignData.NextStageID == stageId && lastCampaignData.NextStageID != null)
				{
                    return StageState.ToClear;
                }

                return StageState.NotCleared;
            }

            //Story History와 튜토리얼 데이터의 마지막 기록 모두의 값이 없는 경우 (sampletest) 최초스테이지만 언락한다.
            KeyValuePair<int, CampaignStageData> minIndexStage = stageDataTable.OrderBy(key => key.Key).First();

            if (minIndexStage.Key == stageId)
            {
                return StageState.ToClear;
            }

            return StageState.NotCleared;
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Melvezo.Handler("update_story")]
		void OnHandler(MVTCG.Network.ServerDataModule.TableUpdated msg)
		{
			// Progress is rebuilt only when the server update includes the story table.
			if (msg.Changes.ContainsKey("story"))
			{
				this.LoadProgress();
			}
		}
	}
}
