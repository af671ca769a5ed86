/*
 * Shows the prompts around asset downloading (a retry prompt, a download confirmation, a
 * download-and-play choice) and replies to each request with the player's answer. Each request
 * handler shows a window, fills its localized texts, waits for one of two AssistClick messages,
 * hides the window and replies. All but the retry handler also switch the StatusSelector to a
 * state. The plain message handlers pick the classify logo by country code, keep the
 * isEnabledPlayButton flag, and switch the selector between logo and progress views.
 * FileSizeToText turns the byte counts carried by the requests into the size strings used in the
 * descriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvezo;

namespace ZenviRen
{
	partial class DownloadConfirmWindowController : Melvezo.Module
	{
		/// <summary>
		/// DownloadSize is a byte count; it only reaches the UI through FileSizeToText.
		/// </summary>
		public class DownloadConfirmRequest : Melvezo.SuccessRequestBase
		{
			public long DownloadSize;
		}

		public class RetryConfirmRequest : Melvezo.SuccessRequestBase
		{
			public string RetryMessage;
		}

		public class PlayWithDownloadingRequest : Melvezo.SuccessRequestBase
		{
			public long DownloadSize;

			/// <summary>
			/// Written by the handler with the player's choice: true for DownloadAndPlay, false for
			/// Play.
			/// </summary>
			[Melvezo.Reply]
			public bool PlayWithDownloading;
		}

		public class DownloadRequest_iOS : Melvezo.SuccessRequestBase
		{
			public long DownloadSize;
		}

		public class DownloadRequest_Android : Melvezo.SuccessRequestBase
		{
			public long DownloadSize;
		}

		public class ShowClassifyLogoGroup : Melvezo.MessageBase
		{
			public string CountryCode;
		}

		public class SwitchToLogo : Melvezo.MessageBase
		{

		}

		public class SwitchToProgress : Melvezo.MessageBase
		{

		}


		[Melvezo.SceneObject("AssetBundleWaiting/RetryConfirmWindow/Description")]
		UnityEngine.UI.Text retryDescriptionText;

		[Melvezo.SceneObject("AssetBundleWaiting/RetryConfirmWindow/Action")]
		UnityEngine.UI.Text retryActionText;

		[Melvezo.SceneObject("AssetBundleWaiting/DownloadConfirmWindow/TitleText")]
		UnityEngine.UI.Text titleText;

		[Melvezo.SceneObject("AssetBundleWaiting/DownloadConfirmWindow/DescriptionText")]
		UnityEngine.UI.Text descriptionText;

		[Melvezo.SceneObject("AssetBundleWaiting/DownloadAndPlayConfirmWindow/TitleText")]
		UnityEngine.UI.Text playTitleText;

		[Melvezo.SceneObject("AssetBundleWaiting/DownloadAndPlayConfirmWindow/DescriptionText")]
		UnityEngine.UI.Text playDescriptionText;

		[Melvezo.SceneObject("AssetBundleWaiting/StatusSelector/PlayButton")]
		UnityEngine.UI.Button playButton;

		[Melvezo.SceneObject("AssetBundleWaiting/StatusSelector")]
		UI.StatusSelector selector;

		[Melvezo.SceneObject("AssetBundleWaiting/StatusSelector/TitleText")]
		UnityEngine.UI.Text progresstitleText;

		[Melvezo.SceneObject("AssetBundleWaiting/StatusSelector/TextComment")]
		UnityEngine.UI.Text progressCommentText;

		[Melvezo.SceneObject("AssetBundleWaiting/Contents/NotchSupport/ClassifyLogoGroup")]
		UI.StateSelector.StateSelector_V3 classifyLogoGroupStateSelector;


		/// <summary>
		/// Starts true. The Enable/DisablePlayButton handlers toggle it. Only the Android handler
		/// reads it, after the click, to choose which progress texts to show.
		/// </summary>
		bool isEnabledPlayButton = true;


		[Melvezo.RequestHandler]
		private IEnumerator RetryConfirmRequest_Handler(RetryConfirmRequest req)
		{
			this.retryWindow.SetActive(true);
			Localization.FontManager.CheckDefaultFont(this.retryDescriptionText).text = req.RetryMessage;

			TextTranslatorEx.SetTextTranslator(this.retryActionText, "Text/StartScene/DownloadConfirmWindow/RetryDescription");

			// Registers both button filters on one waiter, so the coroutine resumes on whichever
			// click arrives first; the received message's Filter tells them apart.
			var msg = Melvezo.WaitFor.Messages();
			msg.Kind<UI.MVUIMessage.AssistClick>("RetryConfirmWindow/Confirm");

			msg.Kind<UI.MVUIMessage.AssistClick>("RetryConfirmWindow/Cancel");
			yield return msg;

			// Anything but the Confirm filter, which here means Cancel, gives false.
			var result = msg.Message.Filter.Equals("RetryConfirmWindow/Confirm");
			this.retryWindow.SetActive(false);

			yield return Melvezo.Exit.ReplyResult(req, result);
		}

		[Melvezo.RequestHandler]
		private IEnumerator DownloadAndPlayConfirmRequest_Handler(PlayWithDownloadingRequest req)
		{
			Debug.Log("### DownloadAndPlayConfirmRequest_Handler");
			this.playWindow.SetActive(true);

			TextTranslatorEx.SetTextTranslator(this.playTitleText, "Text/Download/DownloadAndPlayPopup/Title");
			TextTranslatorEx.SetTextTranslator(this.playDescriptionText, "Text/Download/DownloadSize/Description", FileSizeToText(req.DownloadSize));


			var msg = Melvezo.WaitFor.Messages();
			msg.Kind<UI.MVUIMessage.AssistClick>("DownloadAndPlayConfirmWindow/DownloadAndPlay");

			msg.Kind<UI.MVUIMessage.AssistClick>("DownloadAndPlayConfirmWindow/Play");
			yield return msg;

			// The selector goes to Default after either choice, on every platform.
			this.selector.Set("Default");

			// The choice travels in req.PlayWithDownloading while the reply result below is always
			// true, so a caller must read the field, not the result.
			var result = msg.Message.Filter.Equals("DownloadAndPlayConfirmWindow/DownloadAndPlay");
			req.PlayWithDownloading = result;
			this.playWindow.SetActive(false);

			// The funnel report is sent for both choices, after the window is hidden.
			new ZenviRen.Presentation.ReportFunnelMessage
			{
				FunnelInfo = "Play_Start"
			}.Dispatch(null);
			yield return Melvezo.Exit.ReplyResult(req, true);
		}

		[Melvezo.RequestHandler]
		private IEnumerator DownloadConfirmRequest_Handler(DownloadConfirmRequest req)
		{
			Debug.Log("### DownloadConfirmRequest_Handler");
			this.window.SetActive(true);
			TextTranslatorEx.SetTextTranslator(this.titleText, "Text/Download/Request/Title");
			TextTranslatorEx.SetTextTranslator(this.descriptionText, "Text/Download/DownloadSize/Description", FileSizeToText(req.DownloadSize));
			// The progress texts are filled before the prompt so they are already set when the
			// selector switches to a progress state.
			TextTranslatorEx.SetTextTranslator(this.progresstitleText, "Text/Download/NowDownloading/Title");
			TextTranslatorEx.SetTextTranslator(this.progressCommentText, "Text/Download/DownloadSize/Description", FileSizeToText(req.DownloadSize));

			var msg = Melvezo.WaitFor.Messages();
			msg.Kind<UI.MVUIMessage.AssistClick>("DownloadConfirmWindow/Confirm");

			msg.Kind<UI.MVUIMessage.AssistClick>("DownloadConfirmWindow/Cancel");
			yield return msg;

			// The platform state is set after either click, Confirm or Cancel alike.
			if (Melvezo.UnityPlatform.IsForAndroid) {
				this.selector.Set("Android");
			}
			else if (Melvezo.UnityPlatform.IsForIOS) {
				this.selector.Set("IOS");
			}
			else {
				this.selector.Set("Default");
			}

			var result = msg.Message.Filter.Equals("DownloadConfirmWindow/Confirm");
			this.window.SetActive(false);

			yield return Melvezo.Exit.ReplyResult(req, result);
		}

		/// <summary>
		/// Handles DownloadRequest_iOS and always sets the IOS state after the click, whatever the
		/// current platform.
		/// </summary>
		[Melvezo.RequestHandler]
		private IEnumerator AdditionalDownloadRequest_Handler(DownloadRequest_iOS req)
		{
			Debug.Log("### AdditionalDownloadRequest_Handler");
			this.window.SetActive(true);
			TextTranslatorEx.SetTextTranslator(this.titleText, "Text/Download/Request/Title");
			TextTranslatorEx.SetTextTranslator(this.descriptionText, "Text/Download/DownloadSize/Description", FileSizeToText(req.DownloadSize));
			TextTranslatorEx.SetTextTranslator(this.progresstitleText, "Text/Download/AddDownload/Title_aos01");
			TextTranslatorEx.SetTextTranslator(this.progressCommentText, "Text/Download/DownloadSize/Description", FileSizeToText(req.DownloadSize));

			var msg = Melvezo.WaitFor.Messages();
			msg.Kind<UI.MVUIMessage.AssistClick>("DownloadConfirmWindow/Confirm");

			msg.Kind<UI.MVUIMessage.AssistClick>("DownloadConfirmWindow/Cancel");
			yield return msg;

			this.selector.Set("IOS");

			var result = msg.Message.Filter.Equals("DownloadConfirmWindow/Confirm");
			this.window.SetActive(false);

			yield return Melvezo.Exit.ReplyResult(req, result);
		}

		[Melvezo.RequestHandler]
		private IEnumerator AndroidDownloadRequest_Handler(DownloadRequest_Android req)
		{
			Debug.Log("### AndroidDownloadRequest_Handler");
			this.window.SetActive(true);
			TextTranslatorEx.SetTextTranslator(this.titleText, "Text/Download/Request/Title");
			// Unlike the other confirm handlers, the description uses the AddDownload key; the
			// progress texts wait until after the click.
			TextTranslatorEx.SetTextTranslator(this.descriptionText, "Text/Download/AddDownload/Description", FileSizeToText(req.DownloadSize));

			var msg = Melvezo.WaitFor.Messages();
			msg.Kind<UI.MVUIMessage.AssistClick>("DownloadConfirmWindow/Confirm");

			msg.Kind<UI.MVUIMessage.AssistClick>("DownloadConfirmWindow/Cancel");
			yield return msg;

			this.selector.Set("Android");

			var result = msg.Message.Filter.Equals("DownloadConfirmWindow/Confirm");

			Debug.Log("### AndroidDownloadRequest_Handler Confirm");
			// The check runs after the click, so the last Enable/DisablePlayButton message
			// received by then decides which title and description the progress view shows.
			if (this.isEnabledPlayButton)
			{
				TextTranslatorEx.SetTextTranslator(this.progresstitleText, "Text/Download/AddDownload/Title");
				TextTranslatorEx.SetTextTranslator(this.progressCommentText, "Text/Download/AddDownload/Description", FileSizeToText(req.DownloadSize));
			}
			else
			{
				TextTranslatorEx.SetTextTranslator(this.progresstitleText, "Text/Download/AddDownload/Title_aos01");
				TextTranslatorEx.SetTextTranslator(this.progressCommentText, "Text/Download/DownloadSize/Description", FileSizeToText(req.DownloadSize));
			}
			this.window.SetActive(false);

			yield return Melvezo.Exit.ReplyResult(req, result);
		}

		[Melvezo.Handler]
		private void OnRequestGetCountryCode(ShowClassifyLogoGroup msg)
		{
			// Example: "KR" selects LogoKR. Any other code, null included, falls to Default.
			switch ( msg.CountryCode )
			{
			case "KR":
				classifyLogoGroupStateSelector.Set("LogoKR");
				break;
			case "TW":
				classifyLogoGroupStateSelector.Set("LogoTW");
				break;
			default:
				classifyLogoGroupStateSelector.Set("Default");
				break;
			}
		}

		[Melvezo.Handler]
		private void OnEnablePlayButton(LoadingProgressController.EnablePlayButton msg)
		{
			Debug.Log("### EnablePlayButton");

			this.isEnabledPlayButton = true;
		}

		[Melvezo.Handler]
		private void OnDisablePlayButton(LoadingProgressController.DisablePlayButton msg)
		{
			Debug.Log("### DisablePlayButton");

			this.isEnabledPlayButton = false;
		}

		[Melvezo.Handler]
		private void OnHandle(SwitchToLogo msg)
		{
			this.selector.Set("Default");
		}

		[Melvezo.Handler]
		private void OnHandle(SwitchToProgress msg)
		{
			Debug.Log("### SwitchToProgress");
			// The play button is shown only when the build is for neither Android nor iOS.
			if (Melvezo.UnityPlatform.IsForAndroid)
			{
				this.selector.Set("Android");
				this.playButton.SetActive(false);
			}
			else if (Melvezo.UnityPlatform.IsForIOS)
			{
				this.selector.Set("IOS");
				this.playButton.SetActive(false);
			}
			else
			{
				this.selector.Set("Default");
				this.playButton.SetActive(true);
			}
		}

		/// <summary>
		/// Divides by 1024 until the value is under 1024 or the largest suffix is reached. 1536
		/// gives 1.5 KB, and 1048576 gives 1 MB. 0 and negative sizes skip the loop and print in B,
		/// e.g. "-5 B".
		/// </summary>
		public static string FileSizeToText(long fileSize)
		{
			string[] sizeSuffixes = { "B", "KB", "MB", "GB", "TB" };

			double value = fileSize;
			int sizeSuffixIndex = 0;
			while (value >= 1024)
			{
				sizeSuffixIndex++;
				value /= 1024;

				// Stops at TB so the index never passes the array's end; 2048 TB stays "2048 TB"
				// instead of moving on.
				if (sizeSuffixIndex == sizeSuffixes.Length - 1) break;
			}

			// "0.##" keeps up to two decimals and drops trailing zeros, and the decimal separator
			// follows the current culture.
			return string.Format("{0:0.##} {1}", value, sizeSuffixes[sizeSuffixIndex]);
		}
	}
}
