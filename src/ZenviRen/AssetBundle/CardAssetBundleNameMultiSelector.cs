/*
 * Holds a serialized array of card asset bundle names, set in the Unity inspector and read by code
 * as a list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen.AssetBundle
{
	[System.Serializable]
	public class CardAssetBundleNameMultiSelector
	{
		#region Member Fields
		[SerializeField]
		private string[] selectedCardAssetBundleNames;
		#endregion

		#region Properties
		public List<string> SelectedCardAssetBundleNames
		{
			// Each read builds a new List from the array, so changes to the returned list leave
			// the serialized array as it was.
			get { return selectedCardAssetBundleNames.ToList(); }
			private set { }
		}
		#endregion
	}
}
