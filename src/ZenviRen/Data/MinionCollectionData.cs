/*
 * Minion collection record that Json.NET serializes through its fields, because
 * MemberSerialization.Fields ignores properties.
 */
using ZenviRen.Protocol;
using UnityEngine;
using Newtonsoft.Json;
using Sirenix.OdinInspector;

namespace ZenviRen.Data
{
	[JsonObject(MemberSerialization.Fields)]
	public class MinionCollectionData
	{
		public MinionCollectionData()
		{
			
		}

		public string Name;

		public string DisplayNameKey;

		public string DisplayName;

		public string TeamDescriptionKey;

		public string TeamDescription;

		/// <summary>
		/// Unlike CollectionData's list, card names are held here as a single string.
		/// </summary>
		public string CardNameList;
	}
}
