/*
 * Loads an image from a web server into the Image component on the same object, using a local disk
 * cache at runtime and a local "Comics" folder in edit mode. Each enable adds a weak reference to
 * a static list, and OnDisable removes it. Static methods walk that list to ask whether every live
 * load has finished, or to restart every load after the shared server address is reset. The server
 * address is static state formed from a base address plus the target language name. One
 * language-change handler, which calls Refresh, stays registered while handlerRefCount shows at
 * least one enabled instance.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using static ZenviRen.Data.DB;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Image))]
    [ExecuteInEditMode]
    public partial class ComicsWebImageHelper : MonoBehaviour
    {
        [SerializeField] private string imageUrl;
        private Chore loadingChore;
        private static string serverUrl;
        static int handlerRefCount = 0;
        static List<WeakReference<ComicsWebImageHelper>> instances = new List<WeakReference<ComicsWebImageHelper>>();
        /// <summary>
        /// A component with no chore yet counts as loading, as does one whose chore is neither done
        /// nor canceled.
        /// </summary>
        public bool IsLoading { get { return loadingChore == null || (!loadingChore.IsDone && !loadingChore.IsCanceled); } }

        string ServerUrl
        {
            get
            {
                // This is built lazily. After ClearAll or Refresh sets serverUrl to null, the next
                // read rebuilds it from the fixed base here, not from an address passed to
                // SetServer.
                if (serverUrl.IsNullOrEmpty())
                {
                    serverUrl = UnityPath.WebCombine("http://comics.example/CM/Comics/1/", LocalizationDataRepository.TargetLanguage.ToString());
                }
                return serverUrl;
            }
        }

        string ImageUrl
        {
            get
            {
                if (imageUrl.IsNullOrEmpty())
                    return string.Empty;
                return imageUrl;
            }
        }

        public static void SetServer(string serverAddress, Localization.Language language)
        {
            serverUrl = UnityPath.WebCombine(serverAddress, language.ToString());
        }

        public static bool DoneLoading()
        {
            // Dead references are skipped. The first live instance whose chore is not done makes
            // the result false.
            foreach (var iter in instances)
            {
                if (!iter.IsAlive)
                    continue;

                if( iter.Target.loadingChore.IsDone)
                    continue;

                return false;
            }
            return true;
        }

        public static void ClearAll()
        {
            serverUrl = null;
            // Cleared instances are no longer reached by Refresh or DoneLoading until they are
            // enabled again.
            instances.Clear();
        }

        public static void Refresh()
        {
            serverUrl = null;
            foreach (var iter in instances)
            {
                if (!iter.IsAlive)
                    continue;
                
                var image = iter.Target.GetComponent<Image>();
                if (image == null)
                    continue;

                // Passing reload true cancels any running chore and starts a new load against the
                // rebuilt server address.
                iter.Target.StartLoadingImage(true);
            }
        }

        void OnEnable()
        {
            instances.Add(new WeakReference<ComicsWebImageHelper>(this));

            StartLoadingImage(false);
            // The handler is registered only on the move from zero to one enabled instance. If
            // GameSystem is not initialized at that moment, the counter still rises but no handler
            // is registered.
            if (handlerRefCount == 0 && GameSystem.IsInitialized)
                GameSystem.Dispatcher.RegisterHandler<Localization.ChangeLanguageMessage>(OnLanguageChanged);
            handlerRefCount++;
        }

        void OnDisable()
        {
            handlerRefCount--;
            if (handlerRefCount == 0 && GameSystem.IsInitialized)
                GameSystem.Dispatcher.UnregisterHandler<Localization.ChangeLanguageMessage>(OnLanguageChanged);

            // This also prunes references to collected instances, so the list does not grow across
            // enable and disable cycles.
            instances.RemoveAll(item => !item.IsAlive || item.Target == this);

            // Canceling keeps a pending load from writing to this Image after the component is
            // disabled.
            if (loadingChore != null)
            {
                loadingChore.Cancel();
                loadingChore = null;
            }
        }

        [Handler]
        static void OnLanguageChanged(Localization.ChangeLanguageMessage msg)
        {
            Refresh();
        }

        IEnumerator LoadingImage()
        {
            var texture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            bool loadSuccess = false;
            var image = GetComponent<Image>();
            // The Image stays fully transparent until a load succeeds and DOColor fades it to
            // white.
            image.color = new Color(0, 0, 0, 0);

            var webPath = UnityPath.WebCombine(ServerUrl, ImageUrl);
            // The cache folder is the last segment of the server address, which is the language
            // name. A language named L gives persistentDataPath/ComicsCache/L/<imageUrl>.
            var serverUrlFolderName = ServerUrl.Substring(ServerUrl.LastIndexOf("/") + 1);
            var localCachePath = Application.persistentDataPath + "/ComicsCache/" + $"{serverUrlFolderName}/{ImageUrl}";
            PathEx.AssurePath(localCachePath);

            var req = new HttpModule.LoadRequest
            {
                WebPath = webPath,
                LocalCachePath = localCachePath,
                FallbackToCache = true
            };
            yield return WaitFor.Reply(req); 
            
            if (req.Success && req.Data != null)
            {
                // The second argument makes the texture non-readable after upload, which releases
                // its CPU-side copy.
                texture.LoadImage(req.Data, true);
                texture.filterMode = FilterMode.Bilinear;
                texture.mipMapBias = -2;
                texture.hideFlags = HideFlags.HideAndDontSave;
                loadSuccess = true;
            }
            else
            {
                texture.DestroySelf();
                image.enabled = false;
            }

            // The object can be destroyed during the wait. The new texture is then destroyed here,
            // because HideAndDontSave objects are not unloaded automatically.
            if (this.IsDestroyed())
            {
                if (loadSuccess)
                    texture.DestroySelf();
                yield break;
            }

            if (loadSuccess)
            {
                image = GetComponent<Image>();
                if (image.sprite != null)
                {
                    // Only sprites this class created, marked by the "<web>" name prefix, are
                    // destroyed with their textures. Sprites assigned in the editor are left
                    // alone.
                    if (image.sprite.name.StartsWith("<web>"))
                    {
                        image.sprite.texture.DestroySelf();
                        image.sprite.DestroySelf();
                    }
                }

                image.DOColor(Color.white, 0.1f);

                // The sprite covers the whole texture with a centered pivot. SetNativeSize then
                // sizes the rect to the texture's pixel dimensions.
                var sprite = Sprite.Create(texture, Rect.MinMaxRect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                sprite.name = "<web>" + ImageUrl;
                sprite.hideFlags = HideFlags.HideAndDontSave;
                image.sprite = sprite;
                image.SetNativeSize();
            }
        }

        void LoadingImageInEditor()
        {
            var texture = new Texture2D(0, 0, TextureFormat.RGBA32, false);

            var serverUrlFolderName = ServerUrl.Substring(ServerUrl.LastIndexOf("/") + 1);
            var path = UnityPath.Combine("Comics", UnityPath.Combine(serverUrlFolderName, ImageUrl));
            // If the file is missing, the empty texture is still wrapped in a sprite and assigned.
            if (File.Exists(path))
            {
                texture.LoadImage(File.ReadAllBytes(path), true);
                texture.filterMode = FilterMode.Bilinear;
                texture.mipMapBias = -2;
                texture.hideFlags = HideFlags.HideAndDontSave;
            }

            var image = GetComponent<Image>();
            if (image.sprite != null && image.sprite.name.StartsWith("<web>"))
            {
                image.sprite.texture.DestroySelf();
                image.sprite.DestroySelf();
            }

            image.DOColor(Color.white, 0.1f);
            var sprite = Sprite.Create(texture, Rect.MinMaxRect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
            sprite.name = "<web>" + ImageUrl;
            sprite.hideFlags = HideFlags.HideAndDontSave;
            image.sprite = sprite;
            image.SetNativeSize();
        }

        public void StartLoadingImage(bool reload = false)
        {
            // In edit mode outside play, loading runs synchronously from disk and no chore is
            // kept.
            if (Application.isEditor && !Application.isPlaying)
            {
                LoadingImageInEditor();
            }
            else if (loadingChore == null)
            {
                loadingChore = Chore.Execute(LoadingImage());
            }
            else if( reload)
            {
                loadingChore.Cancel();
                loadingChore = Chore.Execute(LoadingImage());
            }
        }
    }
}
