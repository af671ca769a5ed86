using System.Collections.Generic;
using System.Linq;
using static ZenviRen.Data.DB;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    public class ValidCardAssetBundleRepositoryMock : ValidAssetBundleRepository
    {
        private List<string> validCardAssetBundleNames;

        /// <summary>
        /// Returns null until Update has run at least once.
        /// </summary>
        public List<string> ValidAssetBundleNames() => validCardAssetBundleNames;

        public void Update()
        {
            validCardAssetBundleNames = CardDataRepository.GetAllCardNames().Select(AssetBundleManager.BundleNameOfCardData)
                .ToList();
        }
    }
}
