/*
 * Describes one collection with plain settable properties: its type, unlock key, localization keys
 * paired with display texts, member card names, progress reward and completion image.
 */
using System.Collections.Generic;
using ZenviRen.Protocol;
using UnityEngine;

namespace ZenviRen.Data
{
	public class CollectionData
	{
		public CollectionData()
		{
			
		}

		public string Name
		{
			get;
			set;
		}

		public CollectionType Type
		{
			get;
			set;
		}

		public string UnlockKey
		{
			get;
			set;
		}

		public string DisplayNameKey
		{
			get;
			set;
		}

		/// <summary>
		/// DisplayName is stored beside DisplayNameKey as a separate value, and nothing here
		/// derives one from the other.
		/// </summary>
		public string DisplayName
		{
			get;
			set;
		}

		public string TeamDescriptionKey
		{
			get;
			set;
		}

		public string TeamDescription
		{
			get;
			set;
		}

		public List<string> CardNameList
		{
			get;
			set;
		}
		
		public ProgressRewardData Rewards
		{
			get;
			set;
		}

		public string CompleteProductImage
		{
			get;
			set;
		}
		
	}
}
