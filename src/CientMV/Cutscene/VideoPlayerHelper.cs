/*
 * Copies a video asset, loaded through BundleResources, into a file under the persistent data path
 * the first time it is needed, then points the attached VideoPlayer at that file by URL. Awake
 * calls AwakeInternal, which caches the file through CacheVideoFile and resolves its location with
 * GetCacheFullPath. When caching fails and the WhenNotEnoughSpace handler is set, that handler
 * runs and no URL is assigned.
 */
namespace CientMV.Cutscene
{
	using System.IO;
	using System.Security.Cryptography;
	using ZenviRen;
	using Melvezo;
	using UnityEngine;
	using UnityEngine.Networking;
	using UnityEngine.Video;
	using UnityEngine.Assertions;
	using IxmeZa;

	[DisallowMultipleComponent]
	[RequireComponent(typeof(VideoPlayer))]
	public partial class VideoPlayerHelper : MonoBehaviour
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static string GetCacheFullPath( string assetPath)
		{
			// The asset path is nested under a VideoCache folder and always given an .mp4 suffix,
			// so one asset path maps to exactly one cache file.
			return PathEx.Combine(Application.persistentDataPath, PathEx.Combine("VideoCache",assetPath) ) + ".mp4";
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CacheVideoFile( string assetPath)
		{
			var fullPath = GetCacheFullPath(assetPath);

			// An existing cache file is reused as is and counts as success, without comparing it
			// to the asset.
			if( File.Exists(fullPath)==false)
			{
				var asset = BundleResources.Load<TextAsset>(assetPath);
				if(asset == null)
					return false;

				var usableStorage = new GetDeviceUsableStorageByteSize();
				// Writing is refused only when the storage query succeeds and free space is at
				// most 1.1 times the asset size. A 100 MB asset needs more than 110 MB free. If
				// the query fails, the file is written anyway.
				if( usableStorage.Query(null) && usableStorage.DeviceFreeSpaceSize <= (ulong)(asset.bytes.Length * 1.1f))
				{
					Resources.UnloadAsset(asset);
					return false;
				}
				
				PathEx.AssurePath(fullPath);
				File.WriteAllBytes(fullPath, asset.bytes);
				Resources.UnloadAsset(asset);
			}
			
			return true;
		}		

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected void AwakeInternal()
		{
			var cacheFileExists = CacheVideoFile(assetPath);

			if (cacheFileExists == false)
			{
				// Without a handler, execution falls through, and the File.Exists check below
				// stops setup when nothing was cached.
				if (WhenNotEnoughSpace != null)
				{
					WhenNotEnoughSpace();
					return;
				}
			}
			
			var path = GetCacheFullPath(assetPath);
			if( File.Exists(path)==false)
				return;
			
			var vp = GetComponent<VideoPlayer>();
			vp.clip = null;
			vp.source = VideoSource.Url;
			vp.url = path;
			
			// Playback is restarted so a player set to play on awake uses the new URL source.
			if( vp.playOnAwake)
			{
				vp.Stop();
				vp.Play();
			}
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void Awake()
		{
			AwakeInternal();
		}
	}
}
