/*
 * Loads an encrypted table of seasonal data, keeps the seasons whose time window contains the
 * current local time, and answers lookups against them. On registration Init reads the text asset,
 * decrypts and deserializes it into repos, filters it through VerifyDates into validSeasons, and
 * preloads each valid season's sound prefabs. GetSeasonPlaylist and GetPrefabPath then scan
 * validSeasons in list order, so they depend on Init having filled that list first.
 */
using IxmeZa;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using ZenviRen;
using ZenviRen.Sound;
using ZenviRen.AssetBundle;
using UnityEngine;
using Melvezo;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class SeasonalControlModule : Module
{
    public const string SEASONAL_DATA_PATH = "Assets/BundleResources/App/Data/SeasonalData.bytes";
	public const string SEASONAL_PREFIX = "seasonal/";

	/// <summary>
	/// Every season read from the data, keyed as in the JSON; it is replaced on each Init.
	/// </summary>
	private Dictionary<string, SeasonalData> repos;
    /// <summary>
    /// Seasons active at the last VerifyDates call; lookups take the first match in this order.
    /// </summary>
    private List<SeasonalData> validSeasons;

    public override void OnRegistered()
    {
        base.OnRegistered();
        Init();
    }
    
    void Init()
    {
        string data = BundleResources.LoadText("Data/SeasonalData");
        if (data == null)
            return;
        
        var deciphered = AES.Decrypt128(data, AES.KEY);
        repos = JsonConvert.DeserializeObject<Dictionary<string, SeasonalData>>(deciphered);
        
        // Must run before the loop below, because it builds validSeasons from repos.
        VerifyDates();
        foreach (var season in validSeasons)
        {
            LoadSeasonPlaylist(season.SeasonName);
        }
    }

    public void LoadSeasonPlaylist(string seasonName)
    {
        AssetBundleModule assetbundle = GameSystem.FindModule<AssetBundleModule>();

        // For season "Winter" the folder is "seasonal/winter/sounds/prefabs/", and the bundle name
        // is that path without the trailing slash plus the patch suffix.
        string folder = $"{SEASONAL_PREFIX}{seasonName.ToLower()}/sounds/prefabs/";
        string assetBundleName = $"{SEASONAL_PREFIX}{seasonName.ToLower()}/sounds/prefabs{AssetBundleModule.PATCH_BUNDLE_SUFFIX}";
        string[] allAssetName = assetbundle.GetAllAssetNames(assetBundleName);
        // A null name list means this season has nothing to load, so the method stops without
        // calling the sound module.
        if (allAssetName == null)
            return;

        foreach (string assetName in allAssetName)
        {
            SoundModule.LoadWithCreator(assetName, folder, out GameObject _, true);
        }
    }

    /// <summary>
    /// Returns the raw value for key from the first valid season that maps it to a non-empty
    /// string, without a folder prefix, and falls back to defaultName otherwise.
    /// </summary>
    public string GetSeasonPlaylist(string key, string defaultName)
    {
        if (key.IsNullOrEmpty())
            return defaultName;

        string res = string.Empty;

        foreach (var season in validSeasons)
        {
            // A failed TryGetValue sets res to null, so a later season can still supply the value;
            // only a non-empty hit ends the search.
            if (season.Resources.TryGetValue(key, out res))
            {
                if (!res.IsNullOrEmpty())
                    break;
            }
        }

        if(res.IsNullOrEmpty())
        {
            return defaultName;
        }

        return res;
    }

    public string GetPrefabPath(string key)
    {
        string res = string.Empty;
		
        if (key.IsNullOrEmpty())
        {
            return null;
        }

        foreach (var season in validSeasons)
        {
            if(season.Resources.TryGetValue(key, out res))
            {
                if (res.IsNullOrEmpty())continue;
                // Prefixes the season folder, so the value "ui/banner" in season "Winter" becomes
                // "seasonal/winter/ui/banner".
                res = $"{SEASONAL_PREFIX}{season.SeasonName.ToLower()}/{res}";
                break;
            }
        }
		
		// Null, not an empty string, tells the caller that no valid season supplies this key.
		if (res.IsNullOrEmpty())
		{
     	   return null;
		}
		
        return res;
    }

    private void VerifyDates()
    {
        if(validSeasons == null)
            validSeasons = new List<SeasonalData>();
        else
            validSeasons.Clear();

        foreach(var repo in repos)
        {
            SeasonalData season = repo.Value;
            DateTime now = DateTime.Now;
            // A season counts only while strictly inside its window, so a start or end equal to
            // now excludes it; both checks use local time.
            if (season.StartDate.CompareTo(now) >= 0)
                continue;
            if (season.EndDate.CompareTo(now) <= 0)
                continue;

            validSeasons.Add(season);
        }
    }

    /// <summary>
    /// Static check that does not use the data table: it is true only when the current local time
    /// lies strictly between the two fixed instants below.
    /// </summary>
    public static bool VerifyDatesBeforeBundleSettle()
    {
        DateTime beforeStart = new DateTime(2018, 12, 20,10,0,0);
        DateTime beforeEnd = new DateTime(2019, 1, 3, 9, 0, 0);
        DateTime TimeNow = DateTime.Now;

        return beforeStart.CompareTo(TimeNow) < 0 ? beforeEnd.CompareTo(TimeNow) > 0 : false;

    }
}
