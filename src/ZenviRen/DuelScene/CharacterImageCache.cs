using System.Collections.Generic;
using IxmeZa;
using Melvezo;
using UnityEngine;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Keeps character images loaded ahead of the duel so they are ready when first shown.
    /// A key is the image's resource path; leader icons add "_icon" to it.
    /// </summary>
    public class CharacterImageCache : Module
    {
        private readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static string GetAssetKey(string characterName)
        {
            return "Images/Character/" + characterName;
        }

        /// <summary>
        /// Loads the image once and keeps it for the rest of the duel; a key with no image is not retried.
        /// </summary>
        public void Preload(string assetKey)
        {
            if (!sprites.ContainsKey(assetKey))
                sprites[assetKey] = BundleResources.Load<Sprite>(assetKey);
        }
    }
}
