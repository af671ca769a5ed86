/*
 * Shows an image fetched from a URL in the attached Image and keeps a copy on disk under the
 * temporary cache folder, deleting cached files that have not been accessed for seven days.
 * StartLoadingImage runs LoadingImage as a chore when the game system is initialized and playing,
 * and as a Unity coroutine otherwise. LoadingImage fetches through HttpModule when that module
 * exists, or else through UnityWebRequest, and either fetch leaves its result in the shared
 * returnedTexture field. It then wraps the texture in a sprite marked "<web>" and destroys the
 * previous web sprite and its texture. IsLoading stops Refresh from starting a second load, and
 * OnDisable stops whichever load is running.
 */
using System;
using System.Collections;
using System.IO;
using Melvezo;
using DG.Tweening;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// 以 URL 方式加載網路圖片 Helper
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Image))]
    [DisallowMultipleComponent]
    public partial class WebImageHelper : MonoBehaviour
    {
        /// <summary>
        /// Shown as a transparent placeholder while loading, and made visible when the fetch fails.
        /// </summary>
        [SerializeField] private Sprite defaultFallback;
        private string imageUrl;
        /// <summary>
        /// Only one of these two handles is set at a time, depending on the mode that
        /// StartLoadingImage picks.
        /// </summary>
        private Chore loadingChore;
        private Coroutine loadingCoroutine;
        /// <summary>
        /// Written by the fetch methods and read by LoadingImage after it has waited for them. Each
        /// fetch resets it to null first.
        /// </summary>
        private Texture2D returnedTexture;
        [SerializeField] private bool usingFadeInAfterLoading;
        /// <summary>
        /// 是否正在讀取圖片中
        /// </summary>
        public bool IsLoading
        {
            get
            {
                // A chore counts as loading until it is done or canceled. A coroutine counts as
                // loading until LoadingImage or OnDisable clears the field.
                return (loadingChore != null && loadingChore.IsDone != true && loadingChore.IsCanceled != true) ||
                       loadingCoroutine != null;
            }
        }

        /// <summary>
        /// Image URL (as datasource)
        /// </summary>
        protected string ImageUrl
        {
            get
            {
                if (imageUrl.IsNullOrEmpty())
                {
                    return string.Empty;
                }

                return imageUrl;
            }
        }

        protected string CachePath
        {
            get
            {
                return string.Concat(Application.temporaryCachePath, "/WebImageCache/");
            }
        }

        public void SetImageUrl(string url)
        {
            imageUrl = url;
            // IsLoading is passed as the reload flag, so a load still running for the old URL is
            // stopped and restarted with the new one.
            StartLoadingImage(IsLoading);
        }

        #region Unity Callback Functions

        private void OnEnable()
        {
            StartLoadingImage();
        }

        private void OnDisable()
        {
            // Both handles are stopped and cleared so that a later OnEnable can start a fresh
            // load.
            if (loadingCoroutine != null)
            {
                StopCoroutine(loadingCoroutine);
                loadingCoroutine = null;
            }

            if (loadingChore != null)
            {
                loadingChore.Cancel();
                loadingChore = null;
            }
        }

        #endregion

        /// <summary>
        /// Refresh 圖片資料
        /// </summary>
        public virtual void Refresh()
        {
            // While a load is running, Refresh does nothing instead of restarting that load.
            if (IsLoading)
            {
                return;
            }

            StartLoadingImage(true);
        }

        /// <summary>
        /// 清除過舊的快取
        /// </summary>
        protected void ClearOldCaches()
        {
            PathEx.AssurePath(CachePath);

            // Files are kept while their last access is within seven days. LoadingImage updates
            // the access time after each successful load.
            DateTime beforeDate = DateTime.Now - TimeSpan.FromDays(7);

            string[] files = Directory.GetFiles(CachePath);
            for (int ix = 0; ix < files.Length; ix++)
            {
                string file = files[ix];
                if (File.GetLastAccessTime(file) < beforeDate)
                {
                    File.Delete(file);
                }
            }
        }

        /// <summary>
        /// 自動取出突然表華圖片檔案路徑
        /// </summary>
        /// <param name="url">來源 URL</param>
        /// <returns>本地資料夾裡中的緩存檔案路徑</returns>
        protected string GetCacheFilepath(string url)
        {
            if (url.IsNullOrEmpty())
            {
                return string.Empty;
            }

            int endIx = url.LastIndexOf('/');
            if (endIx == -1)
            {
                endIx = 0;
            }

            string filename = url.Substring(endIx + 1);
            // The name is cut at the first character that the platform does not allow in file
            // names.
            int invalidChar = filename.IndexOfAny(Path.GetInvalidFileNameChars());
            if (invalidChar != -1)
            {
                filename = filename.Substring(0, invalidChar);
            }

            int lastDot = filename.LastIndexOf('.');
            // A name with no dot gets no cache path, so the image is loaded without disk caching.
            if (lastDot == -1)
            {
                return string.Empty;
            }
            else
            {
                filename = filename.Substring(0, lastDot);
            }

            // For the example the result is CachePath, then the URL's hash in hex, then "_photo".
            // The hash keeps files with the same name from different URLs apart.
            return string.Format("{0}{1:X}_{2}", CachePath, url.GetHashCode(), filename);
        }

        /// <summary>
        /// 真正執行抓取網路圖片的協程
        /// </summary>
        protected IEnumerator LoadingImageThroughSuf(string url, string localPath)
        {
            if (url.IsNullOrEmpty())
            {
                yield break;
            }

            PathEx.AssurePath(localPath);
            returnedTexture = null;

            HttpModule.LoadRequest request = new HttpModule.LoadRequest();
            request.WebPath = url;
            request.LocalCachePath = localPath;
            request.FallbackToCache = true;
            // The coroutine waits here until the module replies to the request.
            yield return WaitFor.Reply(request, null);
            if (request.Success && request.Data != null)
            {
                // LoadImage replaces the empty 0x0 texture with the decoded image. Passing true
                // drops the CPU-side copy after upload.
                Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
                if (tex.LoadImage(request.Data, true))
                {
                    returnedTexture = tex;
                }
            }
        }

        /// <summary>
        /// Fetches the image without the HTTP module (before the framework runs) through UnityWebRequest and keeps
        /// it in the cache file; when the request fails the cached copy is used. The wait polls once a frame, which
        /// works the same in a chore (isChore) and in a coroutine.
        /// </summary>
        protected IEnumerator LoadingImageThroughUnityOnly(string url, string localPath, bool isChore)
        {
            returnedTexture = null;
            byte[] data = null;
            using (var request = UnityEngine.Networking.UnityWebRequest.Get(url))
            {
                request.SendWebRequest();
                // The request is polled once per frame. The wait needs no other scheduler, so it
                // runs the same way as a chore or as a coroutine.
                while (!request.isDone)
                {
                    yield return null;
                }
                // Only a successful response overwrites the cache file, so a failed request still
                // leaves the earlier copy to read below.
                if (!request.isNetworkError && !request.isHttpError && request.downloadHandler != null)
                {
                    data = request.downloadHandler.data;
                    if (data != null && !localPath.IsNullOrEmpty())
                    {
                        File.WriteAllBytes(localPath, data);
                    }
                }
            }
            if (data == null && !localPath.IsNullOrEmpty() && File.Exists(localPath))
            {
                data = File.ReadAllBytes(localPath);
            }
            if (data != null)
            {
                Texture2D tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
                if (tex.LoadImage(data, true))
                {
                    returnedTexture = tex;
                }
            }
        }

        /// <summary>
        /// 負責抓取網路圖片的流程
        /// </summary>
        protected virtual IEnumerator LoadingImage(bool isChore)
        {
            // Pruning runs at the start of every load.
            ClearOldCaches();

            Image img = GetComponent<Image>();
            // An Image with no sprite gets the fallback at zero alpha, which keeps it invisible
            // until a result is known.
            if (img.sprite == null)
            {
                img.sprite = defaultFallback;
                img.color = new Color(0f, 0f, 0f, 0f);
                img.enabled = true;
            }

            string url = ImageUrl;
            if (url.IsNullOrEmpty())
            {
                // Both handles are cleared before leaving, so IsLoading reports false for an empty
                // URL.
                loadingCoroutine = null;
                loadingChore = null;
                yield break;
            }

            string localPath = GetCacheFilepath(url);
            if (!localPath.IsNullOrEmpty())
            {
                PathEx.AssurePath(localPath);
            }

            if (GameSystem.IsInitialized && GameSystem.FindModule<HttpModule>() != null)
            {
                yield return LoadingImageThroughSuf(url, localPath);
            }
            else
            {
                yield return LoadingImageThroughUnityOnly(url, localPath, isChore);
            }

            // The component may have been destroyed during the wait. In that case nothing here is
            // touched.
            if (IxmeZa.UnityObjectEx.IsDestroyed(this)) yield break;
            if (returnedTexture != null)
            {
                Texture2D tex = returnedTexture;
                tex.filterMode = FilterMode.Bilinear;
                tex.mipMapBias = -2.0f;
                tex.hideFlags = HideFlags.HideAndDontSave;
                if (!localPath.IsNullOrEmpty())
                {
                    // Updating the access time keeps a file that is in use from being pruned.
                    File.SetLastAccessTimeUtc(localPath, DateTime.UtcNow);
                }

                Sprite oldSprite = null;
                img = GetComponent<Image>();
                // Only sprites this helper created carry the "<web>" prefix. Sprites set by other
                // code, such as the fallback, are never destroyed here.
                if (img.sprite != null && img.sprite.name.StartsWith("<web>"))
                {
                    oldSprite = img.sprite;
                }

                Sprite newSprite = Sprite.Create(tex,
                    Rect.MinMaxRect(0, 0, tex.width, tex.height),
                    Vector2.one * 0.5f);
                newSprite.name = "<web>" + url;
                newSprite.hideFlags = HideFlags.HideAndDontSave;
                img.sprite = newSprite;

                if (Application.isPlaying && usingFadeInAfterLoading)
                {
                    img.DOColor(Color.white, 0.25f);
                }
                else
                {
                    img.color = Color.white;
                }
                // The old sprite and its texture are destroyed only after the new sprite is
                // assigned, so the Image never points at a destroyed sprite.
                if (oldSprite != null)
                {
                    Texture2D oldTex = oldSprite.texture;
                    oldSprite.DestroySelf();
                    oldTex.DestroySelf();
                }
            }
            else if (defaultFallback != null)
            {
                // On failure the sprite already on the Image stays in place and is only made
                // visible. That sprite is the fallback placeholder or an earlier web image.
                if (Application.isPlaying && usingFadeInAfterLoading)
                {
                    img.DOColor(Color.white, 0.25f);
                }
                else
                {
                    img.color = Color.white;
                }
            }
            else
            {
                // With no image and no fallback, the Image is hidden.
                img.enabled = false;
            }

            // Clearing the handles at the end makes IsLoading false, so Refresh can run again.
            loadingCoroutine = null;
            loadingChore = null;
        }

        /// <summary>
        /// 開始抓取網路圖片與快取
        /// </summary>
        public void StartLoadingImage(bool reload = false)
        {
            // The chore path is used only at runtime after the game system starts. In edit mode,
            // or before the system starts, a plain coroutine is used.
            if (GameSystem.IsInitialized && Application.isPlaying)
            {
                if (loadingChore != null)
                {
                    // Without reload, a load that is already running is kept and no new one
                    // starts.
                    if (!reload) return;
                    loadingChore.Cancel();
                    loadingChore = null;
                }
                loadingChore = Chore.Execute(LoadingImage(true));
                return ;
            }

            if (loadingCoroutine != null)
            {
                if (!reload) return;
                StopCoroutine(loadingCoroutine);
                loadingCoroutine = null;
            }
            loadingCoroutine = StartCoroutine(LoadingImage(false));
        }
    }
}
