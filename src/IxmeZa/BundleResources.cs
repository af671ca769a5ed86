using Melvezo;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using ZenviRen.AssetBundle;
using Newtonsoft.Json;
using UnityEngine;
using Resources = UnityEngine.Resources;

namespace IxmeZa
{
    /// <summary>
    /// BundleManager를 활용해 Asset을 로드하기 위한 Utility Class.
    /// AssetBundle 로드 경로는 "assetbundle://AssetBundlePath#ResourcePath" 형식.
    /// </summary>
    public static partial class BundleResources
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerator<ChoreReturn<T>> LoadAsyncInternal<T>(string assetPath) where T : Object
        {
            var returnHandle = new ChoreReturn<T>();
            ZenviRen.AssetBundle.AssetBundleManager.ParseAssetPath(assetPath, out var assetBundlePath, out var resourcesPath);
            if (!assetBundlePath.IsNullOrEmpty())
            {
                // The bundle load runs as a sub-routine; its result is kept for the caller.
                var bundleLoad = WaitFor.Return(AssetBundleManager.LoadAssetAsync<T>(assetBundlePath, resourcesPath, true));
                yield return ChoreReturn.Control(bundleLoad);
                returnHandle.asset = bundleLoad.Value;
            }

            if (returnHandle.asset == null)
            {
                var request = Resources.LoadAsync<T>(assetPath);
                while (!request.isDone)
                {
                    yield return default;
                }

                returnHandle.asset = request.asset as T;
            }

            yield return returnHandle;
        }

#if BUNDLE_RESOURCES_FIRST_LOADASYNC // Left out: the second copy of LoadAsync; BundleResources.LoadAsync.cs holds the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IEnumerator<ChoreReturn<T>> LoadAsync<T>(string assetPath) where T : Object
        {
            var returnHandle = new ChoreReturn<T>();
            ZenviRen.AssetBundle.AssetBundleManager.ParseAssetPath(assetPath, out var assetBundlePath, out var resourcesPath);
            if (!assetBundlePath.IsNullOrEmpty())
            {
                yield return AssetBundleManager.LoadAssetAsync<T>(assetBundlePath, resourcesPath, true);
                returnHandle.asset = null;
#if ASSET_BUNDLE
                yield return AssetBundleManager.LoadAssetAsync<T>(assetBundlePath, resourcesPath, true);
                returnHandle.asset = AssetBundleManager.GetAsset<T>(assetBundlePath, resourcesPath);
#endif
            }

            if (returnHandle.asset == null)
            {
                var request = Resources.LoadAsync<T>(assetPath);
                while (!request.isDone)
                {
                    yield return null;
                }

                returnHandle.asset = request.asset as T;
            }

            yield return returnHandle;
        }
#endif

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static T LoadInternal<T>(string assetPath) where T : Object
        {
            if (typeof(T).IsSubclassOf(typeof(Component)))
            {
                return null;
            }

            if (assetPath.IsNullOrEmpty())
            {
                return null;
            }

            ZenviRen.AssetBundle.AssetBundleManager.ParseAssetPath(assetPath, out var assetBundlePath, out var resourcesPath);

            T asset = null;
            if (!assetBundlePath.IsNullOrEmpty())
            {
                asset = AssetBundleManager.LoadAsset<T>(assetBundlePath, resourcesPath, true);
            }

            if (asset == null)
            {
                asset = Resources.Load<T>(assetPath);
            }

            return asset;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T Load<T>(string assetPath) where T : Object
        {
            if (typeof(T).IsSubclassOf(typeof(Component)))
            {
                var gameObject = LoadInternal<GameObject>(assetPath);
                if (gameObject != null)
                {
                    return gameObject.GetComponent<T>();
                }
            }
            else
            {
                return LoadInternal<T>(assetPath);
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadIfNull<T>(ref T variable, string assetPath) where T : Object
        {
            if (variable == null)
            {
                variable = Load<T>(assetPath);
            }

            return variable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Unload(Object resource)
        {
            Resources.UnloadAsset(resource);
        }

        // 텍스트
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LoadText(string assetPath)
        {
            TextAsset textAsset = Load<TextAsset>(assetPath);
            if (textAsset == null)
            {
                return null;
            }
            string text = textAsset.text;
            Resources.UnloadAsset(textAsset);
            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LoadEncodedText(string assetPath)
        {
            TextAsset textAsset = Load<TextAsset>(assetPath);
            if (textAsset == null)
            {
                return null;
            }

            string text = textAsset.text;
            Resources.UnloadAsset(textAsset);

            return AES.Decrypt128(text, AES.KEY);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadJson<T>(string assetPath, params JsonConverter[] jsonConverters) where T : class
        {
            return JsonAsset.Load<T>(assetPath, jsonConverters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadJson<T>(string assetPath, JsonSerializerSettings jsonSettings) where T : class
        {
            return JsonAsset.Load<T>(assetPath, jsonSettings);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadEncodedJson<T>(string assetPath, params JsonConverter[] jsonConverters) where T : class
        {
            return JsonAsset.LoadEncoded<T>(assetPath, jsonConverters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T LoadEncodedJson<T>(string assetPath, JsonSerializerSettings jsonSettings) where T : class
        {
            return JsonAsset.LoadEncoded<T>(assetPath, jsonSettings);
        }
    }
}
