/*
 * Describes one season as read from the seasonal JSON: its name, its start and end times, and a
 * map from resource keys to values, with constants naming the known keys. The extension methods
 * test whether a season holds a non-empty value for a key, and whether two seasons both hold one
 * while their windows overlap.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Melvezo;

public class SeasonalData
{
    /// <summary>
    /// Known keys into Resources.
    /// </summary>
    public const string MAIN_MENU_BANNER = "MainMenuBanner";
    public const string MAIN_MENU_SOUNDTRACK = "MainMenuSoundtrack";
    public const string MAIN_MENU_OVERLAY_EFFECT = "MainMenuOverlayEffect";

    public const string ATTENDANCE_POPUP = "AttendancePopup";
    public const string EVENT_ITEM_PANEL = "EventItemPanel";
    public const string SHOP_MENU_BANNER = "ShopMenuBanner";


    [JsonProperty]
    public string SeasonName { get; private set; }
    [JsonProperty]
    public DateTime StartDate { get; private set; }
    [JsonProperty]
    public DateTime EndDate { get; private set; }
    [JsonProperty]
    public Dictionary<string, string> Resources { get; private set; }


    public SeasonalData()
    { }

    /// <summary>
    /// Newtonsoft uses this constructor, not the parameterless one, when deserializing.
    /// </summary>
    [JsonConstructor]
    public SeasonalData(string seasonName, DateTime startTime, DateTime endTime, Dictionary<string, string> resources)
    {
        this.SeasonName = seasonName;
        this.StartDate = startTime;
        this.EndDate = endTime;
        this.Resources = resources;
    }
}

public static class SeasonalDataEx
{
    public static bool CompareOverlap(this SeasonalData data, SeasonalData compareData, string key)
    {
        // The overlap test is strict, so two windows that only touch, one ending at the instant
        // the other starts, do not overlap.
        if (data.EndDate > compareData.StartDate &&
            data.StartDate < compareData.EndDate)
        {
            return data.ContainsValidData(key) && compareData.ContainsValidData(key);
        }

        return false;
    }

    public static bool ContainsValidData(this SeasonalData data, string key)
    {
        return data.Resources.ContainsKey(key) && !data.Resources[key].IsNullOrEmpty();
    }
}
