/*
 * Serializable record that pairs a card name and its asset bundle name with a placement transform.
 */
using UnityEngine;

namespace ZenviRen.AssetBundle
{
	[System.Serializable]
	public class CardOffsetSetterData
	{
		#region Member Fields
		public string CardName;
		public string CardAssetBundleName;
		public CardOffsetSetterTransform Transform = new CardOffsetSetterTransform();

		#endregion
	}
}
