/*
 * Reads the platform manifest bundle to fill in dependency lists for each bundle found in
 * bundleFiles, then opens bundles from disk asynchronously with reference counting and publishes
 * progress while they finish. LoadBundles walks each bundle's AllDependencyList, so the lists must
 * already have been filled by LoadBundleFromLocal. Both coroutines share the bundles dictionary.
 * The waiting-screen and download-indicator coroutines each guard a single module field
 * (waitingModule, indicatorModule), so at most one of each is registered with the game system at a
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using UnityEngine;

namespace ZenviRen.AssetBundle
{
    public partial class AssetBundleModule : Melvezo.Module
    {
        /* ----- 로컬 번들 관련 ----- */
        private IEnumerator LoadBundleFromLocal()
        {
            // 시스템 번들에 포함된 번들들 목록 만들기
            UnityEngine.AssetBundle assetBundle = null;
            // The platform bundle path comes from its bundles entry if one exists, otherwise from
            // LocalBundleFullPath joined with the platform name.
            string filePath;

            if (bundles.TryGetValue(PlatformString(), out var platformBundle))
            {
                filePath = platformBundle.FullPath;
            }
            else
            {
                filePath = Path.Combine(LocalBundleFullPath, PlatformString());
            }

            var createRequest = UnityEngine.AssetBundle.LoadFromFileAsync(filePath);

            yield return Melvezo.WaitFor.Async(createRequest);
            assetBundle = createRequest.assetBundle;

            // If the platform bundle can't be opened, the coroutine ends with no dependency lists
            // filled in.
            if (assetBundle == null)
            {
                Debug.LogError(PlatformString() + " 번들을 읽어오는데 실패했습니다.");
                yield break;
            }

            var request = assetBundle.LoadAssetAsync<AssetBundleManifest>("AssetBundleManifest");
            yield return Melvezo.WaitFor.Async(request);

            AssetBundleManifest manifest = request.asset as AssetBundleManifest;
            // Unload(false) releases the platform bundle but keeps objects already loaded from it,
            // so manifest stays usable. It runs before the null check, so the bundle is released
            // on both paths.
            createRequest.assetBundle.Unload(false);
            if (manifest == null)
            {
                Debug.LogError("AssetBundleManifest을 읽어오는데 실패했습니다.");
                yield break;
            }

            var bundleNames = manifest.GetAllAssetBundles();
            foreach (string bundleName in bundleNames)
            {
                // Manifest entries with no matching bundleFiles key are skipped, and dependency
                // names are filtered the same way, so every name in a list also has a file.
                if (!bundleFiles.ContainsKey(bundleName))
                {
                    continue;
                }

                // An existing entry keeps its other fields and only has both dependency lists
                // replaced.
                if (bundles.TryGetValue(bundleName, out var bundle))
                {
                    bundle.AllDependencyList = manifest.GetAllDependencies(bundleName)
                        .Where(bn => bundleFiles.ContainsKey(bn))
                        .ToList();
                    bundle.DirectDependencyList = manifest.GetDirectDependencies(bundleName)
                        .Where(bn => bundleFiles.ContainsKey(bn))
                        .ToList();
                }
                else
                {
                    var file = bundleFiles[bundleName];
                    // A bundle not yet in bundles gets the same filtered dependency lists from the
                    // manifest.
                    bundle = new Bundle()
                    {
                        Name = bundleName,
                        File = file,
                        FullPath = file.Content.FullPath,
                        AllDependencyList = manifest.GetAllDependencies(bundleName)
                            .Where(bn => bundleFiles.ContainsKey(bn))
                            .ToList(),
                        DirectDependencyList = manifest.GetDirectDependencies(bundleName)
                            .Where(bn => bundleFiles.ContainsKey(bn))
                            .ToList(),
                        AssetNames = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase),
                    };

                    bundles.Add(bundleName, bundle);
                }
            }
        }

        /* ----- 번들 로딩 ----- */
        private IEnumerator LoadBundles(BundleLoadingType loadingType, BundleLevel maxBundleLevel)
        {
            // Dependencies go into a set, so a bundle shared by several primaries is queued once.
            HashSet<string>               bundleNamesToLoad  = new HashSet<string>();
            Dictionary<string, AssetBundleCreateRequest> asyncRequestMap    = new Dictionary<string, AssetBundleCreateRequest>();

            //로딩 할 때, dependency 리스트 건들이지 말것.
            foreach (KeyValuePair<string, Bundle> pair in bundles)
            {
                //내가 원하는 로딩 타입이 아닌 것, 즉 Priority 번들이 아닌 것 패스.
                if (GetLoadingType(pair.Key) != loadingType)
                    continue;

                Bundle bundle = pair.Value;

                //로딩해야 할 번들(Primary)
                if (bundle.File.Valid && bundle.File.Level <= maxBundleLevel)
                {
                    // The count is raised even when the bundle is already settled, so each call of
                    // LoadBundles adds a reference to every matching bundle.
                    ++pair.Value.ReferenceCount;

                    //여러군데서 로딩이 가능하게 할 것이므로, 레퍼런스 카운팅을 한다.
                    if (!pair.Value.IsSettled && !asyncRequestMap.ContainsKey(pair.Key))
                    {
                        var createRequest = UnityEngine.AssetBundle.LoadFromFileAsync(bundle.FullPath);
                        asyncRequestMap.Add(pair.Key, createRequest);

                        //본 번들 로딩이 필요하다.
                    }

                    //현재 번들이 참조하는 dependency.
                    foreach (string dependentName in pair.Value.AllDependencyList)
                    {
                        //로딩해야 할 번들(Secondary)
                        if (GetLevelInternal(dependentName) <= maxBundleLevel)
                        {
                            // Example: if A and B both list C, C's count goes up by two here, but
                            // bundleNamesToLoad holds C once.
                            ++bundles[dependentName].ReferenceCount;

                            if (!bundles[dependentName].IsSettled)
                            {
                                //이 조건문에 도달했다는건, 이 번들은 첫 로딩을 하려는 시도를 하는 것이다.
                                //그러므로 한 번 만 진행되어야 한다.
                                bundleNamesToLoad.Add(dependentName);

                                //디펜던시 로딩이 필요하다.
                            }
                        }
                    }
                }
            }

            foreach (string bundleName in bundleNamesToLoad)
            {
                // A dependency that is also a primary of this call already has a request, so it is
                // skipped and not opened twice.
                if (asyncRequestMap.ContainsKey(bundleName))
                    continue;

                // Names missing from bundles, or whose file isn't valid, get no request and so
                // don't count toward the progress total.
                if (!bundles.TryGetValue(bundleName, out Bundle bundle) || !bundle.File.Valid)
                {
                    continue;
                }

                if (!bundle.IsSettled)
                {
                    AssetBundleCreateRequest request = UnityEngine.AssetBundle.LoadFromFileAsync(bundle.FullPath);
                    asyncRequestMap.Add(bundleName, request);
                }
            }

            // The total is fixed at the number of requests started. With none, the loop below is
            // skipped and no progress is dispatched.
            loadingProgress = new LoadingProgress()
            {
                CurrentLoadingCount = 0,
                TotalLoadingCount = asyncRequestMap.Count,
            };

            //에셋번들 파일 읽어오기
            while (asyncRequestMap.Count > 0)
            {
                // Finished keys are collected and removed after the foreach, because removing from
                // a dictionary while enumerating it throws.
                List<string> removedKeys = new List<string>();

                //일단 번들 루프 돌면서, 로딩이 완료 된 것을 제거하고, 프로그래스 진행 상태를 보여줄 것.
                foreach (KeyValuePair<string, AssetBundleCreateRequest> pair in asyncRequestMap)
                {
                    string bundleName = pair.Key;
                    AssetBundleCreateRequest request = pair.Value;

                    //아래의 로딩 진행도를 체크하는 과정에서, false의 상태가 포착된 것은 아직 로딩이 완료되지 않은 상태이므로 스킵.
                    if (!request.isDone)
                        continue;

                    // Storing the AssetBundle and refreshing asset names happens once per request,
                    // since the key is removed right after.
                    bundles[bundleName].AssetBundle = request.assetBundle;

                    bundles[bundleName].UpdateAssetNames();
                    removedKeys.Add(bundleName);
                }

                foreach (string key in removedKeys)
                {
                    asyncRequestMap.Remove(key);
                }

                // Example: with 5 requests and 3 still pending, CurrentLoadingCount becomes 5 - 3
                // = 2.
                loadingProgress.CurrentLoadingCount = loadingProgress.TotalLoadingCount - asyncRequestMap.Count;
                loadingProgress.Dispatch();

                // Requests are polled every 0.05 seconds rather than awaited one by one, so
                // progress reflects whichever finish first.
                yield return Melvezo.WaitFor.Seconds(0.05f);
            }
        }

        /* ----- 웨이팅 모듈 관련 ----- */
        private IEnumerator OpenWaitingScreen(bool skipFade)
        {
            // Does nothing if a waiting screen already exists, including one still hiding, because
            // the field is cleared only in the Hide callback.
            if (waitingModule != null)
                yield break;

            waitingModule = new AssetBundleWaitingModule();
            Melvezo.GameSystem.RegisterModule(waitingModule);

            yield return waitingModule.Show(skipFade);
        }

        private IEnumerator DropUpWaitingScreenOrder()
        {
            if (waitingModule == null)
                yield break;

            // Raises the screen to the dialog sorting order. DropDownWaitingScreenOrder puts it
            // back to the waiting order.
            waitingModule.SetSortingOrder(DialogSortingOrder);
        }

        private IEnumerator DropDownWaitingScreenOrder()
        {
            if (waitingModule == null)
                yield break;

            waitingModule.SetSortingOrder(WaitingSortingOrder);
        }

        private IEnumerator CloseWaitingScreen()
        {
            if (waitingModule == null)
                yield break;

            // During loading steps, the order is reset to WaitingSortingOrder before the hide
            // starts.
            if (IsOnLoadingSteps)
            {
                yield return DropDownWaitingScreenOrder();
            }

            yield return waitingModule.Hide(() =>
            {
                // Unregistering and clearing the field wait for Hide to call back, so
                // OpenWaitingScreen can't create a second module in the meantime.
                Melvezo.GameSystem.UnregisterModule(waitingModule);
                waitingModule = null;
            });
        }

        /* ----- 백그라운드 다운로더 ----- */
        private IEnumerator StartBackgroundDownloaderView()
        {
            // 저사양폰에서 잘 안보일 수도 있으니 애니메이션 전까지 0%만 한 번 보여줘 강제로 Indicator를 보여주자.
            var downloaded = new DownloadProgress()
            {
                DownloadedSize = 0,
                TotalSize      = 1
            };
            // A 0-of-1 progress is dispatched first. The indicator module is then created and
            // registered only if none is registered yet.
            downloaded.Dispatch();

            if (indicatorModule == null)
            {
                indicatorModule = new BackgroundDownloadIndicatorModule();
                Melvezo.GameSystem.RegisterModule(indicatorModule);
            }
            // The coroutine finishes in a single step; nothing waits here.
            yield break;
        }

        private IEnumerator CloseBackgroundDownloaderView()
        {
            if (indicatorModule == null)
                yield break;

            // Nothing happens if no indicator is open. Otherwise it is unregistered and the field
            // cleared, so the next start creates a new one.
            Melvezo.GameSystem.UnregisterModule(indicatorModule);
            indicatorModule = null;
        }

        private IEnumerator RefreshIndicator(string bundleServerAddress_, bool isTutorialEnd)
        {
            yield return StartBackgroundDownloaderView();

            // Before the tutorial ends, the indicator stays up for two DownloadSize_LatencyTime
            // delays instead of one.
            if (!isTutorialEnd)
            {
                yield return new WaitForSeconds(DownloadSize_LatencyTime);
            }

            yield return new WaitForSeconds(DownloadSize_LatencyTime); //약간의 딜레이로 로딩바 사이즈 구할때 오류나는거 방지

            // The indicator is closed at the end of every refresh, so it only shows for the delays
            // above.
            yield return CloseBackgroundDownloaderView();

            yield return null;
        }
    }
}
