/*
 * Holds one card asset bundle name set in the Unity inspector and read through a property whose
 * setter discards values.
 */
using UnityEngine;

[System.Serializable]
public class CardAssetBundleNameSelector
{
	#region Member Fields
	[SerializeField]
	private string selectedCardAssetBundleName;
	#endregion

	#region Properties
	public string SelectedCardAssetBundleName
	{
		get { return selectedCardAssetBundleName; }
		private set { }
	}
	#endregion
}
