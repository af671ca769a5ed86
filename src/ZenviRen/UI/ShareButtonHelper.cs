/*
 * Shares a screenshot, or an image file from a caller-supplied source, through NativeShare when
 * the attached Button is clicked, and only on Android, iOS or the editor. OnButtonClicked resolves
 * the share text and builds a callback that shares a given file path, using that text as title,
 * subject and body. It passes the callback to ImageFileForSharing or to the default capture. The
 * default capture waits for end of frame, writes the screenshot as JPEG to a fixed temporary-cache
 * path and reports that path. CaptureFileForSharing does the same with objects toggled for the
 * captured frame and restored afterwards.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using IxmeZa;

namespace ZenviRen.UI
{
    [
        DisallowMultipleComponent,
        RequireComponent(typeof(Button))
    ]
    public partial class ShareButtonHelper : MonoBehaviour
    {
        private Button button;
        /// <summary>
        /// Optional image source that receives the share callback and must invoke it with the path
        /// of an existing image file.
        /// </summary>
        public Action<Action<string>> ImageFileForSharing { get; set; }
        /// <summary>
        /// Optional text provider, called once per click; when it is null, DefaultTextForSharing
        /// supplies the text.
        /// </summary>
        public Func<string> GetTextForSharing { get; set; }

        private void Awake()
        {
            this.button = this.GetComponent<Button>();
            this.button.onClick.AddListener(OnButtonClicked);
        }

        private IEnumerator CaptureScreen(Action<string> onComplete)
        {
            // Waiting for end of frame lets the screenshot include everything rendered this frame,
            // including objects toggled just before.
            yield return new WaitForEndOfFrame();

            var tex = ScreenCapture.CaptureScreenshotAsTexture();
            tex.hideFlags = HideFlags.HideAndDontSave;

            var bytes = tex.EncodeToJPG();
            // The file name is fixed, so each capture replaces the previous one; any old file is
            // deleted before the new bytes are written.
            var capturePath = Application.temporaryCachePath + "/Share/ScreenShot.jpg";
            capturePath.AssurePath();
            if (File.Exists(capturePath))
                File.Delete(capturePath);
            File.WriteAllBytes(capturePath, bytes);

            // Only the file path leaves this coroutine, so the texture is destroyed as soon as it
            // is encoded.
            tex.DestroySelf();

            if (onComplete != null)
            {
                onComplete(capturePath);
            }
        }

        private void DefaultCaptureForSharing(Action<string> onComplete)
        {
            StartCoroutine(this.CaptureScreen(onComplete));
        }

        public void CaptureFileForSharing(GameObject[] turnOffObjects, GameObject[] turnOnObjects, Action<string> onComplete)
        {
            if (turnOffObjects == null) turnOffObjects = new GameObject[0];
            if (turnOnObjects == null) turnOnObjects = new GameObject[0];

            var lastTurnOffActiveStates = new bool[turnOffObjects.Length];
            var lastTurnOnActiveStates = new bool[turnOnObjects.Length];
            var lastLocalScale = Vector3.one;

            for (int i = 0; i < turnOffObjects.Length; i++)
            {
                // This component's own GameObject is scaled to zero rather than deactivated, so
                // the coroutine started on it keeps running until the capture finishes.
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

            // Recorded states are restored only after the file is written, and before the caller's
            // callback sees the path.
            StartCoroutine(this.CaptureScreen((path) =>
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

                if (onComplete != null)
                    onComplete(path);
            }));
        }

        private static string DefaultTextForSharing()
        {
            return "https://studio.example/battlelines\r\n-\r\n#BattleLines";
        }

        private void OnButtonClicked()
        {
            if(!(Melvezo.UnityPlatform.IsAndroid || Melvezo.UnityPlatform.IsIOS || Melvezo.UnityPlatform.IsEditor))
                return;

            this.button.interactable = false;

            string text;
            if (this.GetTextForSharing != null)
            {
                text = this.GetTextForSharing();
            }
            else
            {
                text = DefaultTextForSharing();
            }

            Action<string> onComplete = (path) =>
            {
                // The text was resolved at click time and is captured by this lambda, so a later
                // change in the provider does not affect a capture already in progress.
                new NativeShare().AddFile(path)
                .SetTitle(text)
                .SetSubject(text)
                .SetText(text)
                .Share();
            };

            if (this.ImageFileForSharing != null)
            {
                this.ImageFileForSharing(onComplete);
            }
            else
            {
                this.DefaultCaptureForSharing(onComplete);
            }
            this.button.interactable = true;
        }
    }
}
