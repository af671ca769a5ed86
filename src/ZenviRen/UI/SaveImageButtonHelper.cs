/*
 * Saves a screenshot, or an image from a caller-supplied source, to the device gallery when the
 * attached Button is clicked, and only on Android, iOS or the editor. OnButtonClicked picks a
 * filename and builds a completion callback that saves the texture, destroys it and shows a
 * localized toast. It then hands that callback either to ImageFileForSaving or to the built-in
 * end-of-frame screen capture. CaptureFileForSaving is a public capture variant that toggles
 * objects for the captured frame and restores them once the texture exists.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Melvezo;

namespace ZenviRen.UI
{
    [
        RequireComponent(typeof(Button)),
        DisallowMultipleComponent
    ]
    public partial class SaveImageButtonHelper : MonoBehaviour
    {
        private Button button;
        /// <summary>
        /// Optional image source that receives the completion callback and must invoke it with a
        /// texture; the callback destroys that texture after saving.
        /// </summary>
        public Action<Action<Texture2D>> ImageFileForSaving { get; set; }
        /// <summary>
        /// Optional filename provider whose result is used as is, except that .jpg is appended when
        /// it lacks a .jpeg, .jpg or .png ending.
        /// </summary>
        public Func<string> GetFilenameForSaving { get; set; }

        private void Awake()
        {
            this.button = this.GetComponent<Button>();
            this.button.onClick.AddListener(OnButtonClicked);
        }

        private IEnumerator CaptureScreen(Action<Texture2D> onComplete)
        {
            // The capture runs only after rendering finishes, so changes made this frame, such as
            // objects toggled by CaptureFileForSaving, appear in the image.
            yield return new WaitForEndOfFrame();

            var tex = ScreenCapture.CaptureScreenshotAsTexture();
            // With HideAndDontSave the texture is not unloaded automatically, so whoever receives
            // it must destroy it.
            tex.hideFlags = HideFlags.HideAndDontSave;

            if (onComplete != null)
            {
                onComplete(tex);
            }
        }

        private void DefaultCaptureForSaving(Action<Texture2D> onComplete)
        {
            StartCoroutine(this.CaptureScreen(onComplete));
        }

        public void CaptureFileForSaving(GameObject[] turnOffObjects, GameObject[] turnOnObjects, Action<Texture2D> onComplete)
        {
            if (turnOffObjects == null) turnOffObjects = new GameObject[0];
            if (turnOnObjects == null) turnOnObjects = new GameObject[0];

            var lastTurnOffActiveStates = new bool[turnOffObjects.Length];
            var lastTurnOnActiveStates = new bool[turnOnObjects.Length];
            var lastLocalScale = Vector3.one;

            for (int i = 0; i < turnOffObjects.Length; i++)
            {
                // This component's own GameObject is hidden by zero scale rather than deactivated,
                // because deactivating it would stop the capture coroutine started on it.
                if (turnOffObjects[i] == this.gameObject)
                {
                    lastLocalScale = turnOffObjects[i].transform.localScale;
                    turnOffObjects[i].transform.localScale = Vector3.zero;
                }
                else
                {
                    lastTurnOffActiveStates[i] = turnOffObjects[i].activeSelf;
                    turnOffObjects[i].SetActive(false);
                }
            }
            for (int i = 0; i < turnOnObjects.Length; i++)
            {
                lastTurnOnActiveStates[i] = turnOnObjects[i].activeSelf;
                turnOnObjects[i].SetActive(true);
            }

            // Restoring inside the callback keeps objects toggled for exactly the captured frame,
            // and each object gets back its recorded prior state rather than a forced value.
            StartCoroutine(this.CaptureScreen((tex) =>
            {
                for (int i = 0; i < turnOffObjects.Length; i++)
                {
                    if (turnOffObjects[i] == this.gameObject)
                        turnOffObjects[i].transform.localScale = lastLocalScale;
                    else
                        turnOffObjects[i].SetActive(lastTurnOffActiveStates[i]);
                }
                for (int i = 0; i < turnOnObjects.Length; i++)
                    turnOnObjects[i].SetActive(lastTurnOnActiveStates[i]);

                if(onComplete != null)
                    onComplete(tex);
            }));
        }

        private void OnButtonClicked()
        {
            if (!(Melvezo.UnityPlatform.IsAndroid || Melvezo.UnityPlatform.IsIOS || Melvezo.UnityPlatform.IsEditor))
                return;

			// Saving stops only when permission is reported as Denied; any other result goes
			// ahead.
			var per = NativeGallery.CheckPermission();
			if (per == NativeGallery.Permission.Denied)
                return;

			this.button.interactable = false;

            string filename;
            if (this.GetFilenameForSaving != null)
            {
                filename = GetFilenameForSaving();
            }
            else
            {
                var scene = SceneManager.GetActiveScene ();
				if (scene.name.IsNullOrEmpty())
					filename = "Capture";
				else
					filename = System.IO.Path.GetFileNameWithoutExtension(scene.name);
					
                // The default name is the active scene name, or Capture if the scene has none,
                // plus a {0} placeholder; for example, scene Battle gives Battle {0}.jpg.
                filename = filename + " {0}.jpg";
            }

            // The check is case-sensitive, so a provider returning Shot.PNG ends up as
            // Shot.PNG.jpg.
            if (!(filename.EndsWith(".jpeg") || filename.EndsWith(".jpg") || filename.EndsWith(".png")))
                filename = filename + ".jpg";

            Action<Texture2D> onComplete = (tex) =>
            {
				NativeGallery.SaveImageToGallery(tex, "Gallenia Battle Lines", filename, null);
				// The texture is destroyed right after saving, which matches the HideAndDontSave
				// ownership rule set during capture.
				Destroy(tex);

				ZenviRen.UI.MessagePopupModule.ShowToastMessagePopup toast;
				toast = new ZenviRen.UI.MessagePopupModule.ShowToastMessagePopup ();
				toast.Message = ZenviRen.Data.DB.LocalizationDataRepository.TranslateText("Text/Card/DownloadImage/Downloaded");
				toast.Dispatch ();
            };

            if (this.ImageFileForSaving != null)
            {
                this.ImageFileForSaving(onComplete);
            }
            else
            {
                this.DefaultCaptureForSaving(onComplete);
            }
            this.button.interactable = true;
        }
    }
}
