/*
 * Drives the asset bundle loading screen. On registration it enables the canvas, empties the
 * texts, collapses both progress bars and disables the play button. Download, initialize and
 * loading progress messages each set a description, a percentage text and one bar. A download
 * message also resets the file bar. The two nested messages show or hide the play button.
 */
using Melvezo;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using static ZenviRen.AssetBundle.AssetBundleModule;
using ZenviRen.Localization;

namespace ZenviRen
{
	using static ZenviRen.Data.DB;
	class LoadingProgressController : Module
	{
		/// <summary>
		/// Only playButton and canvas are null-checked before use. The text and bar fields must be
		/// bound.
		/// </summary>
		[SceneObject("AssetBundleWaiting/StatusSelector/PlayButton")]
		Button playButton;
		[SceneObject("AssetBundleWaiting/LoadingProgressGroup")]
		Canvas canvas;
		[SceneObject("AssetBundleWaiting/LoadingProgressGroup/FileName")]
		Text fileNameText;
		[SceneObject("AssetBundleWaiting/LoadingProgressGroup/Description")]
		Text descriptionText;
		[SceneObject("AssetBundleWaiting/LoadingProgressGroup/ProgressText")]
		Text progressText;
		[SceneObject("AssetBundleWaiting/LoadingProgressGroup/FileProgressBar")]
		RectTransform fileProgressBar;
		[SceneObject("AssetBundleWaiting/LoadingProgressGroup/AllProgressBar")]
		RectTransform allProgressBar;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnRegistered()
		{
			base.OnRegistered();

			Init();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void Init()
		{
			if(canvas != null)
			{
				canvas.enabled = true;
			}

			FontManager.CheckDefaultFont(progressText).text = string.Empty;
			// The bars are filled by their local X scale: 0 is empty and 1 is full.
			fileProgressBar.SetLocalScaleX(0);
			allProgressBar.SetLocalScaleX(0);

			// The file name and description texts are cleared only when a play button exists.
			if(playButton != null)
			{
				playButton.interactable = false;
				FontManager.CheckDefaultFont(fileNameText).text = string.Empty;
				FontManager.CheckDefaultFont(descriptionText).text = string.Empty;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Melvezo.Handler]
		void DownloadProgressHandler(DownloadProgress progressMsg)
		{
			var descriptionFormat = LocalizationDataRepository.TranslateText(TextKey.AssetBundleDownloading);

			// A non-empty DescriptionText from the message replaces the localized default text.
			fileNameText.text
				= progressMsg.DescriptionText.IsNullOrEmpty()
				? descriptionFormat : progressMsg.DescriptionText;
			// The 100f makes this a float division. For example, 512 of 2048 gives 25, shown as
			// "25%", and "0.##" trims to at most two decimals. A zero TotalSize yields a
			// non-finite float, not an exception.
			progressText.text = string.Format("{0:0.##}%", progressMsg.DownloadedSize * 100f / progressMsg.TotalSize);

			if (canvas != null)
			{
				canvas.enabled = true;
			}

			// The cast avoids integer division. Without it, 512 / 2048 would be 0 and the bar
			// would stay empty.
			allProgressBar.SetLocalScaleX((float)progressMsg.DownloadedSize / progressMsg.TotalSize);
			fileProgressBar.SetLocalScaleX(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Melvezo.Handler]
		void CopyIncludedAssetBundleHandler(InitializeProgress copyingMsg)
		{
			var descriptionFormat = LocalizationDataRepository.TranslateText(TextKey.AssetBundleInitializing);

			fileNameText.text
				= copyingMsg.DescriptionText.IsNullOrEmpty()
				? descriptionFormat : copyingMsg.DescriptionText;
			progressText.text = string.Format("{0:0.##}%", copyingMsg.CurrentCount * 100f / copyingMsg.TotalCount);

			if (canvas != null)
			{
				canvas.enabled = true;
			}

			// Only the overall bar moves here; the file bar keeps its last scale.
			allProgressBar.SetLocalScaleX((float)copyingMsg.CurrentCount / copyingMsg.TotalCount);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Melvezo.Handler]
		void LoadingProgressHandler(LoadingProgress loadingMsg)
		{
			var descriptionFormat = LocalizationDataRepository.TranslateText(TextKey.AssetBundleLoading);

			fileNameText.text
				= loadingMsg.DescriptionText.IsNullOrEmpty()
				? descriptionFormat : loadingMsg.DescriptionText;

			var ratio = (float)loadingMsg.CurrentLoadingCount / loadingMsg.TotalLoadingCount;
			// A count of 0 of 0 gives NaN, which is shown as complete: 100% and a full file bar.
			ratio = float.IsNaN(ratio) == false ? ratio : 1;

			progressText.text = string.Format("{0:0.##}%", ratio * 100);

			if (canvas != null)
			{
				canvas.enabled = true;
			}

			fileProgressBar.SetLocalScaleX(ratio);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Melvezo.Handler]
		void Handler(EnablePlayButton msg)
		{
			// The button is activated before it is made interactable. DisablePlayButton reverses
			// this order.
			playButton.SetActive(true);
			playButton.interactable = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Melvezo.Handler]
		void Handler(DisablePlayButton msg)
		{
			playButton.interactable = false;
			playButton.SetActive(false);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		string PathExceptFileName(string path)
		{
			var lastDirectpathIndex = path.LastIndexOfAny(Separator.DIRECTORY_SEPARATORS);
			
			// An index of -1 (no separator) or 0 (a separator only at the start) returns the path
			// unchanged. Otherwise FromLeft cuts the path at the last separator.
			return lastDirectpathIndex > 0 ? path.FromLeft(lastDirectpathIndex) : path;
		}

		/// <summary>
		/// These carry no data. Sending one is the signal that the matching handler reacts to.
		/// </summary>
		public class EnablePlayButton : Melvezo.MessageBase
		{}

		public class DisablePlayButton : Melvezo.MessageBase
		{}
	}
}
