/*
 * Defines the message and query types the asset download flow exchanges over the Melvezo messaging
 * system. AddAssetDownloadTask carries a source path, a DLC name and a set of files to fetch.
 * AssetDownloaded and AssetDownloadProgress report counts and byte sizes as files arrive.
 * AllAssetDownloaded lists the files that failed. The three queries ask for device storage and
 * memory sizes in their QueryReply fields.
 */
using System.Collections.Generic;
using System.Linq;

namespace ZenviRen
{
	public class AddAssetDownloadTask : Melvezo.MessageBase
	{
		public string SourceWebPath;
		public string DLCName;
		public HashSet<TaskData> DownloadFiles = new HashSet<TaskData>();

		/// <summary>
		/// Sums Size over every entry, starting from 0L, so an empty set gives 0. For example,
		/// files of 100 and 250 bytes give 350.
		/// </summary>
		public long TotalSize => DownloadFiles.Aggregate(0L, (current, taskData) => current += taskData.Size);

		/// <summary>
		/// Equality and hashing use Path alone, so the HashSet keeps one entry per path. Adding a
		/// second TaskData with the same path but a different size or priority leaves the first
		/// entry in place. Path must be non-null for hashing to work.
		/// </summary>
		public class TaskData : System.IEquatable<TaskData>
		{
			public readonly string Path;
			public long Size;
			public DownloadTaskPriority Priority;

			public TaskData(string path, long size, DownloadTaskPriority priority)
			{
				Path = path;
				Size = size;
				Priority = priority;
			}

			public override int GetHashCode()
			{
				return Path.GetHashCode();
			}
			public bool Equals(TaskData obj)
			{
				return obj != null && Path.Equals(obj.Path);
			}
		}
	}

	public class AssetDownloaded : Melvezo.MessageBase
	{
		public string DownloadedAssetName;

		public int CurrentCount;
		public int TotalCount;

		public long CurrentSize;
		public long TotalSize;
	}

	public class AssetDownloadProgress : Melvezo.MessageBase
	{
		public string DownloadedAssetName;

		public int CurrentCount;
		public int TotalCount;

		public long CurrentSize;
		public long TotalSize;

		public long CurrentFileDownloadedSize;
		public long CurrentFileSize;
	}

	public class AllAssetDownloaded : Melvezo.SuccessMessageBase
	{
		public List<string> FailedFiles = new List<string>();
	}

	public class GetDeviceUsableStorageByteSize : Melvezo.QueryBase
	{
		public bool IsExternalStorage;
		[Melvezo.QueryReply]
		public ulong DeviceFreeSpaceSize;
	}
	
	public class GetDeviceAvailableMemoryByteSize : Melvezo.QueryBase
	{
		[Melvezo.QueryReply]
		public ulong DeviceAvailableMemoryByteSize;
	}
	
	public class GetDeviceTotalMemoryByteSize : Melvezo.QueryBase
	{
		[Melvezo.QueryReply]
		public ulong DeviceTotalMemoryByteSize;
	}
}
