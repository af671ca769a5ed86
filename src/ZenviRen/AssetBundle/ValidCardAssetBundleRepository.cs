/*
 * Caches the names of valid card bundles. The list stays empty until Update runs a new querist
 * query and replaces the whole list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    public class ValidCardAssetBundleRepository : ValidAssetBundleRepository
    {
        private List<string> validCardAssetBundleNames = new List<string>();

        /// <summary>
        /// Returns the cached list itself, so an Update after this call does not change a list
        /// already handed out.
        /// </summary>
        public List<string> ValidAssetBundleNames() => validCardAssetBundleNames;

        public void Update()
        {
            var querist = new ValidAssetBundleQuerist();
            validCardAssetBundleNames = querist.QueryValidCardAssetBundleNames();
        }
    }
}
