/*
 * Loads and releases Unity AssetBundles by reference count, and answers queries about which
 * downloaded bundle files are valid. Two dictionaries are shared: `bundles` holds loadable Bundle
 * entries, and `bundleFiles` holds BundleFile records whose Valid flag gates every load. Each
 * settle call raises a bundle's count and loads the AssetBundle when the count first reaches one.
 * Each unsettle call lowers the count and unloads the bundle at zero, so settles and unsettles
 * must be paired. The LoadAsset family settles on demand and then reads assets, either at once or
 * as coroutine steps that yield ChoreReturn values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using Melvezo;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ZenviRen.AssetBundle
{
	public partial class AssetBundleModule : Module
	{
		/// <summary>
		/// The query carries a FilterType in, and OnValidBundlesQuery fills ValidAssetBundleNames
		/// in reply.
		/// </summary>
		public class ValidBundlesQuery : QueryBase
		{
			public enum BundleType
			{
				All,
				CardData,
			}

			public BundleType FilterType;

            [QueryReply]
			public IEnumerable<string> ValidAssetBundleNames;

            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int NumberOfValidAssetBundles()
			{
				// The handler stores a deferred LINQ sequence over bundleFiles, so each Count()
				// walks bundleFiles again and reflects its contents at that moment, not at reply
				// time.
				return ValidAssetBundleNames == null ? 0 : ValidAssetBundleNames.Count();
			}
		}

		public class ValidBundleQuery : QueryBase
		{
            /// <summary>
            /// OnValidBundleQuery looks up this exact key in bundleFiles.
            /// </summary>
            public string BundleNameToCheckValidation;

            [QueryReply]
			public bool IsValid;
        }


		public class InitializeProgress : MessageBase
		{
			public string DescriptionText;
            public int CurrentCount;
            public int TotalCount;
        }

		public class DownloadProgress : MessageBase
		{
			public string DescriptionText;
            public long DownloadedSize;
            public long TotalSize;
        }

		public class LoadingProgress : MessageBase
		{
			public string DescriptionText;
            public int CurrentLoadingCount;
            public int TotalLoadingCount;
        }


        /// <summary>
        /// An unknown name is ignored. For a known bundle, each call adds one reference to the
        /// bundle and one to every entry in AllDependencyList, and every one of those entries must
        /// be a key in bundles or the indexer throws. The references stay until UnsettleAssetBundle
        /// removes them.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void SettleAssetBundle(string bundleName)
		{
			if (bundles.TryGetValue(bundleName, out Bundle bundle))
			{
				// Dependencies are settled before the bundle itself, so their AssetBundles are
				// already loaded when the bundle's own load resolves references to them.
				foreach (var dependencyName in bundle.AllDependencyList)
				{
					this.bundles[dependencyName].Settle();
				}

				bundle.Settle();
			}
		}

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void UnsettleAssetBundle(string bundleName, bool force = false, bool unloadAllLoadedAssets = false)
		{
			// In any other status the call returns at once and all counts are left as they were.
			if (this.CurrentStatus != Status.ReadyFully)
				return;

			if (bundles.TryGetValue(bundleName, out Bundle bundle))
			{
				// With force, the bundle's whole current count is removed from it and from each
				// dependency. For example, if the bundle holds 3 and a shared dependency holds 5,
				// the bundle drops to 0 and unloads, and the dependency drops to 2 and stays
				// loaded.
				int unsettleCount = force ? bundle.ReferenceCount : 1;

				foreach (var dependencyName in bundle.AllDependencyList)
				{
					this.bundles[dependencyName].Unsettle(unsettleCount);
				}

				// Only the bundle itself receives unloadAllLoadedAssets. A dependency that reaches
				// zero above unloads with the default of false.
				bundle.Unsettle(unsettleCount, unloadAllLoadedAssets);
			}
		}


        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        bool IsAssetBundleExists(string bundleName)
		{
			return this.bundles.ContainsKey(bundleName);
		}


        /// <summary>
        /// Returns null for an unknown name, an invalid file, or a failed load. Otherwise it
        /// returns a copy of the lower-case, extension-free names in AssetNames. A settle done here
        /// adds a reference that stays until a matching UnsettleAssetBundle call.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string[] GetAllAssetNames(string bundleName, bool showDebug = true)
        {
            if (bundles.TryGetValue(bundleName, out Bundle bundle))
            {
                if (!bundle.File.Valid)
                    return null;

                if (!bundle.IsSettled)
                    this.SettleAssetBundle(bundleName);

                if (bundle.AssetBundle == null)
                    return null;

                return bundle.AssetNames.ToArray();
            }
            else
            {
                if (showDebug)
                {
                    UnityEngine.Debug.LogError("BundleModule.ListAssetNames(): No such bundle: " + bundleName);
                }

                return null;
            }
        }



        /// <summary>
        /// Example: "ui" with no listed prefix tries "ui@bundle" first and then "ui@app", and
        /// returns the first one whose AssetNames contains assetName. "carddata/x" is checked only
        /// as given. Each candidate checked is settled as a side effect of IsAssetInBundle, and
        /// string.Empty means no match.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string FindBundleName(string bundleNameWithoutSuffix, string assetName)
		{
			Func<string, string, bool> isAssetExisting = this.IsAssetInBundle;
            string patchedBundleName;

            // Each prefix test is joined by &&, so the suffix branch is taken only for names
            // that start with none of the three prefixes.
            bool useSuffix = !bundleNameWithoutSuffix.StartsWith("carddata")
                && !bundleNameWithoutSuffix.StartsWith("spine")
                && !bundleNameWithoutSuffix.StartsWith("scenes");

            if (useSuffix)
            {
				// 예: ui@bundle, ui@app
                patchedBundleName = bundleNameWithoutSuffix + PATCH_BUNDLE_SUFFIX;
                if (isAssetExisting(patchedBundleName, assetName))
                    return patchedBundleName;

                patchedBundleName = bundleNameWithoutSuffix + APP_BUNDLE_SUFFIX;
                if (isAssetExisting(patchedBundleName, assetName))
                    return patchedBundleName;

                return string.Empty;
            }

			if (isAssetExisting(bundleNameWithoutSuffix, assetName))
				return bundleNameWithoutSuffix;

			return string.Empty;
		}


        /// <summary>
        /// Returns null for every input.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T LoadAssetInSimulationMode<T>(string bundleName, string assetName, bool showErrorLog) where T : UnityEngine.Object
        {
            return null;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public T LoadAsset<T>(string bundleName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
		{
            // The first log covers only a name missing from bundles. The second log covers an
            // invalid file, a failed load, an empty assetName, or an asset that is not found.
            if (this.IsAssetBundleExists(bundleName) == false)
			{
                if (showErrorLog)
                {
                    Debug.LogErrorFormat("에셋번들 {0}이 존재하지 않습니다.", bundleName);
                }

                return null;
			}

			T result = null;
			if (this.bundles.TryGetValue(bundleName, out Bundle bundle) && bundle.File.Valid)
			{
                if (!bundle.IsSettled)
					this.SettleAssetBundle(bundleName);

				if (bundle.AssetBundle != null && !assetName.IsNullOrEmpty())
				{
					// Passing T lets Unity return only an asset of that type, so a name match of
					// another type still leaves result null.
					result = bundle.AssetBundle.LoadAsset<T>(assetName);
				}
            }

            if (showErrorLog && result == null)
            {
                Debug.LogErrorFormat("에셋번들 {0}가 로드되지 않았거나, 에셋 {1}가 존재하지 않습니다.", bundleName, assetName);
            }

            return result;
        }


        /// <summary>
        /// The coroutine yields ChoreReturn steps and ends with a Return step that carries the
        /// asset or null. For an unknown bundle it stops with yield break, so the caller gets no
        /// Return step at all.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator<ChoreReturn<T>> LoadAssetAsync<T>(string bundleName, string assetName, bool showErrorLog = true) where T : UnityEngine.Object
		{
			if (this.IsAssetBundleExists(bundleName) == false)
			{
                if (showErrorLog)
                {
                    Debug.LogErrorFormat("에셋번들 {0}이 존재하지 않습니다.", bundleName);
                }

                yield break;
			}

			T result = null;
			if (this.bundles.TryGetValue(bundleName, out Bundle bundle) && bundle.File.Valid)
			{
                // Dependencies get their references here only when the bundle itself is not
                // settled yet. They are awaited one after another, in list order, before the
                // bundle.
                if(!bundle.IsSettled)
                {
                    foreach (var dependencyName in bundle.AllDependencyList)
                        yield return ChoreReturn.Wait(this.bundles[dependencyName].SettleAsync());
				    yield return ChoreReturn.Wait(bundle.SettleAsync());
                }

				if (bundle.AssetBundle != null && !assetName.IsNullOrEmpty())
				{
					var request = bundle.AssetBundle.LoadAssetAsync<T>(assetName);
					// The loop polls the request and yields a wait step on each pass until Unity
					// reports it is done.
					while (!request.isDone)
					{
						yield return ChoreReturn.Wait(request.isDone);
					}
						
					// The cast leaves result null when the loaded object is not a T.
					result = request.asset as T;
				}
			}

			if (showErrorLog && result == null)
            {
                Debug.LogErrorFormat("에셋번들 {0}가 로드되지 않았거나, 에셋 {1}가 존재하지 않습니다.", bundleName, assetName);
			}
			yield return ChoreReturn.Return(result);
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static T[] LoadAllAssetsInSimulationMode<T>(string bundleName, bool showErrorLog = true) where T : UnityEngine.Object
        {
            return null;
        }

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public T[] LoadAllAssets<T>(string bundleName, bool showErrorLog = true) where T : UnityEngine.Object
		{
			if (this.IsAssetBundleExists(bundleName) == false)
			{
				if (showErrorLog)
				{
                    Debug.LogErrorFormat("에셋번들 {0}이 존재하지 않습니다.", bundleName);
                }

                return null;
			}

			// There is no Valid check here. For an invalid file, settling changes nothing,
			// AssetBundle stays null, and the method returns null, with the log if it is enabled.
			T[] result = null;
			if (this.bundles.TryGetValue(bundleName, out Bundle bundle))
			{
                if (!bundle.IsSettled)
					this.SettleAssetBundle(bundleName);

				if (bundle.AssetBundle != null)
					result = bundle.AssetBundle.LoadAllAssets<T>();

				if (showErrorLog)
				{
					if (result == null || result.Length == 0)
					{
                        Debug.LogErrorFormat("에셋번들 {0}가 로드되지 않았거나, 그 안에 에셋이 존재하지 않습니다.", bundleName);
                    }
                }
            }

            return result;
        }


        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerator<ChoreReturn<T[]>> LoadAllAssetsAsync<T>(string bundleName, bool showErrorLog = true) where T : UnityEngine.Object
		{
			if (this.IsAssetBundleExists(bundleName) == false)
			{
				if (showErrorLog)
				{
                    Debug.LogErrorFormat("에셋번들 {0}이 존재하지 않습니다.", bundleName);
                }

                yield break;
			}
			
			T[] result = null;
			if (this.bundles.TryGetValue(bundleName, out Bundle bundle))
			{
                if (!bundle.IsSettled)
                {
                    foreach (var dependencyName in bundle.AllDependencyList)
                        yield return ChoreReturn.Wait(this.bundles[dependencyName].SettleAsync());
					yield return ChoreReturn.Wait(bundle.SettleAsync());
                }

                // The load runs only when an AssetBundle is held, as in LoadAssetAsync.
                if (bundle.AssetBundle != null)
                {
                    var request = bundle.AssetBundle.LoadAllAssetsAsync<T>();
				    while (!request.isDone)
				    {
					    yield return ChoreReturn.Wait(request.isDone);
				    }

				    // allAssets comes back as UnityEngine.Object[], so each element is cast to T
				    // to build the typed array.
				    result = request.allAssets.Cast<T>().ToArray();
                }

				if (showErrorLog)
				{
					if (result == null || result.Length == 0)
					{
                        Debug.LogErrorFormat("에셋번들 {0}가 로드되지 않았거나, 그 안에 에셋이 존재하지 않습니다.", bundleName);
                    }
                }
            }

            yield return ChoreReturn.Return(result);
        }


        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Handler]
        bool OnValidBundlesQuery(ValidBundlesQuery query)
		{
			IEnumerable<string> validBundleNames;
			switch (query.FilterType)
			{
			case ValidBundlesQuery.BundleType.All:
				validBundleNames = this.bundleFiles.Where(kv => kv.Value.Valid).Select(kv => kv.Key);
				break;
			case ValidBundlesQuery.BundleType.CardData:
				validBundleNames = this.bundleFiles.Where(kv => kv.Value.Valid && kv.Key.StartsWith("carddata/")).Select(kv => kv.Key);
				break;
			default:
				validBundleNames = new List<string>();
				break;
			}

			query.ValidAssetBundleNames = validBundleNames;

			return true;
		}

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Handler]
        bool OnValidBundleQuery(ValidBundleQuery query)
		{
			if (this.bundleFiles.ContainsKey(query.BundleNameToCheckValidation))
			{
				query.IsValid = this.bundleFiles[query.BundleNameToCheckValidation].Valid;
			}
			else
			{
				query.IsValid = false;
				return false;
			}
			return true;
		}

		/// <summary>
		/// manifest 로드중에 body의 에셋번들 총 크기가 밝혀졌는지 알려주는 쿼리
		/// 상태가 UNCHECKED일 때는 항상 false를 리턴하다가
		/// 실제 모드면 메니페스트 다운로드 받고 나서, 시뮬레이션 모드면 manifest 한번에 로드하고 나서부터
		/// true가 되며, 항상 그런 것은 아님.
		/// downloadTotalSize는 확인된 최대값만 계속 유지함.
		/// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [Handler]
		bool OnQuery(TryGetDownloadableAssetBundleSizeQuery query)
		{
			// While the total is unconfirmed, the handler returns false and leaves
			// DownloadTotalSize untouched.
			if (downloadTotalSizeConfirmed)
			{
				query.DownloadTotalSize = downloadTotalSize;
				return true;
			}
			else
			{
				return false;
			}
		}


        /// <summary>
        /// The static fields are set once, before the type is first used.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static AssetBundleModule()
		{
			// Application 바로 아래의 번들은 @app, 패치번들은 @bundle을 뒤에 붙인다.
			APP_BUNDLE_SUFFIX = "@app";
			PATCH_BUNDLE_SUFFIX = "@bundle";
			LastStageOfTutorial = 100002;
        }

        /// <summary>
        /// Example: a content path "carddata/a" gives 1, and "ui/b" gives 0.
        /// </summary>
        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static int GetCardDataRank(BundleFile bundleFile)
		{
			return bundleFile.Content.Path.StartsWith("carddata/") ? 1 : 0;
		}

        [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IsAssetInBundle(string bundleName, string assetName)
		{
			if (!this.IsAssetBundleExists(bundleName))
				return false;

			if (!this.bundles.TryGetValue(bundleName, out Bundle bundle))
				return false;

			if (!bundle.File.Valid)
				return false;

			if (!bundle.IsSettled)
				this.SettleAssetBundle(bundleName);

			if (bundle.AssetBundle == null)
				return false;

			if (assetName.IsNullOrEmpty())
				return false;

			return bundle.AssetNames.Contains(assetName);
		}

		/// <summary>
		/// A record for one bundle file. Valid must be true before any Bundle built on this file
		/// will load or count references.
		/// </summary>
		public class BundleFile // downloaded bundles
		{
			public bool Valid;

			public bool Downloading;
			public BundleLevel Level;

			public DLCMetaFile.ContentFile Content;
		}

		partial class Bundle // settled bundles
		{
			public string Name;
			public string FullPath;

			/// <summary>
			/// The number of settles not yet matched by an unsettle. It is clamped to zero and
			/// never goes below it.
			/// </summary>
			public int ReferenceCount;
			public UnityEngine.AssetBundle AssetBundle;

            public List<string> AllDependencyList;
            public List<string> DirectDependencyList;
            public BundleFile File;

            /// <summary>
            /// Filled only by UpdateAssetNames, which clears the set before it reloads it.
            /// </summary>
            public HashSet<string> AssetNames;

			/// <summary>
			/// Settled means an AssetBundle object is held, so a failed load counts as not settled
			/// even when ReferenceCount is above zero.
			/// </summary>
			public bool IsSettled
			{
				get { return this.AssetBundle != null; }
			}



            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void UpdateAssetNames()
			{
				// Names are stored as the lower-case file name with no folder or extension. For
				// example, "Assets/UI/Icon.png" becomes "icon". IsAssetInBundle matches assetName
				// against these names exactly, so callers must pass the same lower-case form.
				AssetNames.Clear();

				if (this.AssetBundle == null)
					return;

				var names = this.AssetBundle.GetAllAssetNames();
				for (int j = 0; j < names.Length; ++j)
				{
					var assetName = names[j];
					var name = System.IO.Path.GetFileNameWithoutExtension(assetName);
					if (!name.IsNullOrEmpty()) 
						AssetNames.Add(name.ToLowerInvariant());
				}
			}

            /// <summary>
            /// The load starts only when this call moves the count from 0 to 1. If the load returns
            /// null, the count is reset to 0, so the next SettleAsync tries the load again. A call
            /// made while a load is still in progress raises the count past 1 and ends at once,
            /// before AssetBundle is assigned.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public IEnumerator SettleAsync()
			{
				if (this.File.Valid)
				{
					this.ReferenceCount++;

					if (this.ReferenceCount == 1 && !this.IsSettled)
					{
						var assetBundleRequest = UnityEngine.AssetBundle.LoadFromFileAsync(this.FullPath);
						yield return WaitFor.Async(assetBundleRequest);
						this.AssetBundle = assetBundleRequest.assetBundle;
						if (this.AssetBundle == null)
						{
							Debug.LogErrorFormat("Failt to settle asset bundle {0}.", this.Name);
							this.ReferenceCount = 0;
						}
						else
						{
							UpdateAssetNames();
						}
					}
				}
			}

            /// <summary>
            /// This is the blocking form of SettleAsync. The same 0-to-1 rule decides when
            /// LoadFromFile runs. For example, a bundle already at 2 just goes to 3.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void Settle()
			{
				if (this.File.Valid)
				{
					++this.ReferenceCount;

					if (this.ReferenceCount == 1 && !this.IsSettled)
					{
						this.AssetBundle = UnityEngine.AssetBundle.LoadFromFile(this.FullPath);

						if (this.AssetBundle == null)
						{
							Debug.LogErrorFormat("Failt to settle asset bundle {0}.", this.Name);
						}
                        else
                        {
							UpdateAssetNames();
						}
					}
				}
			}

            /// <summary>
            /// The count is lowered and clamped at zero. For example, a count of 2 with
            /// removeRefCount 5 becomes -3, then 0, and the bundle then unloads. Unload(false)
            /// frees the bundle but keeps assets already loaded from it, while true destroys them
            /// as well. Setting AssetBundle to null makes IsSettled false, so the next settle loads
            /// the bundle again.
            /// </summary>
            [MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public void Unsettle(int removeRefCount = 1, bool unloadAllLoadedAssets = false)
			{
				if (!this.File.Valid || removeRefCount <= 0)
					return;

				this.ReferenceCount -= removeRefCount;

				if (this.ReferenceCount < 0)
				{
					this.ReferenceCount = 0;
				}

				if (this.ReferenceCount == 0 && this.IsSettled)
				{
					this.AssetBundle.Unload(unloadAllLoadedAssets);
					this.AssetBundle = null;
				}
			}
		}
    }
}
