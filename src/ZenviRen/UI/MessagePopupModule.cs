/*
 * Queues toast message strings that arrive through the handler message and shows them one at a
 * time as popups built from a bundled prefab. OnRegistered builds a persistent screen-space-camera
 * canvas with a scaler, a raycaster, a NotchSupport child and a stretched CommonLayer.
 * OnRegistered must run before any toast is shown, because popups are instantiated under
 * commonLayer. currentToastMessagePopup allows only one popup at a time; each popup's completion
 * listener clears it and pulls the next queued message.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using UnityEngine.Events;
using IxmeZa;

namespace ZenviRen.UI
{
    public partial class MessagePopupModule : Module
    {
        private GameObject commonLayer;
        Transform root;
        Canvas canvas;

        /// <summary>
        /// Pending messages, drained one per completed popup.
        /// </summary>
        Queue<string> toastMessageQueue = new Queue<string>();
        ToastMessagePopup currentToastMessagePopup;


        [Handler]
        void Handler(ShowToastMessagePopup msg)
        {
            toastMessageQueue.Enqueue(msg.Message);
            // The message is queued before the call, so it waits in the queue if a popup is still
            // on screen.
            ShowNextToastMessage();
        }

        public class ShowToastMessagePopup : MessageBase
        {
            public string Message;
        }

        public override void OnRegistered()
        {
            base.OnRegistered();

            var rootGo = new GameObject("MessagePopupCanvas");

            rootGo.layer = LayerMask.NameToLayer("UI");
            GameObject.DontDestroyOnLoad(rootGo);

            canvas = rootGo.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.sortingOrder = 997;
            UpdateCanvasCamera();

            CanvasScaler scaler = rootGo.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = IxmeZa.ScreenEx.DEFAULT_SCREEN_SIZE;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;

            rootGo.AddComponent<GraphicRaycaster>();

            GameObject mainGo = new GameObject("NotchSupport");
            mainGo.transform.SetParent(rootGo.transform, false);
            mainGo.AddComponent<NotchSupport>();

            this.root = mainGo.transform;

            commonLayer = new GameObject("CommonLayer");
            // The parent is set without passing false for keeping world position, so the next
            // lines reset the local transform and stretch the anchors with zero offsets to fill
            // root.
            commonLayer.transform.SetParent(root);
            var RectElement = commonLayer.GetOrAddComponent<RectTransform>();
            RectElement.localPosition = Vector3.zero;
            RectElement.localRotation = Quaternion.identity;
            RectElement.localScale = Vector3.one;

            RectElement.anchorMin = Vector2.zero;
            RectElement.anchorMax = Vector2.one;
            RectElement.offsetMin = Vector2.zero;
            RectElement.offsetMax = Vector2.zero;
        }

        void UpdateCanvasCamera()
        {
            // Camera.main is the fallback. The loop then overrides it with any camera on the UI
            // layer, and the last matching camera in allCameras wins.
            canvas.worldCamera = Camera.main;

            Camera[] cameras = Camera.allCameras;
            for (int i = 0; i < cameras.Length; i++)
            {
                Camera cam = cameras[i];
                if (cam.gameObject.layer == LayerMask.NameToLayer("UI"))
                {
                    canvas.worldCamera = cam;
                }
            }
        }

        void ShowNextToastMessage()
        {
            // Returns early while a popup is showing or nothing is queued. The OnComplete listener
            // calls back here, so the queue keeps moving.
            if (toastMessageQueue.Count < 1 ||
                currentToastMessagePopup != null)
            {
                return;
            }

            var message = toastMessageQueue.Dequeue();
            var prefab = BundleResources.Load<ToastMessagePopup>("Prefabs/UI/ToastMessagePopup");
            ToastMessagePopup popup = GameObject.Instantiate(prefab, commonLayer.transform);

            popup.OnComplete.AddListener(delegate ()
            {
                currentToastMessagePopup = null;
                ShowNextToastMessage();
            });
            popup.Show(message);
            currentToastMessagePopup = popup;
        }
    }
}
