/*
 * Turns a batch of duel executions into presentation shots for the use guide. AddPresentation goes
 * through the executions in order and asks the TriggerShotFactory module for shots for each
 * PresentationTriggerExecution. The first one that yields shots has its parallel groups reordered,
 * is appended to the shots list, and ends the call.
 */
using System;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Data;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
	internal partial class UseGuidePresentationInterpreter : IPresentationInterpreter
	{
		public void AddPresentation(List<IExecution> executions)
		{
			if (executions.IsEmpty())
			{
				return;
			}
			
			foreach (var execution in executions)
			{
				if (execution is PresentationTriggerExecution castedExec)
				{
					var factory = GameSystem.FindModule<TriggerShotFactory>(); 
					var triggerShotList = factory.CreateShot( castedExec, executions, duel);
					if (triggerShotList != null && triggerShotList.Count > 0)
					{
						//같은 그룹 연출 Shot의 경우, 전체 재생 시간을 처리해준다.
						ProcessShotGroup(triggerShotList);
						
						foreach (var castedOne in triggerShotList)
						{
							shots.Add(castedOne);
						}

						// Returning here means later trigger executions in the same batch add no
						// shots.
						return;
					}
				}
			}
		}
		
		/// <summary>
		/// Shots are grouped by ShotGroupName, and unnamed shots are left in place. In a
		/// PlayParallel group, every member after the first loses its duration and is moved to the
		/// first member's index. For example, [A1, X, A2] has startIdx 0, and moving A2 gives [A2,
		/// A1, X].
		/// </summary>
		private void ProcessShotGroup(List<PresentationShotBase> list)
		{
			//같은 그룹 내의 연출
			Dictionary<string, List<PresentationShotBase>> uniquedTriggerShotDictionary = new Dictionary<string, List<PresentationShotBase>>();
			foreach (var elem in list)
			{
				var groupName = elem.ShotGroupName;
				if (!groupName.IsNullOrEmpty())
				{
					if (uniquedTriggerShotDictionary.ContainsKey(groupName) == false)
						uniquedTriggerShotDictionary[groupName] = new List<PresentationShotBase>();

					uniquedTriggerShotDictionary[groupName].Add(elem);
				}
			}

			foreach (var groupedPresentationShotList in uniquedTriggerShotDictionary.Values)
			{
				// The group type is read from the first member only.
				if (groupedPresentationShotList[0].ShotGroupType == ShotGroupType.PlayParallel)
				{
					int startIdx = list.IndexOf(groupedPresentationShotList[0]);
					
					for (var i = 1; i < groupedPresentationShotList.Count; ++i)
					{
						groupedPresentationShotList[i].RemoveDuration();
						list.Remove(groupedPresentationShotList[i]);
						list.Insert(startIdx, groupedPresentationShotList[i]);
					}
				}
			}
		}

		/// <summary>
		/// Accumulates shots across calls to AddPresentation; nothing in this class clears it.
		/// </summary>
		private List<IPresentationShot> shots; 
		private Duel duel;

		public UseGuidePresentationInterpreter(Duel duel)
		{
			this.duel = duel;
			shots = new List<IPresentationShot>();
		}
	}
}
