/*
 * Plays a named video inside a UI popup, looking up its URL by name and current language from a
 * JSON table that is loaded once and cached. Play wraps fade tweens, a loading icon and pausing of
 * the sound playlist around PlayInternal. PlayInternal rebuilds the render texture, video player,
 * audio player and YoutubePlayer components through Initialize, then rewires every player event
 * before calling Start. IsValidYoutubeUrl is a separate coroutine that checks the resolved URL
 * with a GET request and reports the result through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;

namespace ZenviRen.UI
{
	[DisallowMultipleComponent]
	[RequireComponent(typeof(RectTransform))]
	public class YoutubePlayerPopup : BasePopup
	{
		private RenderTexture renderTexture;
		private RawImage      rawImage;

		private VideoPlayer videoPlayer;
		private VideoPlayer audioPlayer;

		private YoutubePlayer youtubePlayer;

		private Image loadingIcon;

		//////////////////////////////////////////////////////////////////////////
		/// Youtube Url Data manipulate
		//////////////////////////////////////////////////////////////////////////

		private class DownloadUrlResponse
		{
			public string data;
			public bool   isValid;
			public long   httpCode;
		}

		/// <summary>
		/// Cache for the name-to-language URL table, filled lazily by UrlData and cleared by
		/// Reload.
		/// </summary>
		private static Dictionary<string, EnumDictionary<Language, string>> urlData = null;

		[VerticalGroup("DataManipulate")]
		[ShowInInspector]
		private static Dictionary<string, EnumDictionary<Language, string>> UrlData
		{
			get
			{
				if (urlData == null)
				{
					// A failed or missing load leaves null, so the next line swaps in an empty
					// table. Lookups then return no URL instead of reloading on every access.
					urlData = BundleResources.LoadJson<Dictionary<string, EnumDictionary<Language, string>>>("Data/YoutubeData");
					urlData = urlData ?? new Dictionary<string, EnumDictionary<Language, string>>();
				}

				return urlData;
			}
		}

		/// <summary>
		/// Falls back to Korean when no localization repository exists, and to English when the
		/// entry lacks the chosen language. For example, an entry with only English asked for in
		/// Japanese yields the English URL. A missing name or missing English yields an empty
		/// string.
		/// </summary>
		private static string GetUrlByName(string name)
		{
			if (UrlData.TryGetValue(name, out var target))
			{
				var language = DB.LocalizationDataRepository != null ? DB.LocalizationDataRepository.TargetLanguage : Language.Korean;
				if (target.ContainsKey(language) == false) 
					language = Language.English;
				if (target.TryGetValue(language, out var result))
					return result;
			}

			return string.Empty;
		}

		/// <summary>
		/// Coroutine that calls callback exactly once, with true only for a completed 200 response
		/// that has a body. An empty URL fails at once without any request.
		/// </summary>
		public static IEnumerator IsValidYoutubeUrl(string name, Action<bool> callback)
		{
			var url = GetUrlByName(name);
			if (string.IsNullOrEmpty(url))
			{
				callback(false);
				yield break;
			}

			var result = new DownloadUrlResponse();
			
			var request = UnityWebRequest.Get(url);
			request.SetRequestHeader("User-Agent", "Mozilla/5.0 (X11; Linux x86_64; rv:10.0) Gecko/20100101 Firefox/10.0 (Chrome)");

			// The response code and error flags below are read only after the request finishes.
			yield return WaitFor.Async(request.SendWebRequest());
			
			result.httpCode = request.responseCode;
			if (request.isNetworkError)
			{
				Debug.Log("Youtube UnityWebRequest isNetworkError!");
				callback(false);
			}
			else if (request.isHttpError)
			{
				Debug.Log("Youtube UnityWebRequest isHttpError!");
				callback(false);
			}
			else if (request.responseCode != 200)
			{
				Debug.LogWarning("Youtube UnityWebRequest responseCode:" + request.responseCode);
				callback(false);
			}
			else if (request.downloadHandler == null || request.downloadHandler.text == null)
			{
				Debug.LogWarning("Youtube UnityWebRequest Null response");
				callback(false);
			}
			else
			{
				if (request.downloadHandler.isDone)
				{
					result.isValid = true;
					result.data = request.downloadHandler.text;
					
					callback(true);
				}
				else
					callback(false);
			}
		}

		[VerticalGroup("DataManipulate")] [Button(ButtonSizes.Large)]
		public static void Reload()
		{
			// The next UrlData access reads the JSON again.
			urlData = null;
		}

		//////////////////////////////////////////////////////////////////////////
		/// Player interface
		//////////////////////////////////////////////////////////////////////////

		public void Play(string name, bool useFadeIn, bool useFadeOut, Action onPreFinish, Action onFinish)
		{
			var url = GetUrlByName(name);

			PlayInternal(
				url,
					(helper) =>
					{
						// Without fade-in the image starts as opaque black and tweens to white.
						// With fade-in it starts as transparent black, so it fades up from nothing
						// over 0.3 seconds.
						helper.rawImage.color = new Color(0F, 0F, 0F, useFadeIn == false ? 1 : 0);
						helper.rawImage.DOColor(Color.white, 0.3f);

						helper.loadingIcon.SetActive(true);
						helper.loadingIcon.color = new Color(1f, 1f, 1f, 0F);
						helper.loadingIcon.DOFade(1f, 0.1f);
					},
					(helper) => { helper.loadingIcon.DOFade(0F, 0.1f).OnComplete(() => { helper.loadingIcon.SetActive(false); }); SoundModule.PauseCurrentPlaylist(); },
					(helper) =>
					{
						Tweener tweener;
						// onPreFinish runs before the fade-out starts. The fade target is opaque
						// black without fade-out, and transparent with it.
						if (onPreFinish != null)
						{
							onPreFinish();
							tweener = helper.rawImage.DOColor(new Color(0F, 0F, 0F, useFadeOut == false ? 1 : 0), 0.3f);
						}
						else
						{
							tweener = helper.rawImage.DOColor(new Color(0F, 0F, 0F, useFadeOut == false ? 1 : 0), 0.3f);
						}
						
						// onFinish and resuming the playlist wait until the 0.3-second tween ends.
						tweener.OnComplete(() =>
						                   {
							                   if (onFinish != null)
							                   {
								                   onFinish();
							                   }
							                   
							                   SoundModule.UnPauseCurrentPlaylist();
						                   });
					},
					onError =>
					{
						if (onFinish != null) onFinish();
					},
					(helper) => { helper.youtubePlayer.RetryPlayYoutubeVideo(); }
				);
		}

		/// <summary>
		/// All callbacks receive this popup so they can reach its image, icon and player after
		/// Initialize has rebuilt them.
		/// </summary>
		private void PlayInternal(
			string                       url,
			Action<YoutubePlayerPopup> onInit        = null,
			Action<YoutubePlayerPopup> onStart       = null,
			Action<YoutubePlayerPopup> onComplete    = null,
			Action<YoutubePlayerPopup> onLoadError   = null,
			Action<YoutubePlayerPopup> onOtherError  = null)
		{
			Initialize();

			this.youtubePlayer.youtubeUrl = url;

			// Clearing listeners first keeps callbacks from an earlier Play call from firing again
			// on a reused popup.
			this.youtubePlayer.OnVideoStarted.RemoveAllListeners();
			this.youtubePlayer.OnVideoFinished.RemoveAllListeners();
			this.youtubePlayer.OnYoutubeUrlAreNotReady.RemoveAllListeners();
			this.youtubePlayer.OnYoutubeError.RemoveAllListeners();

			if (onStart != null)
			{
				this.youtubePlayer.OnVideoStarted.AddListener(() => { onStart(this); });
			}

			if (onComplete != null)
			{
				this.youtubePlayer.OnVideoFinished.AddListener(() => { onComplete(this); });
			}

			if (onLoadError != null)
			{
				this.youtubePlayer.OnYoutubeUrlAreNotReady.AddListener(() => { onLoadError(this); });
			}

			if (onOtherError != null)
			{
				this.youtubePlayer.OnYoutubeError.AddListener(() => { onOtherError(this); });
			}

			// onInit runs after the listeners are wired and before Start, so the first visual
			// state is set before playback begins.
			if (onInit != null)
			{
				onInit(this);
			}

			this.youtubePlayer.Start();
		}

		/// <summary>
		/// Stopping and then invoking OnVideoFinished by hand runs the same completion listener as
		/// a natural end, including fade-out and onFinish.
		/// </summary>
		public void Skip()
		{
			if (this.youtubePlayer != null)
			{
				this.youtubePlayer.Stop();
				this.youtubePlayer.OnVideoFinished.Invoke();
			}
		}

		private void Initialize()
		{
			// The render texture is sized to this rect rounded up. For example, a 1919.5 × 1080
			// rect gives 1920 × 1080.
			var rect = GetComponent<RectTransform>().rect;

			this.loadingIcon = this.gameObject.FindChildByName<Image>("LoadingIcon");

			if (this.renderTexture != null)
			{
				// The texture is reused only when its size still matches. Otherwise it goes back
				// to the temporary pool and a new one is taken below.
				if (this.renderTexture.width != Mathf.CeilToInt(rect.width) || this.renderTexture.height != Mathf.CeilToInt(rect.height))
				{
					RenderTexture.ReleaseTemporary(this.renderTexture);
					this.renderTexture = null;
				}
			}

			if (this.renderTexture == null)
			{
				this.renderTexture = RenderTexture.GetTemporary(Mathf.CeilToInt(rect.width), Mathf.CeilToInt(rect.height));
			}

			this.renderTexture.hideFlags = HideFlags.HideAndDontSave;

			this.rawImage         = this.GetOrAddComponent<RawImage>();
			this.rawImage.texture = this.renderTexture;

			// The video player and the audio player both send track 0 to this one AudioSource.
			var audioSource = this.GetOrAddComponent<AudioSource>();

			this.videoPlayer = this.GetOrAddComponent<VideoPlayer>();
			this.videoPlayer.source              = VideoSource.Url;
			this.videoPlayer.renderMode          = VideoRenderMode.RenderTexture;
			this.videoPlayer.targetTexture       = this.renderTexture;
			this.videoPlayer.aspectRatio         = VideoAspectRatio.FitOutside;
			this.videoPlayer.playOnAwake         = false;
			this.videoPlayer.waitForFirstFrame   = true;
			
			this.videoPlayer.audioOutputMode     = VideoAudioOutputMode.AudioSource;
			this.videoPlayer.controlledAudioTrackCount = 1;
			this.videoPlayer.SetTargetAudioSource(0, audioSource);

			// Audio uses a second VideoPlayer on a child object named AudioPlayer. The child is
			// created under this transform only if it is not found, so repeated calls reuse it.
			var audioObject = this.gameObject.FindChild("AudioPlayer");
			if (audioObject == null)
			{
				audioObject = new GameObject("AudioPlayer");
				audioObject.transform.parent = this.transform;
			}

			this.audioPlayer = audioObject.GetOrAddComponent<VideoPlayer>();
			this.audioPlayer.source = VideoSource.Url;
			// APIOnly renders no frames for this player, so only its audio reaches the shared
			// source.
			this.audioPlayer.renderMode          = VideoRenderMode.APIOnly;
			this.audioPlayer.playOnAwake         = false;
			this.audioPlayer.waitForFirstFrame   = false;
			this.audioPlayer.audioOutputMode     = VideoAudioOutputMode.AudioSource;
			this.audioPlayer.controlledAudioTrackCount = 1;
			this.audioPlayer.SetTargetAudioSource(0, audioSource);

			// Settings are pushed into the YoutubePlayer on each Initialize, so its components are
			// always the ones configured just above.
			this.youtubePlayer = this.GetOrAddComponent<YoutubePlayer>();
			this.youtubePlayer.videoControllerCanvas = this.rawImage.canvas.gameObject;
			this.youtubePlayer.mainCamera            = this.rawImage.canvas.worldCamera;
			this.youtubePlayer.videoQuality          = YoutubePlayer.YoutubeVideoQuality.VeryHigh;
			this.youtubePlayer.videoPlayer           = this.videoPlayer;
			this.youtubePlayer.audioPlayer           = this.audioPlayer;

			this.youtubePlayer.autoPlayOnStart       = true;
			this.youtubePlayer.debug                 = false;
		}

		[UnityHandler]
		private void OnDestroy()
		{
			// The temporary texture goes back to the pool when the popup is destroyed.
			if (this.renderTexture != null)
			{
				RenderTexture.ReleaseTemporary(this.renderTexture);
			}
		}
	}
}
