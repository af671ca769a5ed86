/*
 * Loads a table from the encoded JSON asset "Data/MissionObjectiveData" at construction, mapping
 * each ObjectiveType to a description key. Lookups return that key as is or translated through
 * DB.LocalizationDataRepository.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Data;
using IxmeZa;
using UnityEngine;

namespace ZenviRen.Data
{
	public class MissionObjectiveDataRepository
	{
		readonly Dictionary<ObjectiveType, MissionObjectiveData> Data;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MissionObjectiveDataRepository()
		{
			Data = BundleResources.LoadEncodedJson<Dictionary<ObjectiveType, MissionObjectiveData>>("Data/MissionObjectiveData");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetObjectiveDesc(ObjectiveType type)
		{
			// The indexer throws KeyNotFoundException for a type missing from the loaded table; it
			// does not fall back.
			return DB.LocalizationDataRepository.TranslateText(Data[type].DescKey);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetObjectiveDescKey(ObjectiveType type)
		{
			return Data[type].DescKey;
		}
	}

	[Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
	public class MissionTargetData
	{
		public string DescKey;
	}
}
