/*
 * Declares the module's status, bundle level, loading type and error enums, and a coroutine that
 * fetches the Additional-level bundle files. DownloadAdditional collects the files and their total
 * size. Outside simulate mode with nothing to fetch, it finishes at once. Otherwise it checks free
 * space, shows a waiting screen or indicator, downloads and records the files (or just waits in
 * simulate mode), then hides that UI. Both paths mark HQ card images and Additional sound as
 * ready, clear downloadAdditionalChore and dispatch DownloadAdditionalComplete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using IxmeZa;

using Melvezo;
using Newtonsoft.Json;

namespace ZenviRen.AssetBundle
{
	public partial class AssetBundleModule : Module
	{
		#region Enum - Status
		public enum Status
		{
			NotInitialized,
			WhileInitializing,
			ReadyTutorial,
			WhileWaitingConfirm,
			WhilePreparing,
			ReadyFully
		}
		#endregion
		
		#region Enum - BundleLevel
		public enum BundleLevel
		{
			None,
			App,
			Patch,
			Additional,
			All
		}
		#endregion
		
		#region Enum - BundleLoadingType
		public enum BundleLoadingType
		{
			Static,
			Dynamic
		}
		#endregion
		
		#region Enum - ErrorSituation
		private enum ErrorSituation
		{
			DownloadFail,
			NotEnoughFreespace
		}
		#endregion
		
		#region Functions
		#region Functions - Component Date Update
		private IEnumerator DownloadAdditional(bool backgroundDownload)
		{
			List<BundleFile> collectedFileList = new List<BundleFile>();
			long totalFileSize = CollectFilesToDownload(BundleLevel.Additional, collectedFileList);
		
			// Simulate mode skips this early exit even with nothing to fetch, so the waiting UI
			// still appears.
			if (SimulateMode == false && totalFileSize <= 0)
			{
				SetHQCardImagesReady();
				SetSoundReady(BundleLevel.Additional);

				if (backgroundDownload)
				{
					yield return HideWaitingIndicator();
				}
				else
				{
					yield return HideWaitingScreen();
				}

				// Cleared before the completion message goes out, so its handlers already see the
				// field as null.
				this.downloadAdditionalChore = null;
				new DownloadAdditionalComplete().Dispatch();
				yield break;
			}
		
			IsAdditionalDownload = true;
			yield return CheckFreeSpace(totalFileSize);

			if (backgroundDownload)
			{
				yield return ShowWaitingIndicator();
			}
			else
			{
				yield return ShowWaitingScreen(false);
			}
		
			if (SimulateMode == false)
			{
				if (totalFileSize > 0)
				{
					yield return DownloadFiles(totalFileSize, collectedFileList);
					// Runs only after DownloadFiles has finished, so the local list is written
					// after the files are fetched.
					yield return SaveBundleFilesDataToLocalBundleList();
				}
			}
			else
			{
				// In simulate mode a half-second wait replaces the download and the list update.
				yield return WaitFor.Seconds(0.5f);
			}

			SetHQCardImagesReady();
			SetSoundReady(BundleLevel.Additional);
		
			if (backgroundDownload)
			{
				yield return HideWaitingIndicator();
			}
			else
			{
				yield return HideWaitingScreen();
			}
			
			this.downloadAdditionalChore = null;
			new DownloadAdditionalComplete().Dispatch();
		}
		#endregion
		#endregion
	}
}
