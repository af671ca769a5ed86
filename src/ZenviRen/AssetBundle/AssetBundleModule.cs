using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Melvezo;

namespace ZenviRen.AssetBundle
{
	public partial class AssetBundleModule : Melvezo.Module
    {
        public static readonly int LastStageOfTutorial;
        public static readonly string APP_BUNDLE_SUFFIX;
        public static readonly string PATCH_BUNDLE_SUFFIX;

        string bundleServerAddress;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BundleLevel GetLevel(string bundleName)
		{
			// The checks run in this order, so a name with the patch suffix is Patch even if it
			// also looks like card data. Any name that matches nothing also falls back to Patch.
			if (bundleName.EndsWith(PATCH_BUNDLE_SUFFIX))
				return BundleLevel.Patch;
			if (bundleName.EndsWith(APP_BUNDLE_SUFFIX))
				return BundleLevel.App;
			if (bundleName.StartsWith("carddata/"))
				return bundleName.EndsWith(AssetBundleManager.HQCardBundleNameSuffix) ? BundleLevel.Additional : BundleLevel.Patch;
			if (bundleName.EndsWith(PlatformString()))
				return BundleLevel.Patch;
			return BundleLevel.Patch;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		BundleLevel GetLevelInternal(string bundleName)
		{
			// A level recorded from the bundle list wins over the one derived from the name.
			BundleFile bundleFile;
			if(bundleFiles.TryGetValue(bundleName, out bundleFile))
				return bundleFile.Level;
			else
				return GetLevel(bundleName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static BundleLoadingType GetLoadingType(string bundleName)
        {
            if (bundleName.StartsWith("carddata/"))
                return BundleLoadingType.Dynamic;

            if (bundleName.EndsWith(PlatformString()))
                return BundleLoadingType.Dynamic;

            return BundleLoadingType.Static;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static string PlatformString()
        {
            if (UnityPlatform.IsForWindows)
                return "x64";
            if (UnityPlatform.IsForAndroid)
                return "Android";
            if (UnityPlatform.IsForIOS)
                return "iOS";
			if (UnityPlatform.IsForWebGL)
				return "WebGL";

			if (Application.isEditor)
				return "x64";
			else
				return "WebGL";
        }
        
		static string DlcFolderName {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return "DLC";
			}
		}

		static string DlcName {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return "Bundles-" + BundleModule.PlatformString();
			}
		}

		static string LocalBundleFullPath {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return Path.Combine(Application.persistentDataPath, Path.Combine(DlcFolderName, DlcName));
			}
		}

		static string LocalBundleListPath {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return Path.Combine(LocalBundleFullPath, "List.txt");
			}
		}

		static string AppBundlePath {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return Path.Combine(Application.streamingAssetsPath, PlatformString());
			}
		}

