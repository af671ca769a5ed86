/*
 * Keeps one title image cached on disk and shows it. DownloadTitleImage is a coroutine that
 * requests a URL through the HTTP module with a fixed local cache path. On success with data it
 * records that path in PlayerPrefs under "TitleImageFilepath". An empty URL, a failed request or
 * missing data deletes the key. Load, called from Awake with the attached Image, reads the
 * recorded file, decodes it into a sprite and shows it. The PlayerPrefs key is the only link
 * between them, so a download affects only later Load calls.
 */
using Melvezo;
using ZenviRen.Presentation;
using IxmeZa;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.UI
{
    /// <summary>
    /// 이미지를 안전하게 로드합니다. 웹인 경우 다운로드하가 자동으로 적용합니다.
    /// </summary>
    [RequireComponent(typeof(Image))]
    [DisallowMultipleComponent]
    public class TitleWebImageHelper : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void Awake()
        {
            Load(GetComponent<Image>());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static void Load(Image titleImage)
        {
            // Without the key the image is left exactly as set up in the scene.
            if (PlayerPrefs.HasKey("TitleImageFilepath"))
            {
                string path = PlayerPrefs.GetString("TitleImageFilepath");

                // The 0×0 size is a placeholder, since LoadImage resizes the texture to the
                // decoded image. Its second argument marks the texture non-readable after upload.
                Texture2D texture = new Texture2D(0, 0, TextureFormat.RGB24, false);
                // A missing file or undecodable bytes destroys the unused texture and leaves the
                // image untouched. The PlayerPrefs key is kept.
                if (!File.Exists(path) || !texture.LoadImage(File.ReadAllBytes(path), true))
                {
                    UnityObjectEx.DestroySelf(texture);
                    return;
                }
                texture.filterMode = FilterMode.Bilinear;
                texture.mipMapBias = -2f;
                texture.hideFlags = HideFlags.HideAndDontSave;
                File.SetLastAccessTimeUtc(path, System.DateTime.UtcNow);
                // The rect spans the whole decoded texture with a centred pivot.
                Sprite sprite = Sprite.Create(texture, Rect.MinMaxRect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
                sprite.name = "<web>";
                sprite.hideFlags = HideFlags.HideAndDontSave;
                titleImage.sprite = sprite;
                // White removes any tint, and enabling the Image shows it even if it was disabled
                // in the scene.
                titleImage.color = Color.white;
                titleImage.enabled = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		public static IEnumerator DownloadTitleImage(string url)
        {
            if (url.IsNullOrEmpty())
            {
                PlayerPrefs.DeleteKey("TitleImageFilepath");
                PlayerPrefs.Save();
                yield break;
            }

            // A single fixed path means every download replaces the one cached title image.
            string filepath = Application.persistentDataPath + "/TitleImageCache/titleImage";

            PathEx.AssurePath(filepath);

            var request = new HttpModule.LoadRequest()
            {
                WebPath = url,
                LocalCachePath = filepath,
                FallbackToCache = true,
            };

            yield return WaitFor.Reply(request);

            // Both failure paths clear the key, so Load will not reuse an older cached file.
            if (!request.Success)
            {
                PlayerPrefs.DeleteKey("TitleImageFilepath");
                PlayerPrefs.Save();
                yield break;
            }

            if (request.Data == null)
            {
                PlayerPrefs.DeleteKey("TitleImageFilepath");
                PlayerPrefs.Save();
                yield break;
            }

            // Only the path is stored here. The image appears when Load next runs, not at the end
            // of this coroutine.
            PlayerPrefs.SetString("TitleImageFilepath", filepath);
            PlayerPrefs.Save();

            yield break;
        }
    }
}
