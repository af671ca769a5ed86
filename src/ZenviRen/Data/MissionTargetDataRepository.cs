/*
 * Turns a mission objective's target and condition strings into display text. Stage objectives are
 * sorted by ID range and built from stage and chapter numbers or an event title. Other targets are
 * looked up by string in the "Data/MissionTargetData" table and translated, falling back to the
 * raw string.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Data;
using Melvezo;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Data
{
	public class MissionTargetDataRepository
	{
		readonly Dictionary<string, MissionTargetData> Data;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MissionTargetDataRepository()
		{
			Data = BundleResources.LoadEncodedJson<Dictionary<string, MissionTargetData>>("Data/MissionTargetData");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTargetDesc(ObjectiveType type, string target)
		{
			switch (type)
			{
				case ObjectiveType.WinStage:
				case ObjectiveType.ClearStage:
					
					int stageID = target.ToInt();
					
					// The leading digit group picks the stage family; for example, 205012 / 100000
					// = 2 takes the special branch.
					switch (stageID / 100000)
					{
					case 1: // story, story hard

						string chapter = "story";
					
						int chapterNum = DB.CampaignStageDataManager.GetChapterNumByStageID(stageID);
						int stageNum = DB.CampaignStageDataManager.GetStageDataByID(stageID).Number;
						
						return $"{GetDesc(chapter)} {chapterNum}-{stageNum}";
						
					case 2: // special, special hard
						
						// The whole comma-joined string is one lookup key; if the table lacks it,
						// GetDesc returns it unchanged as the label.
						string specialMode = "special,special_hard";
						int specialChapter = DB.SpecialMissionDataManager.GetChapterNumberByID(stageID);
						int specialStageNum = DB.SpecialMissionDataManager.GetStageOrderByID(stageID);
						
						return $"{GetDesc(specialMode)} {specialChapter}-{specialStageNum}";
						
					case 4: // event story
						
						EventModeStageData eventmodeData = DB.EventModeDataRepository.GetStageData(stageID);

						return DB.LocalizationDataRepository.TranslateText(eventmodeData.TitleKey);
						
					// Any other family, such as 3, yields an empty description rather than the raw
					// ID.
					default:
						return string.Empty;
					}
				
				default:
					// Non-stage objectives use the target itself as the table key.
					return GetDesc(target);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetConditionDesc(ObjectiveType type, string condition)
		{
			switch (type)
			{
				case ObjectiveType.WinModeWithLeader:
					// A null card result falls back to the raw condition string instead of
					// throwing.
					CardData cardData = DB.CardDataRepository.GetCardData(condition);
					
					if (cardData != null)
						return DB.LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
					else return condition;
				default:
					return condition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		string GetDesc(string target)
		{
			// Null gives an empty string, while a key missing from the table is shown unchanged.
			if (target != null)
			{
				if (Data.TryGetValue(target, out var value))
				{
					return DB.LocalizationDataRepository.TranslateText(value.DescKey);
				}

				return target;
			}
			else
			{
				return string.Empty;
			}
		}
	}
}
