/*
 * Downloads named content packs into the app's persistent data folder and tracks which ones are
 * loaded, driven by requests dispatched to this module. A load request either joins an in-flight
 * load for the same name, returns an already loaded entry, or starts a LoadingChore. That chore
 * fetches "List.txt" from the source web path, parses it into the pack's meta, downloads every
 * listed file and writes a "Download.done" marker once all files arrive. Probe and verify requests
 * compare the remote list with the local list and files to report what would need downloading. The
 * DLCs and loadings dictionaries, both keyed by pack name, are the shared state between handlers
 * and chores.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Newtonsoft.Json;
using UnityEngine;
using Melvezo;

namespace Melvezo {
	public partial class DLCModule : Module {
		/// <summary>
		/// Folder name under Application.persistentDataPath; each pack lives in BasePath/&lt;pack
		/// name&gt;.
		/// </summary>
		public string BaseFolder;
		public string BasePath { [MethodImpl(MethodImplOptions.NoInlining)] get { return UnityPath.PlatformCombine(Application.persistentDataPath, BaseFolder); } }
		/// <summary>
		/// Every pack whose load has started, including ones still in the Loading state; entries
		/// whose load ends unloaded are removed by LoadingFinished.
		/// </summary>
		public Dictionary<string, LoadedDLC> DLCs = new Dictionary<string, LoadedDLC>();
		/// <summary>
		/// In-flight chores by pack name, so a second request for the same name joins the running
		/// chore instead of starting another.
		/// </summary>
		Dictionary<string, LoadingChore> loadings = new Dictionary<string, LoadingChore>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered() {
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnUnregistering() {
		}

		public class LoadRequest : SuccessRequestBase {
			public string DLCName;
			public string SourceWebPath;
			[Reply] public LoadedDLC DLC;
		}

		public class ProbeRequest : SuccessRequestBase {
			public string DLCName;
			public string SourceWebPath;
			[Reply] public long UpdatedFilesTotalSize;
			[Reply] public List<DLCMetaFile.ContentFile> UpdatedFiles;
			[Reply] public List<DLCMetaFile.ContentFile> UpToDateFiles;
		}

		/// <summary>
		/// Carries a finished ProbeRequest as its input.
		/// </summary>
		public class RenewRequest : SuccessRequestBase {
			public ProbeRequest ProbeRequest;
			[Reply] public LoadedDLC DLC;
		}

		/// <summary>
		/// With CheckHash false only existence and size are checked; with it true each file is also
		/// read whole and its MD5 compared.
		/// </summary>
		public class VerifyRequest : SuccessRequestBase {
			public string DLCName;
			public bool CheckHash;
			[Reply] public List<DLCMetaFile.ContentFile> ValidFiles;
			[Reply] public List<DLCMetaFile.ContentFile> InvalidFiles;
		}

		/// <summary>
		/// Answers true and fills DLC when the name has an entry in DLCs, whatever its load state.
		/// </summary>
		public class IsLoadedQuery : QueryBase {
			public string DLCName;
			public LoadedDLC DLC;
		}

		/// <summary>
		/// Dispatched under the pack name before each file and on each download progress callback;
		/// DownloadedSize counts finished files plus the current file's bytes.
		/// </summary>
		public class DownloadProgress : MessageBase {
			public LoadedDLC DLC;
			public int CurrentFileSequence;
			public int TotalFileCount;
			public long DownloadedSize;
			public long TotalSize;
		}

		public class Loaded : MessageBase {
			public bool Success;
			public LoadedDLC DLC;
		}

		/// <summary>
		/// Builds a load request for the platform's bundle pack: for platform string P the name is
		/// "Bundles-P" and files come from webPath/P. It also points the BundleModule's BasePath at
		/// "DLC/Bundles-P", and returns null when no BundleModule is registered.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static LoadRequest MakeBundleLoadRequest(string webPath) {
			var bundleModule = GameSystem.FindModule<BundleModule>();
			if (bundleModule == null) {
				Debug.LogError("DLCModule.MakeBundleLoadRequest(): No Bundle Module.");
				return null;
			}

			var platformString = BundleModule.PlatformString();
			var dlcName = $"Bundles-{platformString}";
			bundleModule.BasePath = "DLC/" + dlcName;
			return new LoadRequest {
				DLCName = dlcName,
				SourceWebPath = UnityPath.WebCombine(webPath, platformString),
			};
		}

		/// <summary>
		/// Same name and web path as MakeBundleLoadRequest, without touching the BundleModule.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ProbeRequest MakeBundleProbeRequest(string webPath) {
			var platformString = BundleModule.PlatformString();
			var dlcName = $"Bundles-{platformString}";
			return new ProbeRequest {
				DLCName = dlcName,
				SourceWebPath = UnityPath.WebCombine(webPath, platformString),
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Handler]
		bool Handler(IsLoadedQuery query) {
			var loaded = DLCs.GetOrDefault(query.DLCName);
			if (loaded != null)
				query.DLC = loaded;
			return (loaded != null);
		}

		/// <summary>
		/// Reads the remote list, then runs a size-only VerifyRequest on the local copy. If that
		/// fails, every remote file counts as updated. Otherwise a file is up to date only when a
		/// valid local entry has the same path, size and hash. The hash compared is the one
		/// recorded in the local list, not one computed from the file.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[RequestHandler]
		IEnumerator RequestHandler(ProbeRequest req) {
			HttpModule.LoadRequest listLoad = null;
			DLCMetaFile loadedMeta = null;
			VerifyRequest verify = null;

			req.UpdatedFilesTotalSize = 0;
			req.UpdatedFiles = new List<DLCMetaFile.ContentFile>();
			req.UpToDateFiles = new List<DLCMetaFile.ContentFile>();

			var firstDef = new DLCDef {
				Name = req.DLCName
			};
			firstDef.Path = UnityPath.PlatformCombine(BasePath, req.DLCName);
			listLoad = new HttpModule.LoadRequest {
				WebPath = UnityPath.WebCombine(req.SourceWebPath, "List.txt"),
			};
			yield return WaitFor.Reply(listLoad);
			if (!listLoad.Success) {
				yield return Exit.ReplyResult(req, false);
			}

			loadedMeta = DLCMetaFile.FromContent(firstDef, listLoad.UTF8StringData);
			if (loadedMeta == null) {
				yield return Exit.ReplyResult(req, false);
			}

			verify = new VerifyRequest {
				DLCName = req.DLCName,
				CheckHash = false,
			};
			yield return WaitFor.Reply(verify);

			// Verify fails when no local list can be read, so nothing local is trusted.
			if (!verify.Success) {
				foreach (var loadedFile in loadedMeta.Files) {
					req.UpdatedFilesTotalSize += loadedFile.Size;
					req.UpdatedFiles.Add(loadedFile);
				}
				yield return Exit.ReplyResult(req, true);
			}

			foreach (var loadedFile in loadedMeta.Files) {
				var verifyFile = verify.ValidFiles.FindByKey((e, k) => e.Path == k, loadedFile.Path);
				if (verifyFile == null || verifyFile.Size != loadedFile.Size || verifyFile.Hash != loadedFile.Hash) {
					req.UpdatedFiles.Add(loadedFile);
					req.UpdatedFilesTotalSize += loadedFile.Size;
				} else
					req.UpToDateFiles.Add(loadedFile);
			}

			req.ReplyResult(true);
			yield break;
		}

		/// <summary>
		/// Loads the local list from the pack folder; if that fails the request fails. Otherwise it
		/// succeeds and each listed file lands in ValidFiles or InvalidFiles.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[RequestHandler]
		void RequestHandler(VerifyRequest req) {
			var dlc = new DLCDef();
			dlc.Name = req.DLCName;
			dlc.Path = UnityPath.PlatformCombine(BasePath, req.DLCName);

			var loadedMeta = DLCMetaFile.FromLocal(dlc);
			if (loadedMeta == null) {
				req.ReplyResult(false);
				return;
			}

			var md5 = MD5.Create();
			req.ValidFiles = new List<DLCMetaFile.ContentFile>();
			req.InvalidFiles = new List<DLCMetaFile.ContentFile>();
			foreach (var loadedFile in loadedMeta.Files) {
				var hashValid = false;

				if (File.Exists(loadedFile.FullPath)) {
					var fileInfo = new FileInfo(loadedFile.FullPath);
					// The file length is cast to int before comparing with the listed size.
					if (loadedFile.Size == (int)fileInfo.Length) {
						if (req.CheckHash) {
							var bytes = File.ReadAllBytes(loadedFile.FullPath);
							var hash = md5.ComputeHash(bytes).ToHexString();
							hashValid = (loadedFile.Hash == hash);
						} else {
							hashValid = true;
						}
					}
				}

				if (hashValid) {
					req.ValidFiles.Add(loadedFile);
				} else {
					req.InvalidFiles.Add(loadedFile);
				}
			}

			req.ReplyResult(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[RequestHandler]
		void RequestHandler(LoadRequest req) {
			// A request for a name already loading joins that chore only when its source path
			// matches; a different path for the same name is refused.
			var loading = loadings.GetOrDefault(req.DLCName);
			if (loading != null) {
				if (loading.DLC.SourceWebPath != req.SourceWebPath) {
					Debug.LogError($"DLCModule.RequestHandler(LoadRequest): SourcePath is different: {req.DLCName} / {req.SourceWebPath} / {loading.DLC.SourceWebPath}");
					req.Success = false;
					req.Reply();
					return;
				}
				loading.AddRequest(req);
				return;
			}

			// A name already in DLCs with no chore running is loaded, so it is answered at once.
			var loaded = DLCs.GetOrDefault(req.DLCName);
			if (loaded != null) {
				req.Success = true;
				req.DLC = loaded;
				req.Reply();
				return;
			}

			var def = new DLCDef();
			def.Name = req.DLCName;
			def.Path = UnityPath.PlatformCombine(BasePath, req.DLCName);

			loaded = new LoadedDLC();
			loaded.Def = def;
			loaded.Meta = new DLCMetaFile(def);
			loaded.SourceWebPath = req.SourceWebPath;
			loaded.State = LoadedDLC.LoadState.Loading;
			// Registered before the chore runs, so IsLoadedQuery already reports the pack while it
			// is still loading.
			DLCs.Add(loaded.Def.Name, loaded);

			loading = new LoadingChore(loaded, req);
			loading.OnFinished += LoadingFinished;
			loadings.Add(loaded.Def.Name, loading);
			// The chore is stored in loadings before Execute, so requests arriving during the load
			// find it.
			loading.Execute();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void LoadingFinished(Chore chore) {
			var loading = chore as LoadingChore;
			if (!loading.DLC.IsLoaded)
				DLCs.Remove(loading.DLC.Def.Name);
			loadings.Remove(loading.DLC.Def.Name);
		}
		
		partial class LoadingChore : ChoreBase {
			public LoadedDLC DLC;
			List<LoadRequest> requests;
			int downloadedFileSize;
			bool downloadContentsSuccess;
			DownloadProgress progressMsg;

			[MethodImpl(MethodImplOptions.NoInlining)]
			public override IEnumerator Start() {
				HttpModule.LoadRequest listLoad = null;
				LoadSource loadSource = LoadSource.None;

				// The list is not written to the cache by the HTTP request; it falls back to the
				// cached list at Meta.Path when the web fetch fails.
				listLoad = new HttpModule.LoadRequest {
					WebPath = UnityPath.WebCombine(DLC.SourceWebPath, "List.txt"),
					LocalCachePath = DLC.Meta.Path,
					WriteCache = false,
					FallbackToCache = true,
				};
				yield return WaitFor.Reply(listLoad);
				loadSource = listLoad.LoadSource;
				switch (loadSource) {
				// With LatestCache the downloaded marker decides whether the files are already
				// complete or must be fetched again.
				case LoadSource.LatestCache:
					if (!ParseList(listLoad.UTF8StringData)) {
						Finish(LoadedDLC.LoadState.Failed);
						yield break;
					}
					if (GetDownloadedMark()) {
						Finish(LoadedDLC.LoadState.LoadedUpToDate);
					} else {
						yield return DownloadContents();
						if (!downloadContentsSuccess) {
							Finish(LoadedDLC.LoadState.Failed);
							yield break;
						}
						Finish(LoadedDLC.LoadState.LoadedUpToDate);
					}
					break;
				case LoadSource.Web:
					// The marker is deleted before the new list is saved, so an interrupted
					// download is not taken as complete on the next start.
					SetDownloadedMark(false);
					FileEx.WriteAllBytes(listLoad.LocalCachePath, listLoad.Data);
					IOSDeviceEx.SetNoBackupFlag(listLoad.LocalCachePath);
					if (!ParseList(listLoad.UTF8StringData)) {
						Finish(LoadedDLC.LoadState.Failed);
						yield break;
					}
					yield return DownloadContents();
					if (!downloadContentsSuccess) {
						Finish(LoadedDLC.LoadState.Failed);
						yield break;
					}
					Finish(LoadedDLC.LoadState.LoadedUpToDate);
					break;
				// Offline, the cached list is accepted only when the marker says a full download
				// finished earlier; the state is Loaded rather than LoadedUpToDate.
				case LoadSource.OfflineCache:
					if (!ParseList(listLoad.UTF8StringData)) {
						Finish(LoadedDLC.LoadState.Failed);
						yield break;
					}
					if (!GetDownloadedMark()) {
						Finish(LoadedDLC.LoadState.Failed);
						yield break;
					}
					Finish(LoadedDLC.LoadState.Loaded);
					break;
				case LoadSource.None:
					Finish(LoadedDLC.LoadState.Failed);
					break;
				default:
					break;
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public void AddRequest(LoadRequest req) {
				requests.Add(req);
			}

			/// <summary>
			/// Parses the list into DLC.Meta and sums the file sizes into TotalSize; a list with no
			/// files counts as failure.
			/// </summary>
			[MethodImpl(MethodImplOptions.NoInlining)]
			bool ParseList(string listContent) {
				List<DLCMetaFile.ContentFile> files;
				if (DLC.Meta.Parse(listContent)) {
					DLC.TotalSize = 0;
					files = DLC.Meta.Files;
					for (var i = 0; i < files.Count; ++i)
						DLC.TotalSize += files[i].Size;
				} else {
					return false;
				}
				return (files.Count > 0);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			IEnumerator DownloadContents() {
				downloadContentsSuccess = false;
				downloadedFileSize = 0;
				progressMsg.DLC = DLC;
				progressMsg.TotalFileCount = DLC.Meta.Files.Count;
				progressMsg.TotalSize = DLC.TotalSize;

				var files = DLC.Meta.Files;
				for (var i = 0; i < files.Count; ++i) {
					progressMsg.CurrentFileSequence = i + 1;
					progressMsg.DownloadedSize = downloadedFileSize;
					progressMsg.Dispatch(DLC.Def.Name);

					var file = DLC.Meta.Files[i];
					if (!IsInsideFolder(file.FullPath, DLC.Def.Path)) {
						Debug.LogError($"LoadingChore.DownloadContents(): Path outside DLC folder: {file.Path}");
						yield break;
					}
					var loadReq = new HttpModule.DownloadRequest {
						WebPath = UnityPath.WebCombine(DLC.SourceWebPath, file.Path),
						LocalPath = file.FullPath,
						OnProgress = OnProgress,
					};
					// The timeout is at least 60 seconds and grows by one second per 30 KILO of
					// file size, so a file of 3600 × 30 KILO gets 3600 seconds.
					loadReq.TimeoutSecond = Mathf.Max(60, file.Size / (30 * Constant.KILO));
					yield return WaitFor.Reply(loadReq);
					if (!loadReq.Success) {
						Debug.LogError($"LoadingChore.DownloadContents(): Connection Failed: {file.FullPath}");
						yield break;
					}
					if (loadReq.Size != file.Size) {
						Debug.LogError($"LoadingChore.DownloadContents(): Size Mismatch: {file.FullPath} / {loadReq.Size} / {file.Size}");
						yield break;
					}
					IOSDeviceEx.SetNoBackupFlag(loadReq.LocalPath);
					downloadedFileSize += loadReq.Size;
				}
				SetDownloadedMark(true);
				downloadContentsSuccess = true;
			}

			/// <summary>
			/// Both paths are normalised first, so ".." segments cannot escape the folder. The
			/// trailing separator keeps a sibling folder from matching: for folder "/d/X" the root
			/// is "/d/X/", so "/d/X2/a" and "/d/X/../Y/a" (which becomes "/d/Y/a") both fail.
			/// </summary>
			static bool IsInsideFolder(string path, string folder) {
				var fullPath = Path.GetFullPath(path);
				var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				return fullPath.StartsWith(root, System.StringComparison.Ordinal);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			void OnProgress(HttpModule.DownloadRequest downloadRequest, long downloaded, long fileSize) {
				progressMsg.DownloadedSize = downloadedFileSize + downloaded;
				progressMsg.Dispatch(DLC.Def.Name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			void Finish(LoadedDLC.LoadState state) {
				DLC.State = state;
				var success = DLC.IsLoaded;

				for (var i = 0; i < requests.Count; ++i) {
					var req = requests[i];
					req.Success = success;
					req.DLC = DLC;
					req.Reply();
				}
				// Clearing keeps a later Finish call from replying to the same requests twice.
				requests.Clear();
				
				var msg = new Loaded { Success = success };
				msg.DLC = DLC;
				msg.Dispatch(DLC.Def.Name);
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			bool GetDownloadedMark() {
				return File.Exists(GetDownloadedFilePath());
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			void SetDownloadedMark(bool set) {
				var path = GetDownloadedFilePath();
				if (set) {
					FileEx.WriteAllText(path, "Done.");
					IOSDeviceEx.SetNoBackupFlag(path);
				} else {
					FileEx.Delete(path);
				}
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			string GetDownloadedFilePath() {
				return UnityPath.PlatformCombine(DLC.Def.Path, "Download.done");
			}
		}
	}
}
