/*
 * Loads assets from bundles as chores that yield a nested loader through ChoreReturn.Control and
 * then return its Value as the result. Card loads pick a bundle from the card name. They fall back
 * step by step from the high-quality bundle to the default one and finally to a placeholder card.
 */
using System.Collections.Generic;
using EvtaRel.Data;
using Melvezo;
using UnityEngine;

namespace ZenviRen.AssetBundle;

public static partial class AssetBundleManager
{
	public static IEnumerator<ChoreReturn<T>> LoadAssetAsync<T>(string bundleName, string assetName, bool showErrorLog) where T : Object
	{
		if (Module == null)
		{
			yield return ChoreReturn.Return<T>(null);
		}
		// The result is read from wait.Value only after the Control step has handed the nested
		// load to the caller.
		var wait = WaitFor.Return<T>(Module.LoadAssetAsync<T>(bundleName, assetName, showErrorLog));
		yield return (ChoreReturn<T>)ChoreReturn.Control(wait);
		yield return ChoreReturn.Return<T>(wait.Value);
	}

	public static IEnumerator<ChoreReturn<T>> LoadCardAssetAsync<T>(string cardName, string assetName, bool showErrorLog) where T : Object
	{
		var wait = WaitFor.Return<T>(LoadDefaultResolutionCardAssetAsync<T>(cardName, assetName, showErrorLog));
		// viewData and billboard always come from the default bundle; other assets use the
		// high-quality loader when the current image resolution is High.
		if (assetName != "viewData" && assetName != "billboard")
		{
			CardDataImageResolution currentImageResolution = CardDataImageInfo.CurrentImageResolution;
			if (currentImageResolution == CardDataImageResolution.High)
			{
				wait = WaitFor.Return<T>(LoadHQCardAssetAsync<T>(cardName, assetName, showErrorLog));
			}
		}
		yield return (ChoreReturn<T>)ChoreReturn.Control(wait);
		// A null result retries the default bundle, so at default resolution the same load simply
		// runs a second time.
		if (wait.Value == null)
		{
			wait = WaitFor.Return<T>(LoadDefaultResolutionCardAssetAsync<T>(cardName, assetName, showErrorLog));
			yield return (ChoreReturn<T>)ChoreReturn.Control(wait);
		}
		if (wait.Value == null)
		{
			// If the result is still null, event cards fall back to ActionTbdDummy and all other
			// card types to Dummy, both loaded from the default bundle.
			string placeholderCardName = ((ZenviRen.Data.DB.CardDataRepository.GetCardData(cardName).cardType == CardType.EventCard) ? "ActionTbdDummy" : "Dummy");
			wait = WaitFor.Return<T>(LoadDefaultResolutionCardAssetAsync<T>(placeholderCardName, assetName, showErrorLog));
			yield return (ChoreReturn<T>)ChoreReturn.Control(wait);
		}
		yield return ChoreReturn.Return<T>(wait.Value);
	}

	public static IEnumerator<ChoreReturn<T>> LoadDefaultResolutionCardAssetAsync<T>(string cardName, string assetName, bool showErrorLog) where T : Object
	{
		string bundleName = BundleNameOfCardData(cardName);
		var wait = WaitFor.Return<T>(LoadAssetAsync<T>(bundleName, assetName, showErrorLog));
		yield return (ChoreReturn<T>)ChoreReturn.Control(wait);
		yield return ChoreReturn.Return<T>(wait.Value);
	}

	public static IEnumerator<ChoreReturn<T>> LoadHQCardAssetAsync<T>(string cardName, string assetName, bool showErrorLog) where T : Object
	{
		string bundleName = BundleNameOfHQCardData(cardName);
		// High-quality assets sit in their own bundle, under the asset name prefixed with
		// HQCardAssetPrefix.
		var wait = WaitFor.Return<T>(LoadAssetAsync<T>(bundleName, HQCardAssetPrefix + assetName, showErrorLog));
		yield return (ChoreReturn<T>)ChoreReturn.Control(wait);
		yield return ChoreReturn.Return<T>(wait.Value);
	}
}
