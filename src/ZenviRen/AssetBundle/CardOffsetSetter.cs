/*
 * Stores per-card offset entries in a serialized array and looks them up by card name or by card
 * bundle name, returning a fresh empty entry when nothing matches. SetOffsetData updates the first
 * entry with that card name if one exists and appends a new entry otherwise. Both paths recompute
 * the bundle name through AssetBundleManager.BundleNameOfCardData, so the stored bundle name
 * follows the card name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    [System.Serializable]
    public class CardOffsetSetter
    {
        [SerializeField] private CardOffsetSetterData[] dataArray = new CardOffsetSetterData[0];
        /// <summary>
        /// The setter body is empty, so assignments through Data are discarded; the entries
        /// themselves can still be changed through the returned array.
        /// </summary>
        public CardOffsetSetterData[] Data { get => dataArray; private set { } }

        public CardOffsetSetterData GetOffsetData(string cardName)
        {
            CardOffsetSetterData data = dataArray.FirstOrDefault(data => data.CardName == cardName);

            // The fallback entry is not added to the array, so edits to it are not kept.
            return data ?? new CardOffsetSetterData();
        }

        public CardOffsetSetterData GetOffsetDataByCardAssetBundleName(string cardAssetBundleName)
        {
            CardOffsetSetterData data = dataArray.FirstOrDefault(
                data => data.CardAssetBundleName == cardAssetBundleName);

            return data ?? new CardOffsetSetterData();
        }

        public void SetOffsetData(string cardName, CardOffsetSetterTransform value)
        {
            // If several entries share a name, only the first one found is updated.
            if (HasCardNameOf(cardName))
                SetCorrespondData(cardName, value);
            else
                Add(cardName, value);
        }

        private bool HasCardNameOf(string cardName)
        {
            for (int i = 0; i < dataArray.Length; i++)
                if (dataArray[i].CardName == cardName)
                    return true;

            return false;
        }

        /// <summary>
        /// The list follows array order and keeps any duplicate names.
        /// </summary>
        public List<string> PopulateCardNames() => dataArray.Select(data => data.CardName).ToList();

        private void SetCorrespondData(string cardName, CardOffsetSetterTransform transform)
        {
            CardOffsetSetterData data =
                dataArray.FirstOrDefault(data => { return data.CardName == cardName; });
            if (data != null)
            {
                data.CardAssetBundleName = AssetBundleManager.BundleNameOfCardData(cardName);
                data.Transform = transform;
            }
        }

        private void Add(string cardName, CardOffsetSetterTransform transform)
        {
            ExtendDataArray();
            dataArray[dataArray.Length - 1] = new CardOffsetSetterData
            {
                CardName = cardName,
                CardAssetBundleName = AssetBundleManager.BundleNameOfCardData(cardName),
                Transform = transform
            };
        }

        private void ExtendDataArray()
        {
            // Resize allocates a new array one longer and copies the old entries into it, so each
            // Add copies the whole array.
            System.Array.Resize(ref dataArray, dataArray.Length + 1);
        }
    }
}
