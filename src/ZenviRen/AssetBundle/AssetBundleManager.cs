/*
 * Static front end for an AssetBundleModule held in Module. It builds bundle names from scene and
 * card names, splits asset paths into a bundle part and an asset part, and passes loads on to the
 * module. Card loads try the high-resolution "@hq" bundle first when the current image resolution
 * is High. They then try the default bundle, and finally a dummy bundle chosen by card type. JSON
 * assets are loaded as TextAssets and deserialized with Newtonsoft.Json. Scene loads settle the
 * scene bundle before loading through MVSceneLoadModule and unsettle it in the completion
 * callback.
 */
using System.Collections.Generic;
using ZenviRen.Protocol;

namespace ZenviRen.AssetBundle
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Melvezo;
    using MVTCG.Network;
    using Newtonsoft.Json;
    using UnityEngine;
    using Object = UnityEngine.Object;

    public static partial class AssetBundleManager
    {
        /// <summary>
        /// Shared module instance for every member of this class. LoadAsset, LoadAllAssets and
        /// ParseAssetPath check it for null, while LoadScene and UnsettleSceneBundle dereference it
        /// directly.
        /// </summary>
        public static AssetBundleModule Module { [MethodImpl(MethodImplOptions.NoInlining)] get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public static bool SimulateMode { [MethodImpl(MethodImplOptions.NoInlining)] get { return AssetBundleModule.SimulateMode; } }

        public static bool IsReady { [MethodImpl(MethodImplOptions.NoInlining)] get { return Module.IsReady; } }

        public static bool IsHQReady { [MethodImpl(MethodImplOptions.NoInlining)]  get { return Module.IsHQReady; } }

        public static bool IsDownloadCompleted { [MethodImpl(MethodImplOptions.NoInlining)] get { return Module.IsDownloadCompleted; } }

        /// <summary>
        /// Reads always return false, and assigned values are discarded.
        /// </summary>
        public static bool CheckAppAssetValid { [MethodImpl(MethodImplOptions.NoInlining)] get { return false; } [MethodImpl(MethodImplOptions.NoInlining)] set { } }

        public class BundleAvailableMessage : MessageBase
        {
            public string BundleName;
        }
        
        /// <summary>
        /// Prefixed to the asset name when loading from an HQ bundle, so "character" becomes
        /// "hq_character".
        /// </summary>
        public static string HQCardAssetPrefix = "hq_";
        /// <summary>
        /// Appended to a card-data bundle name to form its HQ bundle name.
        /// </summary>
        public static string HQCardBundleNameSuffix = "@hq";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetBundleSuffix(AssetBundleModule.BundleLevel level)
        {
            // Only App and Patch map to module suffix constants; None and any other level give an
            // empty string.
            switch (level)
            {
                case AssetBundleModule.BundleLevel.App: return AssetBundleModule.APP_BUNDLE_SUFFIX;
                case AssetBundleModule.BundleLevel.Patch: return AssetBundleModule.PATCH_BUNDLE_SUFFIX;
                default: return string.Empty;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KeyValuePair<string, string> ParseBundleName(string assetPath, AssetBundleModule.BundleLevel level)
        {
            string appBundleName;
            string appAssetName;

            // Null or empty input yields an empty bundle name and an empty asset name.
            if (assetPath.IsNullOrEmpty())
            {
                return new KeyValuePair<string, string>(string.Empty, string.Empty);
            }

            // Splits at the last slash, so "Cards/Hero/portrait" gives bundle "cards/hero" and
            // asset "portrait". A path with no slash gives an empty bundle name and the whole path
            // as the asset name.
            var index = assetPath.LastIndexOf("/");
            if (index == -1)
            {
                return new KeyValuePair<string, string>(string.Empty, assetPath);
            }
            else
            {
                // Only the bundle part is lowercased, using the invariant culture; the asset name
                // keeps its case.
                appBundleName = assetPath.Substring(0, index).ToLowerInvariant();

                // Root (None-level) bundles take no suffix; unknown levels add an empty one.
                if (level != AssetBundleModule.BundleLevel.None)
                {
                    appBundleName += GetBundleSuffix(level);
                }
                
                appAssetName = assetPath.Substring(index + 1);

                return new KeyValuePair<string, string>(appBundleName, appAssetName);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BundleNameOfScene(string sceneName)
        {
            // Every occurrence of "scene" is removed after lowercasing, so "BattleScene.unity"
            // becomes "battle.unity", then "battle_unity", giving "scenes/battle_unity". ToLower
            // here uses the current culture, unlike ParseBundleName.
            return "scenes/" + sceneName.ToLower().Replace("scene", string.Empty).Replace('.', '_');
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BundleNameOfCardData(string cardName)
        {
            // Example: "Hero.A" gives "carddata/hero_a".
            return "carddata/" + cardName.ToLower().Replace('.', '_');
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BundleNameOfHQCardData(string cardName)
        {
            // Example: "Hero.A" gives "carddata/hero_a@hq".
            return BundleNameOfCardData(cardName) + HQCardBundleNameSuffix;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ParseAssetPath(string assetPath, out string bundleName, out string assetName)
        {
            // Both outputs start empty so that every early return leaves them defined.
            bundleName = string.Empty;
            assetName = string.Empty;

            if (assetPath.IsNullOrEmpty())
            {
                return;
            }

            var index = assetPath.LastIndexOf("/");
            if (index == -1)
            {
                assetName = assetPath;
                return;
            }

            assetName = assetPath.Substring(index + 1);

            // Unlike ParseBundleName, no level suffix is added here. The lowercased directory and
            // the asset name go to Module.FindBundleName, which resolves the actual bundle. If
            // Module is null, assetName is already set but bundleName stays empty.
            var root = assetPath.Substring(0, index).ToLowerInvariant();

            if (Module == null)
            {
                return;
            }

            bundleName = Module.FindBundleName(root, assetName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadAsset<T>(string bundleName, string assetName, bool showErrorLog = true) where T : Object
        {
            // Without a module this returns null rather than throwing.
            if (Module == null)
            {
                return null;
            }
            return Module.LoadAsset<T>(bundleName, assetName, showErrorLog);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T[] LoadAllAssets<T>(string bundleName, bool showErrorLog = true) where T : Object
        {
            return Module == null ? null : Module.LoadAllAssets<T>(bundleName, showErrorLog);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadScene(string sceneName, bool additive = false, Action<string, bool, float> onCompleted = null)
        {

            // 씬 이름으로 번들이름 검색을 요청.
            Module.SettleAssetBundle(BundleNameOfScene(sceneName));

            // The caller's callback runs before the scene bundle is unsettled. The unsettle
            // recomputes the same bundle name from sceneName, which balances the settle made
            // above.
            Melvezo.GameSystem.FindModule<MVSceneLoadModule>().Load(sceneName, onCompleted: (s, b, f) =>
            {
                if (onCompleted != null)
                {
                    onCompleted(s, b, f);
                }

                AssetBundleManager.Module.UnsettleAssetBundle(BundleNameOfScene(sceneName), false, false); // non-additive라서 새 씬을 로딩했기 때문에, 이전 씬은 unload되었고, 그 이전 씬이 사용하던 래퍼런스를 내려도 된다.
            }, additive: additive);
        }

        // NOTE: 일부 씬에서, 씬 번들 로딩 시 의존하고 있는 카드 번들만 unsettle 시키고, 씬 번들은 그대로 둬야 하는 경우가 있어서 추가함.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UnsettleSceneBundle(string sceneName)
        {
            // Passes only the bundle name. The LoadScene callback passes two explicit false flags
            // instead.
            Module.UnsettleAssetBundle(BundleNameOfScene(sceneName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadCardAsset<T>(string cardName, string assetName = "character") where T : Object
        {
            // viewData and billboard assets are never looked up in HQ bundles. For all other
            // assets, an HQ lookup that returns null falls through to the default bundle.
            if (assetName != "viewData" && assetName != "billboard")
            {
                var resolution = CardDataImageInfo.CurrentImageResolution;
                if (resolution == CardDataImageResolution.High)
                {
                    var cardAsset = LoadHQCardAsset<T>(cardName, assetName);
                    if (cardAsset != null)
                    {
                        return cardAsset;
                    }
                }
            }

            var card = LoadDefaultResolutionCardAsset<T>(cardName, assetName);

            // ReferenceEquals tests true C# null and bypasses Unity's overloaded equality. A
            // destroyed object that is still referenced is therefore returned rather than replaced
            // by the dummy asset.
            if (ReferenceEquals(card, null))
            {
                card = DefaultCardAsset<T>(cardName, assetName);
            }

            return card;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadCardAsset<T>(string cardName, string assetName, out CardDataImageResolution resultResolution) where T : Object
        {
            if (assetName != "viewData" && assetName != "billboard")
            {
                var resolution = CardDataImageInfo.CurrentImageResolution;
                if (resolution == CardDataImageResolution.High)
                {
                    var cardAsset = LoadHQCardAsset<T>(cardName, assetName);
                    if (cardAsset != null)
                    {
                        resultResolution = CardDataImageResolution.High;
                        return cardAsset;
                    }
                }
            }

            resultResolution = CardDataImageResolution.Low;
            var card = LoadDefaultResolutionCardAsset<T>(cardName, assetName);

            if (ReferenceEquals(card, null))
            {
                card = DefaultCardAsset<T>(cardName, assetName);
            }

            return card;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadHQCardAsset<T>(string cardName, string assetName) where T : Object
        {

            // A "Me" character is replaced by the player's leader name when one is found;
            // otherwise the name stays "Me". Errors are not logged, so a missing HQ asset just
            // returns null.
            if (cardName.Equals("Me") && assetName == "character")
            {
                FindPlayerAvatarName(ref cardName);
            }
            
            var hqBundleName = BundleNameOfHQCardData(cardName);
            return LoadAsset<T>(hqBundleName, HQCardAssetPrefix + assetName, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadDefaultResolutionCardAsset<T>(string cardName, string assetName) where T : Object
        {
            // Same "Me" substitution as the HQ path. The asset is loaded from "carddata/<name>"
            // with error logging off.
            if (cardName.Equals("Me") && assetName == "character")
            {
                FindPlayerAvatarName(ref cardName);
            }
            
            var bundleName = BundleNameOfCardData(cardName);
            return LoadAsset<T>(bundleName, assetName, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T DefaultCardAsset<T>(string cardName, string assetName) where T : Object
        {
            // The card data is dereferenced without a null check. Event cards fall back to the
            // ActionTbdDummy bundle and all other cards to Dummy, using the same asset name.
            var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardName);

            if (cardData.cardType == EvtaRel.Data.CardType.EventCard)
            {
                return LoadAsset<T>(BundleNameOfCardData("ActionTbdDummy"), assetName, false);
            }
            
            return LoadAsset<T>(BundleNameOfCardData("Dummy"), assetName, false);
        }

       
        /// <summary>
        /// Story에서 쓰일때 플레이어 본인의 메달을 출력하기 위한 함수.
        /// </summary>
        /// <param name="cardName">Player1~4 번호 </param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FindPlayerAvatarName(ref string cardName)
        {
            // The loop body runs at most once, because every path ends in break. The substitution
            // needs a found module and a non-empty ProfileImage. It takes the first leader name
            // containing "Player" (case-sensitive), and leaves cardName unchanged if there is
            // none.
            var  serverDataModule = GameSystem.FindModule<ServerDataModule>();

            while (true)
            {
                if (serverDataModule != null && !String.IsNullOrEmpty(serverDataModule.ProfileImage))
                {
                    List<LeaderRow> leaderList = serverDataModule.User.Leader.ReadAll();
                    List<String> leaderNameList = leaderList.Select(leader => leader.leaderName.RawValue).ToList();

                    foreach (var leaderName in leaderNameList)
                    {
                        if (leaderName.Contains("Player"))
                        {
                            cardName = leaderName;
                            break;
                        }
                    }

                    break;
                }

                break;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FindCosmicCubeEnergyImagePath(ref string imagePath)
        {
            // The loop body runs once. The path is rewritten only when its file name, extension
            // included, is exactly "story_CosmicCubeEnergy_FS". Replace then swaps every "FS" in
            // the whole path, so "ui/story_CosmicCubeEnergy_FS" with ProfileImage "X" becomes
            // "ui/story_CosmicCubeEnergy_X".
            var  serverDataModule = GameSystem.FindModule<ServerDataModule>();

            while (true)
            {
                if (serverDataModule != null && !String.IsNullOrEmpty(serverDataModule.ProfileImage))
                {
                    string imageName = Path.GetFileName(imagePath);
                    
                    if(imageName == "story_CosmicCubeEnergy_FS")
                        imagePath = imagePath.Replace("FS",serverDataModule.ProfileImage); 
                }
                break;
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Sprite TryLoadHqCardImageAsset(string cardName)
        {
            // Tries the HQ bundle regardless of the current image resolution, unlike
            // LoadCardAsset. It then falls back to the default and dummy bundles in the same
            // order.
            var sprite = LoadHQCardAsset<Sprite>(cardName, "character");
            if (sprite != null)
            {
                return sprite;
            }

            sprite = LoadDefaultResolutionCardAsset<Sprite>(cardName, "character");
            if (ReferenceEquals(sprite, null))
            {
                sprite = DefaultCardAsset<Sprite>(cardName, "character");
            }

            return sprite;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadCardJsonAsset<T>(string cardName, string assetName, bool returnNull = false) where T : class
        {
            var bundleName = BundleNameOfCardData(cardName);
            // Missing-file errors are not logged here. When returnNull is true, a missing asset is
            // returned as null without trying the dummy bundles, and the dummy lookups can
            // themselves return null.
            var asset = LoadJsonAsset<T>(bundleName, assetName, false);

            if (asset == null && !returnNull)
            {
                var cardData = ZenviRen.Data.DB.CardDataRepository.GetCardData(cardName);

                if (cardData.cardType == EvtaRel.Data.CardType.EventCard)
                {
                    return LoadJsonAsset<T>(BundleNameOfCardData("ActionTbdDummy"), assetName, false);
                }
                
                return LoadJsonAsset<T>(BundleNameOfCardData("Dummy"), assetName, false);
            }

            return asset;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadJsonAsset<T>(string bundleName, string assetName, bool occurErrorFileNotFound = false) where T : class
        {
            T result = null;

            // A missing TextAsset gives a null result, and an error is logged only if
            // occurErrorFileNotFound is set. Malformed JSON makes JsonConvert throw, and that
            // exception reaches the caller.
            var textAsset = LoadAsset<TextAsset>(bundleName, assetName, false);
            var jsonText = textAsset != null ? textAsset.text : null;
            if (jsonText != null)
            {
                result = JsonConvert.DeserializeObject<T>(jsonText);
            }
            else if (occurErrorFileNotFound)
            {
                Debug.LogError(assetName + " is not found.");
            }

            return result;
        }
    }
}
