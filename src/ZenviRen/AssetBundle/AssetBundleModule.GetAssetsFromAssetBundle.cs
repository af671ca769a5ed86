/*
 * Loads every asset of type T from a named asset bundle as a coroutine that yields ChoreReturn
 * steps. A bundle that does not exist is logged and yields a null result. A bundle found in
 * bundles is first settled if its load is still pending. Its assets are then loaded asynchronously
 * and cast to T, and the array is yielded as the final step. The public wrapper always keeps error
 * logging on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvezo;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    public partial class AssetBundleModule : Module
    {
        private IEnumerator<ChoreReturn<T[]>> IE_GetAssetsFromAssetBundle<T>(string bundleName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            if(!IsAssetBundleExists(bundleName))
            {
                if(showErrorLog)
                {
                    Debug.LogErrorFormat("에셋번들 {0}이 존재하지 않습니다.", bundleName);
                }
                yield return ChoreReturn.ReturnNull<T[]>(null);
            }

            T[] value = null;

            Bundle bundle;
            if(bundles.TryGetValue(bundleName, out bundle))
            {
                // The bundle's async load must be settled before its AssetBundle is used, so an
                // unsettled bundle is forced to finish here.
                if(!bundle.IsSettled)
                {
                    SettleAssetBundle(bundleName);
                }
            
                AssetBundleRequest request = bundle.AssetBundle.LoadAllAssetsAsync<T>();

                // Suspends the chore until the asset request completes. The cast lets the control
                // step pass through this T[]-typed sequence.
                yield return (ChoreReturn<T[]>)ChoreReturn.Control(WaitFor.Async(request));

                // A null allAssets gives a null result. Otherwise each object is cast to T,
                // relying on LoadAllAssetsAsync<T> returning only assets of that type.
                value = request.allAssets == null ? null : Array.ConvertAll(request.allAssets, a => (T)a);

                if(showErrorLog)
                {
                    // A null result and an empty result are reported with the same message.
                    if (value == null || value.Length == 0)
                    {
                        Debug.LogErrorFormat("에셋번들 {0}가 로드되지 않았거나, 그 안에 에셋이 존재하지 않습니다.", bundleName);
                    }
                }
            }

            // value is still null when bundleName is not a key in bundles, so the caller then
            // receives a null array.
            yield return ChoreReturn.Return(value);
        }

        #region Assets
        public IEnumerator<ChoreReturn<T[]>> GetAssetsFromAssetBundle<T>(string bundleName) where T : UnityEngine.Object
        {
            return IE_GetAssetsFromAssetBundle<T>(bundleName);
        }
        #endregion
    }
}
