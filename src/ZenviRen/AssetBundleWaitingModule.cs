/*
 * Shows a persistent loading screen that other code fades in and out around asset-bundle work.
 * OnRegistered resolves the attribute-marked scene fields, records the canvas render mode and
 * sorting order, and moves the canvas to the main camera when one exists. It also resets the
 * overlay to transparent, writes the client version, registers the download confirm controller and
 * may swap in a seasonal splash image. Show and Hide fade the overlay to opaque, change the
 * contents and the progress controller behind it, dispatch SignalMessage to resume the waiting
 * coroutine, then fade back. OnUnregistering restores the canvas, unregisters both controllers,
 * clears the injected fields and destroys the root.
 */
using System;
using System.Collections;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using static IxmeZa.InjectionHelper;
using EvtaRel;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Localization;
using SceneObjectAttribute = IxmeZa.InjectionHelper.SceneObjectAttribute;
using PrefabAttribute = IxmeZa.InjectionHelper.PrefabAttribute;
using static Melvezo.ToyModule;

namespace ZenviRen
{
	[Prefab("Prefabs/UI/AssetBundleWaiting", "AssetBundleWaiting")]
    internal class AssetBundleWaitingModule : Module
    {
        /// <summary>
        /// An empty message whose only job is to resume the Show or Hide coroutine once the overlay
        /// is opaque and the swap behind it is done.
        /// </summary>
        private class SignalMessage : MessageBase
        {
        }

		[SceneObject("AssetBundleWaiting")]
		private Canvas canvas;

		[SceneObject("AssetBundleWaiting")]
		private GameObject root;

		[SceneObject("AssetBundleWaiting/Contents")]
		private GameObject contents;

		[SceneObject("AssetBundleWaiting/Overlay")]
        private Image overlayImage;

        [SceneObject("AssetBundleWaiting/VersionText")]
        private Text versionText;

        [SceneObject("AssetBundleWaiting/Background/Image")]
        private Image titleImage;

        /// <summary>
        /// Guards Show and Hide, so a second Show while shown, or a Hide while hidden, skips the
        /// fade.
        /// </summary>
        private bool show;
        private RenderMode preservedCanvasRenderMode;
        private int preservedCanvasSortingOrder;
        private LoadingProgressController progressController;
        private DownloadConfirmWindowController downloadController;


        /// <summary>
        /// Fill in OnRegistered assigns the SceneObject fields, so none of them may be used before
        /// registration; Clear in OnUnregistering releases them.
        /// </summary>
        private InjectionHelper injection = new InjectionHelper();
		public override void OnRegistered()
		{
			injection.Fill(this);

			// These are captured before the camera switch below, so that unregistering can put the
			// canvas back as it was.
			preservedCanvasRenderMode = canvas.renderMode;
			preservedCanvasSortingOrder = canvas.sortingOrder;

			// Without a main camera, the canvas keeps its prefab render mode.
			if(Camera.main != null)
            {
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
				canvas.worldCamera = Camera.main;
            }
            UnityEngine.Object.DontDestroyOnLoad(root);
            
            //초기화
			overlayImage.gameObject.SetActive(true);
            // The overlay stays active but at alpha 0, so every later fade starts from a
            // transparent overlay.
            overlayImage.color = overlayImage.color.OverrideAlpha(0);
            versionText.CheckDefaultFont().text = "CLIENT VERSION " + Application.version;

            downloadController = new DownloadConfirmWindowController();
            GameSystem.RegisterModule(downloadController);

            ChangeSplashArt();
        }

		public override void OnUnregistering()
		{
            //캔버스 원상복귀
			canvas.renderMode = preservedCanvasRenderMode;
			canvas.sortingOrder = preservedCanvasSortingOrder;

            if(progressController != null)
            {
                GameSystem.UnregisterModule(progressController);
            }

            if(downloadController != null)
            {
                GameSystem.UnregisterModule(downloadController);
                downloadController = null;
            }

			injection.Clear(this);

            Debug.Log("AssetBundleWaiting Destroyed");

            root.DestroySelf();
        }

		/// <summary>
		/// Show sends RequestGetCountryCode with this module as the requester. The reply arrives
		/// here, and its country code is forwarded to the download confirm window as a
		/// ShowClassifyLogoGroup message.
		/// </summary>
		[ReplyHandler]
        private void OnRequestGetCountryCode(RequestGetCountryCode msg)
        {
            new DownloadConfirmWindowController.ShowClassifyLogoGroup(){
                CountryCode = msg.CountryCode
            }.Dispatch();
        }

        /// <summary>
        /// With skipFade, the contents and progress controller appear at once, and the coroutine
        /// ends without yielding or signalling. Otherwise the overlay fades to opaque over 0.25s,
        /// the swap happens in OnComplete, and the coroutine resumes on the signal while the 0.25s
        /// fade-out is still running.
        /// </summary>
        public IEnumerator Show(bool skipFade = false)
        {
            if(show == false){
                show = true;

                if(skipFade)
                {
                    contents.SetActive(true);
                    new RequestGetCountryCode().Request(this);
                    progressController = new LoadingProgressController();
                    GameSystem.RegisterModule(progressController);
                }
                else
                {
                    overlayImage.DOFade(1f, 0.25f).OnComplete(() =>
                    {
                        contents.SetActive(true);
                        new RequestGetCountryCode().Request(this);
                        progressController = new LoadingProgressController();
                        GameSystem.RegisterModule(progressController);
                        
                        new SignalMessage().Dispatch();
                        overlayImage.DOFade(0f, 0.25f);
                    });

                    // The wait starts while the fade-in tween is still running, before OnComplete
                    // dispatches the signal, so the signal is not missed.
                    yield return WaitFor.Message<SignalMessage>();
                }

            }
        }

        /// <summary>
        /// Hide mirrors Show: it fades in, and under the opaque overlay it removes the progress
        /// controller and hides the contents. onComplete runs in every case, right away when not
        /// shown, or after the signal.
        /// </summary>
        public IEnumerator Hide(Action onComplete)
        {
            if(show){
                show = false;

                overlayImage.DOFade(1f, 0.25f).OnComplete(() =>
                {
                    GameSystem.UnregisterModule(progressController);
                    // Nulling the field stops OnUnregistering from unregistering the controller a
                    // second time.
                    progressController = null;
                    contents.SetActive(false);
                    
                    new SignalMessage().Dispatch();
                    overlayImage.DOFade(0f, 0.25f);
                });

                yield return WaitFor.Message<SignalMessage>();
            }

            if(onComplete != null) onComplete();
        }

        /// <summary>
        /// This overrides the canvas order until unregistering restores the value captured at
        /// registration.
        /// </summary>
        public void SetSortingOrder(int sortingOrder)
        {
            canvas.sortingOrder = sortingOrder;
        }

        //
        // 시즌별 에셋번들 중 스플래쉬 이미지 커스터마이징
        // 기본 이미지 : 내가만든 영웅
        // 교체 이외에 다른 기능은 필요없어서(확장성 계획 x)
        // Module 안에 두었습니다.
        //
        void ChangeSplashArt(){
            // The image under Contents/Background/Image is replaced only when the seasonal date
            // check passes and the sprite loads. Otherwise the prefab image stays.
            if(SeasonalControlModule.VerifyDatesBeforeBundleSettle()){

                var newImage = Resources.Load<Sprite>("Seasonal/Images/splash_image");

                if(newImage != null){

                    GameObject go = contents.FindChild("Background/Image");
                    Image image = go.GetComponent<Image>();
                    image.sprite = newImage;

                    return;
                }
            }
        }
    }
}
