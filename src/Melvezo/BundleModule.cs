/*
 * Loads asset bundles listed in a platform manifest and counts how many holders keep each one
 * loaded. Initialize reads the manifest from BaseFullPath plus the platform folder and builds one
 * BundleInfo per bundle with its dependency lists. Nothing else can find a bundle until that has
 * filled bundleInfoes. Bundles are settled (loaded and given a reference) either through the
 * SettleBundleRequest handler, which loads dependencies first and queues concurrent requests for
 * the same bundle, or synchronously through SettleBundle. They are released through
 * UnsettleBundle, which unloads at zero references and then drops a reference from each
 * dependency. The load, scene, instantiate and list handlers settle a bundle temporarily when it
 * is not available and release it after replying.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Melvezo
{
	public class BundleModule : Module
	{
		public class Initialized : SuccessMessageBase { }
		/// <summary>
		/// Asks for one asset by name and Type. Async picks LoadAssetAsync over LoadAsset, and
		/// Success is true only when Object came back non-null.
		/// </summary>
		public class LoadRequest : RequestBase
		{
			[Reply]
			public UnityEngine.Object Object;
			public string BundleName;
			public string AssetName;
			public Type Type;
			public bool Async = false;
			[Reply]
			public bool Success = false;
		}
		public class LoadSceneRequest : RequestBase
		{
			public string BundleName;
			public string SceneName;
			public bool Additive = false;
			[Reply]
			public bool Success = false;
		}
		/// <summary>
		/// Has no Success flag: a null GameObject in the reply means the bundle was unknown, could
		/// not be loaded, or held no GameObject under PrefabName.
		/// </summary>
		public class InstantiateRequest : RequestBase
		{
			[Reply]
			public GameObject GameObject;
			public string BundleName;
			public string PrefabName;
		}
		public class ListAssetsRequest : RequestBase
		{
			public string BundleName;
			[Reply]
			public bool Success = false;
			[Reply]
			public List<string> AssetNames;
		}
		public class ListScenesRequest : RequestBase
		{
			public string BundleName;
			[Reply]
			public bool Success = false;
			[Reply]
			public List<string> ScenePaths;
		}
		/// <summary>
		/// Loads a bundle and its dependencies and adds one reference for this request. Each
		/// success is meant to be balanced by an UnsettleBundleCall or UnsettleBundle.
		/// </summary>
		public class SettleBundleRequest : RequestBase
		{
			public string BundleName;
			[Reply]
			public bool Success = false;
		}
		public class UnsettleBundleCall : MessageBase
		{
			public string BundleName;
		}


		private class BundleInfo
		{
			public string Name;
			public string Path;
			/// <summary>
			/// Holds every dependency the manifest reports, direct and indirect, and settling and
			/// releasing walk this list. DirectDependencies is read only by
			/// TrySettleBundleIfNotExists.
			/// </summary>
			public List<string> Dependencies = new List<string>();
			public List<string> DirectDependencies = new List<string>();
			public AssetBundle Bundle;
			/// <summary>
			/// Counts holders. It can drop below zero while a load is in flight, because
			/// ReleaseBundle subtracts for pending requests; FinishSettleRequest then adds the
			/// queued count back.
			/// </summary>
			public int RefCount;
			/// <summary>
			/// Set after the first successful load. Assets and ScenePaths keep the names read then
			/// and stay set after the bundle is unloaded, so the list handlers can answer without
			/// reloading.
			/// </summary>
			public bool LoadedOnce;
			public List<string> Assets;
			public List<string> ScenePaths;
			/// <summary>
			/// Holds settle requests waiting on the load in progress; a non-empty list means a load
			/// is already running for this bundle.
			/// </summary>
			public List<SettleBundleRequest> Requests = new List<SettleBundleRequest>();
		}


		public bool IsInitialized;
		public string BasePath = "WindowsNoEditor";
		public string BaseFullPath
		{
			// Bundle files sit under the app's persistent data folder, inside BasePath.
			get { return UnityPath.PlatformCombine(Application.persistentDataPath, BasePath); }
		}
		public List<string> BundleNames = new List<string>();
		public List<string> Variants = new List<string>();
		AssetBundleManifest manifest;
		Dictionary<string, BundleInfo> bundleInfoes = new Dictionary<string, BundleInfo>();

		#region Module Callback
		public override void OnRegistered()
		{
		}
		public override void Update()
		{
		}
		public override void OnUnregistering()
		{
			UnloadAll();
		}
		#endregion

		/// <summary>
		/// Maps the build target to the manifest folder name under BaseFullPath. WebGL in the
		/// editor uses the same folder as Windows builds; any other target yields null, which makes
		/// initialization fail.
		/// </summary>
		public static string PlatformString()
		{
			if (UnityPlatform.IsForAndroid) return "Android";
			else if (UnityPlatform.IsForWindows) return "x64";
			else if (UnityPlatform.IsForIOS) return "iOS";
			else if (UnityPlatform.IsForWebGL)
			{
				if (Application.isEditor)
				{
					return "x64";
				}
				return "WebGL";
			}
			return null;
		}

		public void Initialize()
		{
			// The outcome is reported through an Initialized message rather than a return value.
			Chore.Execute(InitializeChore);
		}
		System.Collections.IEnumerator InitializeChore()
		{
			string platform = PlatformString();
			if (platform == null)
			{
				IsInitialized = false;
				new Initialized { Success=false }.Dispatch();
				yield break;
			}
			string path = UnityPath.PlatformCombine(BaseFullPath, platform);
			var bundleRequest = AssetBundle.LoadFromFileAsync(path);
			yield return WaitFor.Async(bundleRequest);
			if (bundleRequest.assetBundle == null)
			{
				IsInitialized = false;
				new Initialized { Success=false }.Dispatch();
				yield break;
			}
			// The manifest is read from the manifest bundle by this fixed asset name.
			var request = bundleRequest.assetBundle.LoadAssetAsync<AssetBundleManifest>("AssetBundleManifest");
			yield return WaitFor.Async(request);
			manifest = request.asset as AssetBundleManifest;
			IsInitialized = manifest != null;
			// Unload(false) frees the manifest bundle but leaves the loaded manifest object
			// usable, so it can be queried below and released later in UnloadAll.
			bundleRequest.assetBundle.Unload(false);
			if (IsInitialized)
			{
				BundleNames.Clear();
				BundleNames.AddRange(manifest.GetAllAssetBundles());
				for (int i = 0; i < BundleNames.Count; i++)
				{
					string name = BundleNames[i];
					var info = CreateBundleInfo(name);
					// bundleInfoes is not cleared here, so Add throws if names from an earlier
					// initialization are still present.
					bundleInfoes.Add(info.Name, info);
				}
			}
			new Initialized { Success=IsInitialized }.Dispatch();
		}
		BundleInfo CreateBundleInfo(string name)
		{
			BundleInfo info = new BundleInfo();
			info.Name = name;
			info.Path = UnityPath.PlatformCombine(BaseFullPath, name);
			info.Dependencies.AddRange(manifest.GetAllDependencies(name));
			info.DirectDependencies.AddRange(manifest.GetDirectDependencies(name));
			return info;
		}

		[RequestHandler]
		System.Collections.IEnumerator Handler(SettleBundleRequest req)
		{
			var info = bundleInfoes.GetOrDefault(req.BundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.Handler_SettleBundleRequest(): No such Bundle: { req.BundleName }");
				req.Success = false;
				req.Reply();
				yield break;
			}
			if (info.Bundle != null)
			{
				info.RefCount++;
				// Already done.
				req.Success = true;
				req.Reply();
				yield break;
			}
			if (info.Requests.Count > 0)
			{
				// Waiting for Queue.
				info.Requests.Add(req);
				yield break;
			}
			// This request owns the load and stays in Requests, so later arrivals see a load in
			// progress and wait.
			info.Requests.Add(req);
			// Dependencies already loaded gain a reference directly. Unloaded ones are settled one
			// at a time by a nested request, which adds their reference on success.
			for (int i = 0; i < info.Dependencies.Count; i++)
			{
				string depName = info.Dependencies[i];
				var dep = bundleInfoes.GetOrDefault(depName);
				if (dep.Bundle != null)
				{
					dep.RefCount++;
					continue;
				}
				var depReq = new SettleBundleRequest();
				depReq.BundleName = depName;
				yield return WaitFor.Reply(depReq);
				if (!depReq.Success)
				{
					Debug.LogError($"BundleModule.Handler_SettleBundleRequest(): Fail to load dependent bundle: {depReq.BundleName} from {req.BundleName}");
					// Only dependencies before index i hold a reference from this request, so only
					// they are released. FinishSettleRequest then fails every queued request
					// because Bundle is still null.
					for (int j = 0; j < i; j++)
					{
						var depInfo = bundleInfoes.GetOrDefault(info.Dependencies[j]);
						UnsettleBundle(depInfo);
					}
					FinishSettleRequest(info);
					yield break;
				}
			}
			var bundleRequest = AssetBundle.LoadFromFileAsync(info.Path);
			yield return WaitFor.Async(bundleRequest);
			info.Bundle = bundleRequest.assetBundle;
			if (info.Bundle == null)
			{
				// Gives back the references taken on all dependencies.
				for (int j = 0; j < info.Dependencies.Count; j++)
				{
					UnsettleBundle(bundleInfoes.GetOrDefault(info.Dependencies[j]));
				}
			}
			else if (!info.LoadedOnce)
			{
				// Names are read once per bundle and cached for the list handlers.
				info.Assets = info.Bundle.GetAllAssetNames().ToList();
				info.ScenePaths = info.Bundle.GetAllScenePaths().ToList();
				info.LoadedOnce = true;
			}
			FinishSettleRequest(info);
		}
		[Handler]
		void Handler(UnsettleBundleCall msg)
		{
			UnsettleBundle(msg.BundleName);
		}
		[RequestHandler]
		System.Collections.IEnumerator Handler(LoadRequest req)
		{
			var info = bundleInfoes.GetOrDefault(req.BundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.Handler_LoadRequest(): No such Bundle: { req.BundleName }");
				req.Success = false;
				req.Reply();
				yield break;
			}
			// True only when this handler took its own reference, so it gives back exactly that
			// one after replying. A bundle already loaded by others is used without taking a
			// reference.
			bool settled = false;
			if (info.Bundle == null)
			{
				var settleReq = new SettleBundleRequest();
				settleReq.BundleName = req.BundleName;
				yield return WaitFor.Reply(settleReq);
				settled = settleReq.Success;
			}
			if (info.Bundle != null)
			{
				if (req.Async)
				{
					var assetRequest = info.Bundle.LoadAssetAsync(req.AssetName, req.Type);
					yield return WaitFor.Async(assetRequest);
					req.Object = assetRequest.asset;
				}
				else
				{
					req.Object = info.Bundle.LoadAsset(req.AssetName, req.Type);
				}
			}
			req.Success = req.Object != null;
			req.Reply();
			if (settled)
			{
				UnsettleBundle(info);
			}
		}
		[RequestHandler]
		System.Collections.IEnumerator Handler(LoadSceneRequest req)
		{
			var info = bundleInfoes.GetOrDefault(req.BundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.RequestHandler_LoadSceneRequest(): No such Bundle: { req.BundleName }");
				req.Success = false;
				req.Reply();
				yield break;
			}
			bool settled = false;
			if (info.Bundle == null)
			{
				var settleReq = new SettleBundleRequest();
				settleReq.BundleName = req.BundleName;
				yield return WaitFor.Reply(settleReq);
				settled = settleReq.Success;
			}
			AsyncOperation sceneOp = null;
			if (info.Bundle != null)
			{
				sceneOp = SceneManager.LoadSceneAsync(
					req.SceneName,
					req.Additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			}
			req.Success = info.Bundle != null;
			// The reply goes out as soon as the scene load starts, not when it completes.
			req.Reply();
			if (settled)
			{
				// The temporary reference is held until the scene load finishes, so the bundle is
				// not unloaded underneath it.
				if (sceneOp != null)
				{
					yield return WaitFor.Async(sceneOp);
				}
				UnsettleBundle(info);
			}
		}
		[RequestHandler]
		System.Collections.IEnumerator Handler(InstantiateRequest req)
		{
			var info = bundleInfoes.GetOrDefault(req.BundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.Handler_InstantiateRequest(): No such Bundle: { req.BundleName }");
				req.Reply();
				yield break;
			}
			bool settled = false;
			if (info.Bundle == null)
			{
				var settleReq = new SettleBundleRequest();
				settleReq.BundleName = req.BundleName;
				yield return WaitFor.Reply(settleReq);
				settled = settleReq.Success;
			}
			if (info.Bundle != null)
			{
				var prefab = info.Bundle.LoadAsset<GameObject>(req.PrefabName);
				if (prefab != null)
				{
					req.GameObject = UnityEngine.Object.Instantiate(prefab);
				}
			}
			req.Reply();
			if (settled)
			{
				UnsettleBundle(info);
			}
		}
		[RequestHandler]
		System.Collections.IEnumerator RequestHandler(ListAssetsRequest req)
		{
			var info = bundleInfoes.GetOrDefault(req.BundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.RequestHandler_ListAssetsRequest(): No such Bundle: { req.BundleName }");
				req.Success = false;
				req.Reply();
				yield break;
			}
			bool settled = false;
			// Checks LoadedOnce rather than Bundle: once names are cached, the reply comes from
			// the cache even if the bundle has since been unloaded.
			if (!info.LoadedOnce)
			{
				var settleReq = new SettleBundleRequest();
				settleReq.BundleName = req.BundleName;
				yield return WaitFor.Reply(settleReq);
				settled = settleReq.Success;
			}
			if (info.LoadedOnce)
			{
				// The cached list itself is handed out, not a copy, so changes made by the
				// receiver show up in later replies.
				req.AssetNames = info.Assets;
			}
			req.Success = req.AssetNames != null;
			req.Reply();
			if (settled)
			{
				UnsettleBundle(info);
			}
		}
		[RequestHandler]
		System.Collections.IEnumerator Handler(ListScenesRequest req)
		{
			var info = bundleInfoes.GetOrDefault(req.BundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.Handler_ListScenesRequest(): No such Bundle: { req.BundleName }");
				req.Success = false;
				req.Reply();
				yield break;
			}
			bool settled = false;
			if (!info.LoadedOnce)
			{
				var settleReq = new SettleBundleRequest();
				settleReq.BundleName = req.BundleName;
				yield return WaitFor.Reply(settleReq);
				settled = settleReq.Success;
			}
			if (info.LoadedOnce)
			{
				req.ScenePaths = info.ScenePaths;
			}
			req.Success = req.ScenePaths != null;
			req.Reply();
			if (settled)
			{
				UnsettleBundle(info);
			}
		}


		public List<string> ListBundles()
		{
			return bundleInfoes.Keys.ToList();
		}
		/// <summary>
		/// Unlike ListAssetsRequest, reads names from the loaded bundle and returns null when it is
		/// not loaded, without loading it.
		/// </summary>
		public string[] ListAssetNames(string bundleName)
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.ListAssetNames(): No such bundle: { bundleName }");
				return null;
			}
			if (info.Bundle == null)
			{
				return null;
			}
			return info.Bundle.GetAllAssetNames();
		}
		public string[] ListScenePaths(string bundleName)
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.ListScenePaths(): No such bundle: { bundleName }");
				return null;
			}
			if (info.Bundle == null)
			{
				return null;
			}
			return info.Bundle.GetAllScenePaths();
		}
		/// <summary>
		/// Neither this nor the other synchronous helpers loads or references the bundle; they work
		/// only on one already settled.
		/// </summary>
		public T LoadAsset<T>(string bundleName, string assetName) where T : UnityEngine.Object
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.LoadAsset(): No such bundle: { bundleName }");
				return null;
			}
			if (info.Bundle == null)
			{
				return null;
			}
			return info.Bundle.LoadAsset<T>(assetName);
		}
		public T[] LoadAllAsset<T>(string bundleName) where T : UnityEngine.Object
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.LoadAsset(): No such bundle: { bundleName }");
				return null;
			}
			if (info.Bundle == null)
			{
				return null;
			}
			return info.Bundle.LoadAllAssets<T>();
		}
		public bool LoadScene(string bundleName, string sceneName, bool additive = false)
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.LoadScene(): No such bundle: { bundleName }");
				return false;
			}
			if (info.Bundle == null)
			{
				return false;
			}
			SceneManager.LoadScene(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
			return true;
		}
		public bool IsSettledBundle(string bundleName)
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			return info != null && info.Bundle != null;
		}
		/// <summary>
		/// Only sends the request. True means the bundle name is known, not that loading succeeded.
		/// </summary>
		public bool SettleBundleAsync(string bundleName)
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.SettleBundleAsync(): No such bundle: { bundleName }");
				return false;
			}
			SettleBundleRequest req = new SettleBundleRequest();
			req.BundleName = bundleName;
			GameSystem.Request(req);
			return true;
		}
		/// <summary>
		/// Settles each unloaded direct dependency through SettleBundle, which then covers indirect
		/// ones; loaded dependencies gain no reference. The bundle itself gains a reference only
		/// when this call loads it, so repeated calls do not stack references.
		/// </summary>
		public bool TrySettleBundleIfNotExists(string bundleName)
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				return false;
			}
			foreach (var depName in info.DirectDependencies)
			{
				var dep = bundleInfoes.GetOrDefault(depName);
				if (dep != null && dep.Bundle == null)
				{
					SettleBundle(depName);
				}
			}
			if (info.Bundle == null)
			{
				info.Bundle = AssetBundle.LoadFromFile(info.Path);
				info.RefCount++;
			}
			if (!info.LoadedOnce)
			{
				info.Assets = info.Bundle.GetAllAssetNames().ToList();
				info.ScenePaths = info.Bundle.GetAllScenePaths().ToList();
				info.LoadedOnce = true;
			}
			return true;
		}
		/// <summary>
		/// This synchronous load walks all dependencies, settling unloaded ones recursively. It adds
		/// one reference to each dependency already loaded, and one to this bundle on every call.
		/// </summary>
		public bool SettleBundle(string bundleName)
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.SettleBundle(): No such bundle: { bundleName }");
				return false;
			}
			foreach (var depName in info.Dependencies)
			{
				var dep = bundleInfoes.GetOrDefault(depName);
				if (dep != null)
				{
					if (dep.Bundle != null)
					{
						dep.RefCount++;
					}
					else
					{
						SettleBundle(depName);
					}
				}
			}
			if (info.Bundle == null)
			{
				info.Bundle = AssetBundle.LoadFromFile(info.Path);
			}
			if (!info.LoadedOnce)
			{
				info.Assets = info.Bundle.GetAllAssetNames().ToList();
				info.ScenePaths = info.Bundle.GetAllScenePaths().ToList();
				info.LoadedOnce = true;
			}
			info.RefCount++;
			return true;
		}
		public bool UnsettleBundle(string bundleName)
		{
			var info = bundleInfoes.GetOrDefault(bundleName);
			if (info == null)
			{
				Debug.LogError($"BundleModule.UnsettleBundle(): No such bundle: { bundleName }");
				return false;
			}
			UnsettleBundle(info);
			return true;
		}
		/// <summary>
		/// Returns true only when this call dropped the count to zero and unloaded the bundle. A
		/// release on a bundle that is still loading cancels a reference FinishSettleRequest will
		/// grant. Unload(false) leaves assets already loaded from the bundle alive.
		/// </summary>
		bool ReleaseBundle(BundleInfo info)
		{
			if (info.Bundle == null)
			{
				if (info.Requests.Count == 0)
				{
					Debug.LogError($"BundleModule.ReleaseBundle(): Not loaded: " + info.Name);
				}
				else
				{
					info.RefCount--;
				}
				return false;
			}
			info.RefCount--;
			if (info.RefCount == 0)
			{
				info.Bundle.Unload(false);
				info.Bundle = null;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Checks only that every dependency name has an entry in bundleInfoes, not that the
		/// dependency is loaded.
		/// </summary>
		bool IsDependenciesLoaded(BundleInfo info)
		{
			for (int i = 0; i < info.Dependencies.Count; i++)
			{
				string depName = info.Dependencies[i];
				var dep = bundleInfoes.GetOrDefault(depName);
				if (dep == null)
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Dependencies are released only when this bundle is actually unloaded, one reference each
		/// through ReleaseBundle. A dependency reaching zero here is unloaded without releasing its
		/// own dependencies.
		/// </summary>
		bool UnsettleBundle(BundleInfo info)
		{
			if (ReleaseBundle(info))
			{
				for (int i = 0; i < info.Dependencies.Count; i++)
				{
					string depName = info.Dependencies[i];
					var dep = bundleInfoes.GetOrDefault(depName);
					ReleaseBundle(dep);
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Unload(true) also destroys objects loaded from the bundles and ignores reference counts.
		/// Afterwards bundleInfoes is empty and Initialize must run again before any bundle can be
		/// found, though BundleNames keeps the old names.
		/// </summary>
		void UnloadAll()
		{
			foreach (var kv in bundleInfoes)
			{
				var info = kv.Value;
				var bundle = info.Bundle;
				if (bundle != null)
				{
					bundle.Unload(true);
				}
			}
			bundleInfoes.Clear();
			Resources.UnloadAsset(manifest);
			manifest = null;
			IsInitialized = false;
		}
		/// <summary>
		/// Answers every queued request at once, and on success each queued request gains one
		/// reference. Example: two queued requests plus one release during the load leave RefCount
		/// at -1, which becomes 1 here, and both replies succeed.
		/// </summary>
		void FinishSettleRequest(BundleInfo info)
		{
			bool success = info.Bundle != null;
			if (success)
			{
				info.RefCount += info.Requests.Count;
			}
			else
			{
				info.RefCount = 0;
				Debug.LogError($"BundleModule.FinishSettleRequest(): Load Failed: { info.Name }");
			}
			for (int i = 0; i < info.Requests.Count; i++)
			{
				var req = info.Requests[i];
				req.Success = success;
				req.Reply();
			}
			info.Requests.Clear();
			// Zero is reachable only when releases during the load matched every queued request:
			// one request and one release give -1 + 1 = 0. The count is raised to 1 so
			// UnsettleBundle can bring it to zero, unloading the bundle and releasing its
			// dependencies.
			if (success && info.Bundle != null && info.RefCount == 0)
			{
				info.RefCount++;
				UnsettleBundle(info);
			}
		}

		/// <summary>
		/// Produces one line per known bundle in the form "name : reference count".
		/// </summary>
		public string DumpString()
		{
			var builder = new System.Text.StringBuilder();
			foreach (var kv in bundleInfoes)
			{
				var info = kv.Value;
				builder.AppendFormat("{0} : {1}\n", info.Name, info.RefCount);
			}
			return builder.ToString();
		}
	}
}
