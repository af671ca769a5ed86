/*
 * Loads the guild emblem sprites from two asset paths into one static list on the first lookup,
 * then serves copies of that list or single emblems by name. Both public lookups call
 * LoadEmblemList first, so callers need no setup call.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets;
using ZenviRen.AssetBundle;

namespace ZenviRen.Data
{
    public class GuildEmblemDataTable
    {
        static List<Sprite> emblemList;

        public static void LoadEmblemList()
        {
            if (emblemList == null)
            {
                var bundleEmblems = AssetBundleManager.LoadAllAssets<Sprite>("images/guild/emblem@bundle", true);
                var appEmblems = AssetBundleManager.LoadAllAssets<Sprite>("images/guild/emblem@app", true);
                emblemList = new List<Sprite>();
                // Bundle emblems are added before app emblems, so when two share a name GetEmblem
                // returns the bundle sprite.
                emblemList.AddRange(bundleEmblems);
                emblemList.AddRange(appEmblems);
            }
        }

        public static List<Sprite> GuildEmblemList()
        {
            LoadEmblemList();

            return new List<Sprite>(emblemList);
        }

        public static Sprite GetEmblem(string name)
        {
            LoadEmblemList();
            return emblemList.Find(item => { return item.name == name; });
        }
    }
}
