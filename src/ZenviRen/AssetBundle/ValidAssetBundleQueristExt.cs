/*
 * Adds a card-bundle lookup to ValidAssetBundleQuerist. It builds a ValidBundlesQuery filtered to
 * CardData bundles and runs it, then copies the resulting names into a new list. When Query
 * returns false, an empty list is returned instead.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    public static class ValidAssetBundleQueristExt
    {
        public static List<string> QueryValidCardAssetBundleNames(this ValidAssetBundleQuerist querist)
        {
            var query = GetValidCardAssetBundlesQuery();
            if (query.Query(null))
            {
                return query.ValidAssetBundleNames.ToList();
            }
            else
                return new List<string>();
        }

        private static AssetBundleModule.ValidBundlesQuery GetValidCardAssetBundlesQuery()
        {
            var query = new AssetBundleModule.ValidBundlesQuery();
            query.FilterType = AssetBundleModule.ValidBundlesQuery.BundleType.CardData;

            return query;
        }
    }
}