		static string AppBundleListPath {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return Path.Combine(AppBundlePath, "List.txt");
			}
		}

        string ServerBundlePath {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return bundleServerAddress;
			}
		}

		string ServerBundleListPath {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return UnityPath.WebCombine(ServerBundlePath, "List.txt");
			}
		}

		static bool? simulateMode = null;
		public static bool SimulateMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The value is cached only once GameSystem is initialized. Until then it stays
				// null, and .Value throws.
				if(simulateMode == null && GameSystem.IsInitialized)
					simulateMode = GameSystem.Config.GetBool("AssetBundleSimulator", true) ? UnityEngine.Application.isEditor : false;
				return simulateMode.Value;
			}
		}

		static bool? noUpdate = null;
		static bool NoUpdate {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				// This is cached only after initialization; before that it reports false without
				// caching.
				if (noUpdate == null && GameSystem.IsInitialized)
					noUpdate = GameSystem.Config.GetBool("PrototypeBuild", false) || GameSystem.Config.GetBool("NoAssetBundleUpdate", false);
				return noUpdate.GetValueOrDefault();
			}
		}

		static bool? excludeDevMode = null;
		static bool ExcludeDevMode {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				// Unlike the flags above, this reads GameSystem.Config without checking
				// GameSystem.IsInitialized.
				if (excludeDevMode == null)
					excludeDevMode = GameSystem.Config.GetBool("ExcludeDevMode", false);
				return excludeDevMode.Value;
			}
		}
		
		static bool? excludePatchBundle = null;
		static bool ExcludePatchBundle {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				if (excludePatchBundle == null)
					excludePatchBundle = GameSystem.Config.GetBool("ExcludePatchBundle", false);
				return excludePatchBundle.Value;
			}
		}

		Status currentStatus = Status.NotInitialized;
		public Status CurrentStatus {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get {
				return currentStatus;
			}
		}
		
		bool isReady = false;
		public bool IsReady {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isReady; }
		}

		bool isHQReady = false;
		public bool IsHQReady {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isHQReady; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { isHQReady = value; }
		}

		bool isDownloadCompleted = false;
		public bool IsDownloadCompleted {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isDownloadCompleted; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set { isDownloadCompleted = value; }
		}

		public bool IsAdditionalDownload {
			// Stored in PlayerPrefs, so it persists across launches; Save is called right after
			// each write.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return PlayerPrefs.HasKey("DownloadAdditionalBundles") && PlayerPrefs.GetInt("DownloadAdditionalBundles") > 0; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set {
				PlayerPrefs.SetInt("DownloadAdditionalBundles", value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}

		bool isOnLoadingSteps = false;
		public bool IsOnLoadingSteps {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return isOnLoadingSteps; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { isOnLoadingSteps = value; }
		}
		
		bool downloadTotalSizeConfirmed = false;
		long downloadTotalSize = 0;

		Dictionary<string, BundleFile> bundleFiles = new Dictionary<string, BundleFile>();
		Dictionary<string, Bundle> bundles = new Dictionary<string, Bundle>();

		long alreadyDownloadedSize = 0;
		DownloadProgress downloadProgressMsg = new DownloadProgress();
		LocalBundleListWriter localListWriter = null;

		AssetBundleWaitingModule waitingModule;
		BackgroundDownloadIndicatorModule indicatorModule;
		
		bool readyRelatedModulesAfterSettleAppBundles;
		bool readyRelatedModulesAfterSettleOtherBundles;

		Chore downloadAdditionalChore;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			base.OnRegistered();

			AssetBundleManager.Module = this;
			currentStatus = Status.NotInitialized;

			CardDataImageInfo.Initialize(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnUnregistering()
		{
			base.OnUnregistering();

			CardDataImageInfo.Destroy();
			
			Debug.Log("AssetBundleManager.Module = null");
		}

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.BundleLists.cs/.FileDownloads.cs hold the one built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator ShowErrorDialogForRetry(ErrorSituation error)
		{
			// Any way of closing the dialog other than retry quits the app.
			yield return AssetBundleErrorDialog.Show(error);

			if(DialogManagerModule.CloseReasonOfLast == AssetBundleErrorDialog.RetryReason)
				yield break;
			else
				Application.Quit();
		}
#endif

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.BundleLists.cs/.FileDownloads.cs hold the one built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator LoadAppBundleList(Dictionary<string, DLCMetaFile.ContentFile> appBundleFiles)
		{
			string appBundleListPath = UnityPath.MakeLocalPath(AppBundleListPath);

			appBundleFiles.Clear();
			yield return AssetBundleManager.LoadDLCMetaFile(appBundleListPath, appBundleFiles);
		}
#endif

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.BundleLists.cs/.FileDownloads.cs hold the one built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator LoadLocalBundleList(Dictionary<string, DLCMetaFile.ContentFile> localBundleFiles)
		{
			currentStatus = Status.LoadingLocalBundleList;

			localBundleFiles.Clear();
			// On a first run there is no local list, so the dictionary stays empty and every
			// package counts as not yet stored.
			if(FileEx.Exists(LocalBundleListPath))
				yield return AssetBundleManager.LoadDLCMetaFile(LocalBundleListPath, localBundleFiles);
		}
#endif
		
#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.BundleLists.cs/.FileDownloads.cs hold the one built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator LoadServerBundleList(Dictionary<string, DLCMetaFile.ContentFile> serverBundleFiles)
		{
			currentStatus = Status.LoadingServerBundleList;

			serverBundleFiles.Clear();
			
			yield return AssetBundleManager.LoadDLCMetaFile(ServerBundleListPath, serverBundleFiles, true);

			// An empty server list is treated as a failed load.
			if (serverBundleFiles.Count == 0)
				yield return ErrorHandling(new DownloadAssetBundleFailed(), ShowErrorDialogForRetry(ErrorSituation.LoadServerBundleListFailed));
		}
#endif
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator LoadFakeServerBundleList(Dictionary<string, DLCMetaFile.ContentFile> serverBundleFiles)
		{
			serverBundleFiles.Clear();
			
			// serverBundleFiles 가 AppBundle 의 List.txt 와 같도록 꾸민다
			yield return LoadServerStaticBundleList(serverBundleFiles);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator InitBundleFiles()
		{
			#region DLCMetaFile.ContentFile Loading
			var appBundleFiles		= new Dictionary<string, DLCMetaFile.ContentFile>();
			var localBundleFiles	= new Dictionary<string, DLCMetaFile.ContentFile>();
			var serverBundleFiles	= new Dictionary<string, DLCMetaFile.ContentFile>();
			
			yield return LoadAppBundleList(appBundleFiles);
			yield return LoadLocalBundleList(localBundleFiles);
			
			// In this mode the shipped list stands in for the server list, so every shipped
			// package counts as current and nothing is fetched.
			if(ExcludeDevMode)
				yield return LoadFakeServerBundleList(serverBundleFiles);
			else
				yield return LoadServerBundleList(serverBundleFiles);
			#endregion
			currentStatus = Status.WhilePreparing;

			var needToCopyFiles = new List<KeyValuePair<string, string>>();
			long needToCopySize = 0;

			ValidateAndGatherFiles(appBundleFiles, localBundleFiles, serverBundleFiles, needToCopyFiles, out needToCopySize);

			// Files are copied before the list is saved, so the saved list also covers the entries
			// that are valid only because of this copy.
			yield return MoveIncludedAssetBundleFiles(needToCopyFiles);
			yield return SaveBundleFilesDataToLocalBundleList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator MoveIncludedAssetBundleFile(string fromPath, string toPath)
		{
			string localFromPath = UnityPath.MakeLocalPath(fromPath);

			// In this mode only paths ending with the patch suffix are copied; other files are
			// skipped even though they are already marked valid.
			if(ExcludePatchBundle)
			{
				// 패치 번들 제외 모드일 경우, 패치번들을 LocalData로 모두 복사하기만 하고,
				// 나머지 serverBundleFile 들은 카피하지 않도록 한다
				if(fromPath.EndsWith(PATCH_BUNDLE_SUFFIX))
				{
					yield return FileEx.CopyAsync(localFromPath, toPath);

					Debug.Log($"Copy From({localFromPath}) to ({toPath})");
				}
				else	// 그외에 전부 복사하지 않는다
				{
					yield return null;
				}
			}
			// 일반적인 패치 모드일 경우
			else
			{
				yield return FileEx.CopyAsync(localFromPath, toPath);

				Debug.Log($"Copy From({localFromPath}) to ({toPath})");
			}
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void ValidateAndGatherFiles(
			Dictionary<string, DLCMetaFile.ContentFile> appBundleFiles,
			Dictionary<string, DLCMetaFile.ContentFile> localBundleFiles,
			Dictionary<string, DLCMetaFile.ContentFile> serverBundleFiles,
			List<KeyValuePair<string, string>> needToCopyFiles,
			out long needToCopySize)
		{
			// clean local bundles
			foreach(var itLocal in localBundleFiles)
			{
				string path = itLocal.Key;

				if(!serverBundleFiles.ContainsKey(path))
				{
					string fullPath = itLocal.Value.FullPath;
					FileEx.Delete(fullPath);
				}
			}

			Func<string, BundleLevel> GetBundleLevelFromPath = (path) => GetLevel(path);

			needToCopySize = 0;

			// Each server entry lands in bundleFiles exactly once: valid if the stored copy
			// already matches, valid if the shipped copy matches and will be copied, otherwise
			// invalid so it will be downloaded. bundleFiles.Add throws on a duplicate path, so
			// this assumes bundleFiles starts empty.
			foreach(var itServer in serverBundleFiles)
			{
				string path = itServer.Key;
				var serverContent = itServer.Value;

				DLCMetaFile.ContentFile localContent;
				if(localBundleFiles.TryGetValue(path, out localContent) == true)
				{
					// Both size and hash must match; a stored file that differs in either is
					// deleted and then treated like a missing one.
					if(serverContent.Size == localContent.Size && serverContent.Hash == localContent.Hash)
					{
						bundleFiles.Add(path, new BundleFile() { Valid = true, Level = GetBundleLevelFromPath(path), Content = serverContent });

						continue;
					}
					else
					{
						FileEx.Delete(localContent.FullPath);
					}
				}

				DLCMetaFile.ContentFile appContent;
				if (appBundleFiles.TryGetValue(path, out appContent) == true)
				{
					// A shipped package is used only if it matches the server entry exactly. It is
					// copied from the app package to the server entry's path, and the server's
					// content record is kept.
					if(serverContent.Size == appContent.Size && serverContent.Hash == appContent.Hash)
					{
						needToCopyFiles.Add(new KeyValuePair<string, string>(path, appContent.Path));
						needToCopySize += appContent.Size;

						bundleFiles.Add(path, new BundleFile() { Valid = true, Level = GetBundleLevelFromPath(path), Content = serverContent });

						continue;
					}
				}

				bundleFiles.Add(path, new BundleFile() { Valid = false, Level = GetBundleLevelFromPath(path), Content = serverContent });
			}
		}

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.BundleLists.cs/.FileDownloads.cs hold the one built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator MoveIncludedAssetBundleFiles(List<KeyValuePair<string, string>> files)
		{
			currentStatus = Status.MovingIncludedFiles;

			if(files.Count > 0)
				yield return SequentialRoutine.Do(files, it => MoveIncludedAssetBundleFile(it.Key, it.Value));
		}
#endif

#if ASSETBUNDLEMODULE_REPEATS // Left out: a second copy; AssetBundleModule.BundleLists.cs/.FileDownloads.cs hold the one built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator SaveBundleFilesDataToLocalBundleList()
		{
			currentStatus = Status.SavingBundleFilesDataToLocalBundleList;

			// The list is rebuilt from scratch with only the valid entries. Setting the writer to
			// null afterwards means later Append calls in the download handlers need a writer
			// assigned again before downloads start.
			localListWriter.Initialize(LocalBundleListPath);
			foreach(var it in bundleFiles.Where(it => it.Value.Valid == true))
				localListWriter.Append(it.Value.Content);
			localListWriter.Flush();
			localListWriter = null;
			
			yield break;
		}
#endif

		[Melvezo.Handler]
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnAssetProgress(AssetDownloadProgress msg)
		{
			// Progress adds the current file's bytes to the total already finished, so
			// alreadyDownloadedSize has to hold the earlier files' total.
			downloadProgressMsg.DownloadedSize = alreadyDownloadedSize + msg.CurrentSize;
			downloadProgressMsg.Dispatch();
		}

		[Melvezo.Handler]
		[MethodImpl(MethodImplOptions.NoInlining)]
		void OnAssetDownloaded(AssetDownloaded msg)
		{
			downloadProgressMsg.DownloadedSize = alreadyDownloadedSize + msg.CurrentSize;
			downloadProgressMsg.Dispatch();

			BundleFile bundleFile;
			// Only names found in bundleFiles are marked valid and appended to the local list; any
			// other downloaded name is ignored.
			if(bundleFiles.TryGetValue(msg.DownloadedAssetName, out bundleFile) == true)
			{
				bundleFile.Downloading = false;
				bundleFile.Valid = true;

				localListWriter.Append(bundleFile.Content);
			}
		}

#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another downloader's API (ANetGlobal, AssetBundleDownloader, WaitingModule, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator DownloadFiles_Native(long totalSize, List<BundleFile> files)
		{
			// The native service is started before the request is posted, except in the editor.
			if(Application.isEditor == false)
			{
				ANetGlobal.PostMessage(new InitializeAssetBundlesOnAndroid());
			}

			#region Download
			currentStatus = Status.DownloadingAssetBundles;

			List<string> needToDownloadUrlList = new List<string>();
			List<string> needToSaveFilePathList = new List<string>();
			List<string> needToHashValueList = new List<string>();

			foreach (var file in files)
			{
				string url = UnityPath.WebCombine(ServerBundlePath, file.Content.Path);
				string targetPath = file.Content.FullPath;

				needToDownloadUrlList.Add(url);
				needToSaveFilePathList.Add(targetPath);
				needToHashValueList.Add(file.Content.Hash);
			}

			AssetBundleDownloadMessage msg = new AssetBundleDownloadMessage();

			msg.DownloadTotalSize = totalSize;
			msg.BundleUrls = needToDownloadUrlList.ToArray();
			msg.LocalPaths = needToSaveFilePathList.ToArray();
			msg.HashValues = needToHashValueList.ToArray();

			ANetGlobal.PostMessage(msg);

			yield return new WaitWhile(() => AssetBundleDownloader.IsDownloading);
			#endregion

			// If the total size was never collected before this download, the service is stopped,
			// the size collected, and the service restarted. The HQ level is used when the
			// additional download flag is set.
			if(!downloadTotalSizeConfirmed)
			{
				if(Application.isEditor == false)
				{
					ANetGlobal.PostMessage(new TerminateAssetBundlesService());
				}

				yield return YieldEx.WaitForInvoke(CollectFilesToDownload(IsAdditionalDownload ? BundleLevel.HQ : BundleLevel.Normal));
				totalSize = downloadTotalSize;

				if(Application.isEditor == false)
				{
					ANetGlobal.PostMessage(new InitializeAssetBundlesOnAndroid());
				}
			}

			if(WaitingModule.IsTooLongWaiting)
			{
				if(Application.isEditor == false)
				{
					ANetGlobal.PostMessage(new TerminateAssetBundlesService());
				}

				yield return YieldEx.WaitForInvoke(CollectFilesToDownload(IsAdditionalDownload ? BundleLevel.HQ : BundleLevel.Normal));
				totalSize = downloadTotalSize;

				if(Application.isEditor == false)
				{
					ANetGlobal.PostMessage(new InitializeAssetBundlesOnAndroid());
				}

				WaitingModule.ResetTimerForWaitingAndStopWatching();
				yield return null;
				yield return WaitingDownload();
			}
			
			indicatorModule.StartDownload();
			
			yield return new WaitUntil(() => AssetBundleDownloader.IsDownloading == false);
			
			indicatorModule.FinishDownload();
		}
#endif

		[MethodImpl(MethodImplOptions.NoInlining)]
		DownloadTaskPriority CalcPriorityOf(BundleFile bundleFile)
		{
			// Card data that is not HQ, and the file named data@app, are queued ahead of
			// everything else.
			if (bundleFile.Content.Path.StartsWith("carddata/") && !bundleFile.Content.Path.Contains(AssetBundleManager.HQCardBundleNameSuffix))
				return DownloadTaskPriority.High;

			if (Path.GetFileName(bundleFile.Content.Path).Equals("data@app"))
				return DownloadTaskPriority.High;

			return DownloadTaskPriority.Default;
		}
		
#if ASSETBUNDLEMODULE_OTHER_ENGINE // Left out: written against another downloader's API (ANetGlobal, AssetBundleDownloader, WaitingModule, ...); AssetBundleModule.ReplacedMembers.cs holds the one built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator DownloadFiles_Default(long totalSize, List<BundleFile> files)
		{
			currentStatus = Status.DownloadingAssetBundles;

			var downloader = new AssetBundleDownloader();

			foreach(var file in files)
			{
				string url = UnityPath.WebCombine(ServerBundlePath, file.Content.Path);
				string targetPath = file.Content.FullPath;
				string hash = file.Content.Hash;
				var priority = CalcPriorityOf(file);

				downloader.AddDownloadList(url, targetPath, hash, priority);
			}

			// Three is passed to Start; what it controls is decided inside AssetBundleDownloader.
			downloader.Start(3);

			yield return downloader.DownloadRoutine(size =>
			{
				this.downloadProgressMsg.DownloadedSize = size;
				this.downloadProgressMsg.Dispatch();
			});

			// Files are marked valid and recorded only if every download succeeded. After one
			// failure none are recorded, even the ones that finished.
			if (downloader.FailedCount == 0)
			{
				foreach (var file in files)
				{
					file.Downloading = false;
					file.Valid = true;

					localListWriter.Append(file.Content);
				}
			}
		}
#endif

		[MethodImpl(MethodImplOptions.NoInlining)]
		IEnumerator DownloadFiles(long totalSize, List<BundleFile> files)
		{
			// The native path is used only on an Android device, not in the editor; every other
			// case uses the downloader in this module.
			if(Application.isEditor == false && Application.platform == RuntimePlatform.Android)
			{
				yield return DownloadFiles_Native(totalSize, files);
			}
			else
			{
				yield return DownloadFiles_Default(totalSize, files);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		long CollectFilesToDownload(BundleLevel maxBundleLevel, List<BundleFile> files = null)
		{
			long totalSize = 0;

			foreach(var it in bundleFiles)
			{
				var bundleFile = it.Value;
				
				// Levels are compared by their numeric order, so this takes every invalid file at
				// or below maxBundleLevel. For example, sizes 10 and 20 at Normal plus 5 at HQ
				// give 30 for Normal and 35 for HQ.
				if(bundleFile.Valid == false && bundleFile.Level <= maxBundleLevel)
				{
					// When files is null, this only measures and announces the total size without
					// building a list.
					if(files != null)
						files.Add(bundleFile);
					
					totalSize += bundleFile.Content.Size;
				}
			}
			
			// sort
			if(files != null)
				SortBundleFiles(ref files, BundlePriorityFuncs());

			DownloadableAssetBundleSizeMessage msg = new DownloadableAssetBundleSizeMessage();
			msg.DownloadTotalSize = totalSize;
			msg.Dispatch();

			// Storing the size and setting the confirmed flag here is what stops
			// DownloadFiles_Native from collecting again on its first check.
			downloadTotalSize = totalSize;
			downloadTotalSizeConfirmed = true;

			return totalSize;
		}
	}
}
