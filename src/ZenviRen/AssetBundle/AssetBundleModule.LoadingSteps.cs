using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using ZenviRen.Presentation;
using Melvezo;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace ZenviRen.AssetBundle
{
    public partial class AssetBundleModule : Module
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private long CollectFilesToDownload(BundleLevel maxBundleLevel,
            [CanBeNull] List<BundleFile> appFiles, out long appSize,
            [CanBeNull] List<BundleFile> otherFiles, out long otherSize)
        {
            long totalSize = 0;
            appSize = 0;
            otherSize = 0;
            foreach (KeyValuePair<string, BundleFile> kv in bundleFiles)
            {
                BundleFile file = kv.Value;

                if (file.Valid) continue;
                if (file.Level <= BundleLevel.App)
                {
                    appFiles?.Add(file);
                    appSize += file.Content.Size;
                    totalSize += file.Content.Size;
                }
                else if (file.Level <= maxBundleLevel)
                {
                    otherFiles?.Add(file);
                    otherSize += file.Content.Size;
                    totalSize += file.Content.Size;
                }
            }

            SortBundleFiles(ref appFiles, BundlePriorityFuncs());
            SortBundleFiles(ref otherFiles, BundlePriorityFuncs());

            DownloadableAssetBundleSizeMessage message = new DownloadableAssetBundleSizeMessage();
            message.DownloadTotalSize = totalSize;
            message.Dispatch();

            downloadTotalSize = totalSize;
            downloadTotalSizeConfirmed = true;

            return totalSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SortBundleFiles(ref List<BundleFile> bundleFiles, Func<BundleFile, int>[] bundlePriorityFuncs)
        {
            IEnumerable<BundleFile> ordered;
            try
            {
                ordered = bundleFiles.OrderByDescending(p => BundleFilePriorityOf(p, bundlePriorityFuncs));
            }
            catch
            {
                return;
            }

            bundleFiles = ordered.ToList();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int BundleFilePriorityOf(BundleFile bundleFile, Func<BundleFile, int>[] bundlePriorityFuncs)
        {
            int priority = 0;
            foreach (Func<BundleFile, int> func in bundlePriorityFuncs)
            {
                priority = Mathf.Max(priority, func(bundleFile));
            }

            return priority;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Func<BundleFile, int>[] BundlePriorityFuncs()
        {
            return new Func<BundleFile, int>[]
            {
                // 카드 우선, 카드엔 Patch 레벨이지만 우선 다운로드할 필요성이 있음
                CardDataPriorityFunc(),

                // 높은 숫자가 높은 우선순위
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Func<BundleFile, int> CardDataPriorityFunc()
        {
            return delegate(BundleFile bundleFile)
            {
                if (bundleFile.Content.Path.StartsWith("carddata/"))
                {
                    return 1;
                }

                return 0;
            };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator CheckFreeSpace(long totalSize)
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            // 이하 코드는 AndroidJavaObject 를 사용하기 때문에 특정 환경에서 에러를 발생할 수 있다
            long availableBytes = long.MaxValue;
            try
            {
                // 최신 내부 버전에서도 체크하여 부족할 시 File I/O 에러가 발생하기에 확인
                using (AndroidJavaClass statFsClass = new AndroidJavaClass("android.os.StatFs"))
                using (AndroidJavaClass environmentClass = new AndroidJavaClass("android.os.Environment"))
                using (AndroidJavaObject externalPath = environmentClass.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
                using (AndroidJavaObject statFsObject = new AndroidJavaObject("android.os.StatFs", externalPath.Call<string>("getPath")))
                {
                    long blockSizeBytes       = statFsObject.Call<int>("getBlockSize");
                    long availableBlockCount  = statFsObject.Call<int>("getAvailableBlocks");
                    
                    if (0 < blockSizeBytes)
                    {
                        availableBytes = blockSizeBytes * availableBlockCount;
                    }
                    else
                    {
                        availableBytes = statFsClass.CallStatic<long>("getAvailableBytes", externalPath);
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogWarning("Failed to check free space from android");
            }

            if (totalSize > availableBytes)
            {
                SimplePopupUI.Instance.SetAssetBundle();
                SimplePopupUI.Instance.Open(new GameString("Size2$",
                        String.Format(GameString.Get(new GameString("PopTxt01_05")), totalSize / (1024.0f * 1024.0f))),
                    new GameString("OK"),
                    null, null, null, null);
                SimplePopupUI.Instance.OnConfirm = () =>
                    SimplePopupUI.Instance.OnConfirm = null;
                GameSystem.DispatchMessage(new CloseAssetBundleWaitingMessage());
                yield return new WaitUntil(() => SimplePopupUI.Instance.PopUp.activeSelf == false);
                PatchChecker.IsGameQuit = true;
                yield break;
            }
#endif
            yield break;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator ConfirmDownloading(long totalSize)
        {
            yield break;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator<ChoreReturn<bool>> ConfirmPlayWithDownloading(long totalSize)
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            long availableBytes;
            using (AndroidJavaClass statFsClass = new AndroidJavaClass("android.os.StatFs"))
            using (AndroidJavaClass environmentClass = new AndroidJavaClass("android.os.Environment"))
            using (AndroidJavaObject externalPath = 
                   environmentClass.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            using (AndroidJavaObject statFsObject =
                   new AndroidJavaObject("android.os.StatFs", 
                       externalPath.Call<string>("getPath")))
            {
                long blockSizeBytes       = statFsObject.Call<int>("getBlockSize");
                long availableBlockCount  = statFsObject.Call<int>("getAvailableBlocks");
                    
                if (0 < blockSizeBytes)
                {
                    availableBytes = blockSizeBytes * availableBlockCount;
                }
                else
                {
                    availableBytes = statFsClass.CallStatic<long>("getAvailableBytes", externalPath);
                }
            }

            if (totalSize > availableBytes)
            {
                int choice = -1;
                SimplePopupUI.Instance.SetAssetBundle();
                SimplePopupUI.Instance.Open(new GameString("Size3$",
                        String.Format(GameString.Get(new GameString("PopTxt01_07")), totalSize / (1024.0f * 1024.0f))),
                    new GameString("PopBtn004"),
                    new GameString("PopBtn001"),
                    null, null, null);
                SimplePopupUI.Instance.OnConfirm = () =>
                {
                    SimplePopupUI.Instance.OnConfirm = null;
                    choice = 0;
                };
                SimplePopupUI.Instance.OnCancel = () =>
                {
                    SimplePopupUI.Instance.OnCancel = null;
                    choice = 1;
                };

                while (choice < 0)
                    yield return default(ChoreReturn<bool>);

                if (choice != 0)
                {
                    GameSystem.DispatchMessage(new CloseAssetBundleWaitingMessage());
                    yield return new ChoreReturn<bool>(false);
                    yield break;
                }
            }
#endif
            yield return ChoreReturn.Return(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator<ChoreReturn<int>> CheckDownloadingPossible(long totalSize, bool isTutorialEnd)
        {
#if UNITY_ANDROID && !UNITY_EDITOR
            if (DeviceManager.IsWifi())
            {
                yield return new ChoreReturn<int>(0);
                yield break;
            }
            
            if (totalSize != 0)
            {
                if (isTutorialEnd)
                    yield return (ChoreReturn<int>)ChoreReturn.Wait(CheckFreeSpace(totalSize));
                else
                {
                    var confirm = WaitFor.Return(ConfirmPlayWithDownloading(totalSize));
                    yield return (ChoreReturn<int>)ChoreReturn.Control(confirm);
                    if (confirm.Value == false)
                    {
                        yield return new ChoreReturn<int>(1);
                        yield break;
                    }
                }
            }
#endif
            yield return ChoreReturn.Return(0);
        }

#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another engine's API (StatusIndicator, GameString, Waiting, Cri, BattleServiceProxy, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator FillBundleDataWithoutDependency()
        {
            while (true)
            {
                if (BundleServerAddrates == null)
                {
                    BundleServerAddrates = new String[0];
                }

                List<string> appendDatasWithoutDependency = new List<string>();
                
                foreach (KeyValuePair<string, BundleFile> kv in bundleFiles)
                {
                    string file = kv.Key;
                    BundleFile bundleFile = kv.Value;
                    bundleFile.Content = new BundleContent();
                    bundleFile.Valid = false;
                    
                    if (bundles.ContainsKey(file))
                    {
                        bundleFile.Valid = true;
                        GetBundleContent(bundleFile.Content, file, bundleFile.Hash);

                        if (bundleFile.Level != BundleLevel.Additional)
                        {
                            var bundle = bundles[file];
                            bundle.File = bundleFile;

                            foreach (string dependency in bundle.Dependencies)
                            {
                                if (bundles.ContainsKey(dependency))
                                {
                                    if (bundleFile.Level > bundles[dependency].File.Level)
                                    {
#if SEAL_BUNDLE
                                                        bundles[dependency].File.Level = bundleFile.Level;
#else
                                        Debug.LogError($"Lower BundleLevel : {bundle} -> {bundles[dependency]}");
#endif
                                    }
                                }

                                if (!bundleDependencies.ContainsKey(dependency))
                                {
                                    bundleDependencies.Add(dependency, new List<Bundle>());
                                }

                                bundleDependencies[dependency].Add(bundle);
                            }
                        }
                        
                        continue;
                    }

                    LoadAssetBundleResult result = LoadAssetBundle(file, bundleFile, bundleFile.Content, false);
                    
                    if (result.ErrorReason != LoadAssetBundleResult.Error.Success || result.Content == null)
                    {
                        string error = $"file: {file}\nreason: {result.ErrorReason}";
#if !SEAL_BUNDLE
                        GameSystem.DispatchMessage(
                            new ErrorMessage(ERROR.LoadAssetBundleFailed.SetSubMessage(error), 0));
                        yield break;
#else
                        Debug.LogError(error);
                        PatchChecker.IsGameQuit = true;
                        yield break;
#endif
                    }

                    if (bundleFile.Level <= BundleLevel.Additional)
                    {
                        var content = result.Content;
                        var req = content.LoadAllAssetsAsync();
                        yield return req;
                        var obj = req.allAssets[0];
                        var bundle = bundles[file];
                        bundle.Settle(obj);

                        appendDatasWithoutDependency.Add(file);
                    }
                }

                foreach (var a in appendDatasWithoutDependency)
                    bundles[a].IsSettled = true;
                break;
            }
        }
#endif

#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another engine's API (StatusIndicator, GameString, Waiting, Cri, BattleServiceProxy, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator LoadAssetBundleManifest()
        {
            StatusIndicator statusIndicator = null;
            while (true)
            {
                yield return new WaitUntil(() => 
                    TryShowStatusIndicator(GameString.Get(new GameString("LoadingText16")), out statusIndicator));

                bundles = new Dictionary<string, Bundle>();
                bundleDependencies = new Dictionary<string, List<Bundle>>();

#if !UNITY_EDITOR
                Bundle manifestBundle = LoadBundle(ManifestName, this);
#else
                Bundle manifestBundle = LoadBundleByFilenameWithoutRecord(Path.Combine(Silvervine.Client.NET.Configuration.CacheDirectory, this.ManifestName));
                if (manifestBundle == null)
                    manifestBundle = LoadBundle(ManifestName, this);
#endif

                var nameReq = manifestBundle.content.LoadAssetAsync(ManifestName);
                yield return nameReq;
                manifest = nameReq.asset as AssetBundleManifest;
                
                Debug.Log(
                    $"LoadedManifest : {string.Join(",", manifest.GetAllAssetBundles())} / {string.Join(",", manifest.GetAllAssetBundlesWithVariant())}");
                manifestBundle.Unsettle();
                manifestBundle = null;
                
                foreach (KeyValuePair<string, BundleFile> kv in bundleFiles)
                {
                    Silvervine.Core.NET.Concurrent.IO.Dispatch((param) =>
                            {
                                BundleFile bundleFile = param.Item2;
                                string file = param.Item1;

                                bundleFile.Dependencies = new List<BundleDependencyFile>();

                                long totalSize = 0;
                                foreach (string dependency in this.manifest.GetAllDependencies(file))
                                {
                                    var depended = bundleFiles[dependency];
                                    depended.Content = new BundleContent();
                                    GetBundleContent(depended.Content, dependency, depended.Hash);

                                    BundleDependencyFile dependencyFile = new BundleDependencyFile();
                                    dependencyFile.Name = dependency;
                                    dependencyFile.Hash = depended.Hash;
                                    dependencyFile.Content = depended.Content;

                                    bundleFile.Dependencies.Add(dependencyFile);
                                    totalSize += depended.Content.Size;
                                }
                                
                                bundleFile.TotalSize = totalSize;
                            },
                            () => { },
                            (e) =>
                            {
                                if (string.Compare(e.Message, "FatalError") != 0)
                                {
                                    throw e;
                                }
                            },
                            Tuple.Create(kv.Key, kv.Value));
                }
                
                totalCount = bundles.Count;
                
                break;
            }
            
            TryHideStatusIndicator(statusIndicator);
        }
#endif

#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another engine's API (StatusIndicator, GameString, Waiting, Cri, BattleServiceProxy, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator SettleBundles(BundleLevel maxBundleLevel,
            BundleLoadingType loadingType = BundleLoadingType.Static) // level 이하를 Settle
        {
            while (true)
            {
                UnsettleBundles();

                List<Bundle> appBundles = new List<Bundle>();
                List<string> appBundleNames = new List<string>();

                List<Bundle> otherBundles = new List<Bundle>();
                List<string> otherBundleNames = new List<string>();

                foreach (KeyValuePair<string, BundleFile> kv in bundleFiles)
                {
                    string file = kv.Key;
                    BundleFile info = kv.Value;

                    if (info.Level > maxBundleLevel)
                        continue;

                    var bundle = bundles[file];
                    if (bundle.IsSettled)
                        continue;

                    if (loadingType == BundleLoadingType.Static)
                    {
                        if (info.Level <= BundleLevel.Application)
                        {
                            appBundles.Add(bundle);
                            appBundleNames.Add(Path.Combine(Silvervine.Client.NET.Configuration.CacheDirectory,
                                bundle.File.Content.FullPath).Replace("\\", "/"));
                        }
                        else 
                        {
                            otherBundles.Add(bundle);
                            otherBundleNames.Add(Path.Combine(Silvervine.Client.NET.Configuration.CacheDirectory,
                                bundle.File.Content.FullPath).Replace("\\", "/"));
                        }
                    }
                    else
                    {
                        if (!bundle.SettleAsyncStart(false))
                            yield return bundle;
                    }
                }

                foreach (var appBundleName in appBundleNames)
                {
                    if (string.IsNullOrEmpty(appBundleName))
                        continue;
                    
                    if (-1 == appBundleName.IndexOf(Path.Combine(Silvervine.Client.NET.Configuration.CacheDirectory, "Patch").Replace("\\", "/"), StringComparison.Ordinal))
                        continue;

                    if (File.Exists(appBundleName))
                        continue;

                    throw Logger.LogFileFailed(appBundleName, "unknown");
                }
                
                foreach (var otherBundleName in otherBundleNames)
                {
                    if (string.IsNullOrEmpty(otherBundleName))
                        continue;
                    
                    if (-1 == otherBundleName.IndexOf(Path.Combine(Silvervine.Client.NET.Configuration.CacheDirectory , "Patch").Replace("\\", "/"), StringComparison.Ordinal))
                        continue;

                    if (File.Exists(otherBundleName))
                        continue;

                    throw Logger.LogFileFailed(otherBundleName, "unknown");
                }
                
                var appRequests = bundles["Lib.Assets.1.loc"].content.LoadAssetsAsync(appBundleNames.ToArray());
                yield return appRequests;
                
                GameObject go = GameObject.Find("StorybookEntity");
                
                appRequests.allAssets[0].GetUI().DataManager =
                    appRequests.allAssets[0].GetUI().SaveOnBundle(go) as StorybookIconDataManager;

                if (bundles["Lib.Assets.1.loc"].content.isStreamedSceneAssetBundle)
                {
                    var scenes = bundles["Lib.Assets.1.loc"].content.GetAllScenePaths();
                    SceneManager.LoadScene(Path.GetFileNameWithoutExtension(scenes[0]), LoadSceneMode.Additive);
                }
                
                var appAssets = bundles["Lib.Assets.1.loc"].content.LoadAllAssetsAsync();
                yield return appAssets;

                for (var i = 0; i < appAssets.allAssets.Length; ++i)
                    appBundles[i].Settle(appAssets.allAssets[i]);
                
                
                var otherRequests = bundles["Lib.Assets.10.loc"].content.LoadAssetsAsync(otherBundleNames.ToArray());
                yield return otherRequests;

                var otherAssets = bundles["Lib.Assets.10.loc"].content.LoadAllAssetsAsync();
                yield return otherAssets;

                for (var i = 0; i < otherAssets.allAssets.Length; ++i)
                    otherBundles[i].Settle(otherAssets.allAssets[i]);

                break;
            }
        }
#endif

#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another engine's API (StatusIndicator, GameString, Waiting, Cri, BattleServiceProxy, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator ShowWaitingScreen(bool skipFade = false)
        {
            while (true)
            {
                if (!waitingIndicator)
                    waitingIndicator = StatusIndicator.CreateTopStatusIndicatorWithoutDuplication();

                string message = GameString.Get(new GameString("LoadingText16"));
                waitingIndicator.SetTask(new TaskName
                {
                    prepare = new LocalizedTextBinder(() => message),
                    done = new LocalizedTextBinder(() => message),
                    Type = TaskType.Once
                });
                
                yield return new WaitForSeconds(0.5f);
                break;
            }
        }
#endif

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.LocalBundlesAndWaitingScreen.cs/.FullDownloadFlow.cs hold the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator DropDownWaitingScreenOrder()
        {
            if (Waiting.Instance == null)
                yield break;

            yield return this.waitingModule.DropDownWaitingScreenOrder();
        }
#endif

#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another engine's API (StatusIndicator, GameString, Waiting, Cri, BattleServiceProxy, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator HideWaitingScreen()
        {
            if (waitingIndicator)
            {
                var done = waitingIndicator.IsDone();
                
                waitingIndicator.EventOnDone += delegate(StatusIndicator sender)
                {
                    sender.Destroy();
                };
                
                yield return new WaitUntil(() => !waitingIndicator || waitingIndicator.IsDone());
            }
        }
#endif
        
        [Handler]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnMessage(CloseAssetBundleWaitingMessage msg)
        {
            Chore.Execute(CloseWaitingScreen());
        }
        
#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.LocalBundlesAndWaitingScreen.cs/.FullDownloadFlow.cs hold the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        void CloseWaitingScreen()
        {
            if (waitingModule == null)
            {
                return;
            }
            GameSystem.UnregisterModule(waitingModule);
            waitingModule = null;
        }
#endif
        

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator ShowWaitingIndicator()
        {
            yield return new WaitForSeconds(0.1f);//겉으로 보기에 뜨는 것처럼 보이도록 대기
        }

#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another engine's API (StatusIndicator, GameString, Waiting, Cri, BattleServiceProxy, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator HideWaitingIndicator()
        {
            while (true)
            {
                if (!waitingIndicator)
                    break;
                
                var done = waitingIndicator.IsDone();

                waitingIndicator.EventOnDone += delegate(StatusIndicator sender)
                {
                    sender.Destroy();
                };

                yield return new WaitUntil(() => !waitingIndicator || waitingIndicator.IsDone());
                break;
            }
            
            yield return new WaitForSeconds(0.1f);
        }
#endif

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FunnelDownloadStart()
        {
            new ReportFunnelMessage { FunnelInfo = "Progress_DL_Start" }.Dispatch();
            new Melvezo.ToyModule.ZENMETIXTrackingEvent { eventName = "Progress_DL_Start" }.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void FunnelDownloadComplete()
        {
            new ReportFunnelMessage { FunnelInfo = "Progress_DL_completed" }.Dispatch();
            new Melvezo.ToyModule.ZENMETIXTrackingEvent { eventName = "Progress_DL_completed" }.Dispatch();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void SetHQCardImagesReady()
        {
            IsHQReady = true;
            Debug.Log($"HQ Card Images Are Ready");
            CardDataImageInfo.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetSoundReady(BundleLevel downloadLevel)
        {
            Sound.SoundModule soundModule = GameSystem.FindModule<Sound.SoundModule>();
            if (soundModule != null)
            {
                if (downloadLevel == BundleLevel.Patch)
                {
                    soundModule.DownloadedBundleLevel = BundleLevel.Patch;
                }
                else if (downloadLevel == BundleLevel.Additional)
                {
                    soundModule.DownloadedBundleLevel = BundleLevel.Additional;
                    new Sound.VoiceDownloadComplete().Dispatch();
                }

                soundModule.Init();
            }
        }

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.LocalBundlesAndWaitingScreen.cs/.FullDownloadFlow.cs hold the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator Initialize(String bundleServerAddress_, bool isTutorialEnd)
        {
            yield break;
        }
#endif

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.LocalBundlesAndWaitingScreen.cs/.FullDownloadFlow.cs hold the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator DeactivatePlayButton()
        {
            var startInitialize = GameObject.FindObjectOfType<StartInitialize>();
            startInitialize.playButtonBackPanel?.SetActive(true);
            startInitialize.startArea?.SetActive(false);

            yield break;
        }
#endif

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.LocalBundlesAndWaitingScreen.cs/.FullDownloadFlow.cs hold the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerator Initialize_FullDownload()
        {
            HideVerboseString((value) => { HUD.Waiting(value); });
            ShowVerboseString();
            yield return YieldTaskMitigation(Waiting.CurrentTask);

            yield return Waiting.Instance.AppendTasks(
                new BundleLoadTaskName(),
                ShowWaitingIndicator,
                LoadAssetBundleManifest,
                DropDownWaitingScreenOrder,
                HideWaitingScreen,
                () => SettleBundles(ServiceModule.BundleLevel(), BundleLoadingType.Static),
                () => SettleBundles(ServiceModule.BundleLevel()),
                HideWaitingIndicator);

            bundleServerAddress = BundleServerAddrates[0];

            if (IsAdditionalBundleFileExists)
            {
                SetHQCardImagesReady();
            }

            if (!IsAdditionalBundleFileExists)
            {
                CheckIfUsedExternalMemory();
                GameSystem.DispatchMessage(new AdditionalMemoryInsufficientMessage());
            }

            yield break;
        }
#endif

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator WaitDoneInitialize()
        {
            while (isReady == false)
                yield return WaitFor.Seconds(0.01f);
        }

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.LocalBundlesAndWaitingScreen.cs/.FullDownloadFlow.cs hold the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator WaitAfterLoadingComplete()
        {
            while (isInitializeRelatedModulesAfterLoadingComplete == false)
                yield return YieldCache.WaitForSeconds(0.01f);
        }
#endif

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitRelatedModulesAfterSettleAppBundles()
        {
            ReportFunnelMessage initRelatedModulesAfterSettleAppBundles = new ReportFunnelMessage();
            initRelatedModulesAfterSettleAppBundles.FunnelInfo = $"Loading_Start_AppBundles";
            initRelatedModulesAfterSettleAppBundles.Dispatch();

            if (readyRelatedModulesAfterSettleAppBundles)
            {
                return;
            }
            readyRelatedModulesAfterSettleAppBundles = true;

            Localization.FontManager.Initialize();

            Sound.SoundModule soundModule = GameSystem.FindModule<Sound.SoundModule>();
            if (soundModule != null)
            {
                soundModule.InitBeforeBundleLoad();
            }

            // 카드 이미지 이니셜라이즈가 Refresh 를 이곳에서 하기 때문에, 카드 DB 초기화 후에 호출해야만 한다.
            CardViewImageRenderModule cardViewImageRenderModule = GameSystem.FindModule<CardViewImageRenderModule>();
            if (cardViewImageRenderModule != null)
            {
                cardViewImageRenderModule.Init();
            }

            ZenviRen.Data.DB.PostAssetBundleInit();

            UI.NotchSupport.ReloadDeviceData();

            ReportFunnelMessage initRelatedModulesAfterSettleAppBundlesDone = new ReportFunnelMessage();
            initRelatedModulesAfterSettleAppBundlesDone.FunnelInfo = $"Loading_End_AppBundles";
            initRelatedModulesAfterSettleAppBundlesDone.Dispatch();

            new EndInitRelatedModulesAfterSettleBundlesMessage().Dispatch();

            Resources.UnloadUnusedAssets();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InitRelatedModulesAfterSettleOtherBundles()
        {
            ReportFunnelMessage initRelatedModulesAfterSettleOtherBundlesBegin = new ReportFunnelMessage();
            initRelatedModulesAfterSettleOtherBundlesBegin.FunnelInfo = $"Loading_Start_Other";
            initRelatedModulesAfterSettleOtherBundlesBegin.Dispatch();

            InitRelatedModulesAfterSettleAppBundles();
            
            if (readyRelatedModulesAfterSettleOtherBundles)
            {
                return;
            }
            readyRelatedModulesAfterSettleOtherBundles = true;

            GameSystem.RegisterModule(new SeasonalControlModule(), ModulePriority.Default);
            
            SetSoundReady(BundleLevel.Patch);
            
            Data.DB.LocalizationDataRepository.PatchLocalizationDB();
            
            Data.DB.CardDataRepository.UpdateTranslateHash();

            UI.NotchSupport.ReloadDeviceData();

            UI.YoutubePlayerPopup.Reload();
            
            ReportFunnelMessage initRelatedModulesAfterSettleOtherBundlesDone = new ReportFunnelMessage();
            initRelatedModulesAfterSettleOtherBundlesDone.FunnelInfo = $"Loading_End_Other";
            initRelatedModulesAfterSettleOtherBundlesDone.Dispatch();

            Resources.UnloadUnusedAssets();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsNeedDownloadAdditional()
        {
            if (this.IsAdditionalDownload)
            {
                return false;
            }

            long downloadSize = this.CollectFilesToDownload(BundleLevel.Additional, null, out long appSize, null, out long otherSize);

            if (SimulateMode)
            {
                return true;
            }
            
            if (downloadSize <= 0)
            {
                // 이미 다 받은 상태
                return false;
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator DownloadAdditional(Action onStart, Action onComplete)
        {
            while (true)
            {
                // 이미 다운로드가 시작됨
                if (downloadAdditionalChore != null)
                    break;
                
                if (this.IsAdditionalDownload)
                    break;
                
                onStart?.Invoke();
                FunnelDownloadStart();
                
                yield return DownloadAdditionalInternal(false);
                onComplete?.Invoke();
                break;
            }
        }

#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another engine's API (StatusIndicator, GameString, Waiting, Cri, BattleServiceProxy, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator DownloadAdditionalInternal(bool backgroundDownload)
        {
#if UNITY_EDITOR
            if (SimulateMode)
            {
                downloadAdditionalChore = null;
                yield break;
            }
#endif

            while (true)
            {
                if (Bridge.IsOnline() == false)
                {
                    quitReason = QuitReason.OfflineUnauthorized;
                    GameSystem.DispatchMessage(new ErrorMessage(ERROR.Offline));
                    downloadAdditionalChore = null;
                    yield break;
                }

                // 추가 다운로드는 GameSystem을 끄지 않아서 자동 생성 체크가 통과되지 않아 FindObjectOfType 사용
                BattleServiceProxy battleServiceProxy = FindObjectOfType<BattleServiceProxy>();
                if (battleServiceProxy != null && battleServiceProxy.IsInBattle)
                {
                    yield return new WaitUntil(() => battleServiceProxy.IsInBattle == false);
                }

                if (this.IsAdditionalBundleFileExists == false)
                {
                    // 추가 다운로드
                    string additionalDownloadBundle = $"Lib.Assets.30.loc";

                    if (bundleFiles.ContainsKey(additionalDownloadBundle))
                    {
                        var additionalRequest = bundles[additionalDownloadBundle].content.LoadAssetAsync(additionalDownloadBundle, typeof(UnityEngine.Object));
                        yield return additionalRequest;

                        var additionalAsset = additionalRequest.asset as AssetBundleManifest;
                        if (additionalAsset != null)
                        {
                            if (false == additionalAsset.name.Equals(additionalDownloadBundle))
                            {
                                yield return Utilities.OpenQuitPopup(ERROR.AssetBundleInvalid, 0);
                            }
                        }
                    }
                }

                bool isDownload = false;

                long downloadSize = this.CollectFilesToDownload(BundleLevel.Additional, null, out long appSize, null, out long otherSize);
                if (downloadSize <= 0)
                {
#if SEAL_BUNDLE
                    // Lib.Script.2.dat 파일로 확인
                    SetHQCardImagesReady();
                    
                    downloadAdditionalChore = null;
                    yield break;
#else
                    if (backgroundDownload == false)
                    {
                        LoadingOpener.Instance.OpenLoadingScreen(GameString.Get(new GameString("LocalizationDBText0616")));
                    }
                    yield return MessageProxy.InitializeComplete();
                    if (backgroundDownload == false)
                    {
                        LoadingOpener.Instance.CloseLoadingScreen();
                    }
#endif
                }

                if (backgroundDownload == false)
                {
#if UNITY_EDITOR
                    if (totalFailedErrorCode != ERROR.None)
                    {
                        string error = "Simulated download failure!";
                        GameSystem.DispatchMessage(ERROR.DownloadFailed.SetSubMessage(error));
                        break;
                    }
#endif

                    downloadTotalSizeConfirmed = downloadSize <= 0;
                    while (!downloadTotalSizeConfirmed)
                    {
                        yield return YieldCache.WaitForSeconds(0.1f);

                        if (isDownload == false)
                        {
                            bool wifi = DeviceManager.IsWifi();

                            downloadTotalSizeConfirmed = true;

                            if (downloadSize > 0)
                            {
                                var possible = WaitFor.Return(CheckDownloadingPossible(downloadSize, wifi));
                                yield return possible;
                                if (possible.Value != 0)
                                {
                                    downloadAdditionalChore = null;
                                    yield break;
                                }
                            }
                            else
                            {
                                yield break;
                            }
                        }
                    }
                }

                downloadLevel = BundleLevel.Additional;
                LoadAssetBundleManifest().Doing();

                BundleLevel maxBundleLevel = BundleLevel.Additional;

                appSize = otherSize = 0;

                List<BundleFile> files = new List<BundleFile>();
                List<BundleFile> assetBundleFiles = new List<BundleFile>();
                totalSize = CollectFilesToDownload(maxBundleLevel, files, out appSize, assetBundleFiles, out otherSize);
                
                bool useServerListVersion = false;
                
                startDownloadTime = Time.time;
                yield return Download(files, useServerListVersion);
                yield return Download(assetBundleFiles, useServerListVersion);
                float progress = Mathf.InverseLerp(0, totalSize, (float) successSize);
                
                Debug.Log($"packageBytes : {packageBytes}, totalSize : {totalSize}, successSize : {successSize}, progress : {progress}, successCount : {successCount}, failedCount : {failedCount}, totalCount : {totalCount}");
                if (totalFailedErrorCode != ERROR.None)
                {
                    quitReason = QuitReason.DownloadUnstable;
                    GameSystem.DispatchMessage(totalFailedErrorCode);
                    downloadAdditionalChore = null;

                    yield break;
                }

                yield return YieldCache.WaitForSeconds(0.2f);
                Debug.Log("Download is complete");

                string filenameAdditional = Path.Combine(Silvervine.Client.NET.Configuration.CacheDirectory, "Additional") + ".total_size";
                if (File.Exists(filenameAdditional))
                {
                    File.Move(filenameAdditional, filenameAdditional.Replace(".total_size", ".packages"));
                }

                string additionalDownloadBundle2 = $"Lib.Assets.30.loc";

                if (this.bundleFiles == null || this.bundleFiles.ContainsKey(additionalDownloadBundle2) == false)
                {
                    yield return Logger.ThrowFileNotFound(additionalDownloadBundle2);
                }

                BundleFile file = this.bundleFiles[additionalDownloadBundle2];

                LoadAssetBundleResult result = LoadAssetBundle(additionalDownloadBundle2, file, file.Content, false);

                if (result.ErrorReason != LoadAssetBundleResult.Error.Success || result.Content == null)
                {
                    yield return Logger.ThrowFatalFailed(additionalDownloadBundle2);
                }

                if (file.Level <= BundleLevel.Additional)
                {
                    UnityEngine.AssetBundle content = result.Content;
                    AssetBundleRequest assetBundleRequest = content.LoadAssetAsync<AssetBundleManifest>(content.GetAllAssetNames()[0]);

                    yield return assetBundleRequest;

                    Bundle bundle = this.bundles[additionalDownloadBundle2];

                    bundle.Settle(assetBundleRequest.asset);

                    this.bundles[additionalDownloadBundle2].IsSettled = true;
                }

                SetHQCardImagesReady();

                downloadLevel = BundleLevel.Patch;

                ZenviRen.Data.DB.SaveFilesLoadManager.Instance.Initialize();

                if (isInitializeRelatedModulesAfterLoadingComplete)
                {
                    Localization.FontManager.Initialize();
                    // ModuleSetup 이후 다운로드를 시작했을 경우

                    
                        Sound.SoundModule soundModule = GameSystem.FindModule<Sound.SoundModule>();
                        if (soundModule != null)
                        {
                            Cri.Common.SoundModule moduleCommon =
                                GameSystem.FindModule<Cri.Common.SoundModule>();
                            if (moduleCommon)
                            {
                                while (moduleCommon.IsInitialized == false)
                                {
                                    yield return YieldCache.WaitForSeconds(0.1f);
                                }
                            }
                            
                            soundModule.DownloadedBundleLevel = BundleLevel.Patch;
                            soundModule.PlayTitle();
                        }

                    UI.NotchSupport.ReloadDeviceData();
                }

                // 다운로드 정보 텍스트 파일로 다운로드 된 상황 생성
                if (File.Exists(filenameAdditional))
                {
                    File.Delete(filenameAdditional);
                }
                System.IO.File.WriteAllText(filenameAdditional.Replace(".total_size", ".fin"), "");
                FunnelDownloadComplete();
                
                break;
            }

            ZenviRen.Data.DB.PostAssetBundleInit();
            downloadAdditionalChore = null;
        }
#endif

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAllAdditional_DebugOnly()
        {
            foreach (KeyValuePair<string, Bundle> kv in bundles)
            {
                if (kv.Value.File.Level != BundleLevel.Additional)
                {
                    continue;
                }

                if (kv.Value.File.Valid == false)
                {
                    continue;
                }

                if (kv.Value.IsSettled)
                {
                    kv.Value.Unsettle(kv.Value.ReferenceCount, true);
                }

                kv.Value.File.Valid = false;
                System.IO.File.Delete(kv.Value.File.Content.FullPath);
            }

            if (downloadAdditionalChore != null)
            {
                // 이어서 받는 과정을 위해서 필요
                return;
            }
            
            IsAdditionalDownload = false;
            IsHQReady = false;
            CardDataImageInfo.Refresh();
            SetSoundReady(BundleLevel.Patch);
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsAssetBundleSettled(string bundleName)
        {
            return bundles.TryGetValue(bundleName, out Bundle value) && value.IsSettled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator SettleAssetBundleAsync(string bundleName)
        {
            while (bundles == null)
                yield return null;

            if (!bundles.TryGetValue(bundleName, out Bundle value)) yield break;

            yield return value.SettleAsync();
        }
    }
}
