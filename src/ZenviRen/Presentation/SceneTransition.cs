/*
 * Runs a scene change behind a full-screen overlay. The TransitSceneMessage handler records the
 * active and target scene and picks the canvas render mode. It then starts a sequential or cross
 * coroutine, or loads directly when the effect is None. Each coroutine step waits for a private
 * SignalMessage, which is dispatched by an effect callback or by the load callback, so the next
 * step runs only after that asynchronous work reports back. playingData and nextSceneName mark a
 * transition in progress and are reset at the end of each path. Injected scene objects are filled
 * when a transition starts and cleared when it ends.
 */
using System;
using System.Collections;
using DG.Tweening;
using Melvezo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using ZenviRen.AssetBundle;
using ZenviRen.UI.StateSelector;
using ZenviRen.CommonTools;
using IxmeZa;

namespace ZenviRen.Presentation
{
    [InjectionHelper.Prefab("Prefabs/UI/SceneTransition", "SceneTransition", null)]
    public class SceneTransition : Module
    {
        #region Messages
        
        public class TransitSceneMessage : MessageBase
        {
            public string NextSceneName;
            /// <summary>
            /// Defaults to SimpleFade. When both scenes show the main UI, the handler rewrites
            /// vertical moves on this same message object.
            /// </summary>
            public Transition.EffectType TransitionType = Transition.EffectType.SimpleFade;
            /// <summary>
            /// Runs inside the load callback, after the canvas camera update and before the
            /// loading-icon timing decides when to resume.
            /// </summary>
            public Action OnLoadComplete;
            /// <summary>
            /// Runs once the out or cross effect has signalled, before the overlay is hidden. On
            /// the None path it runs straight after OnLoadComplete.
            /// </summary>
            public Action OnTransitComplete;
            /// <summary>
            /// When set, the coroutine pauses after the load until a ManualWaitFinish arrives or
            /// has already arrived.
            /// </summary>
            public bool ManualWait;
        }
    
        /// <summary>
        /// Dispatched at the end of the sequential and cross paths only; the None path never sends
        /// it.
        /// </summary>
        public class CompletedTransition : MessageBase { }
        public class ManualWaitFinish : MessageBase { }
        /// <summary>
        /// Waits use WaitFor.Message on this type, so every dispatch resumes whichever step is
        /// currently waiting. Each step dispatches exactly one before the next wait begins.
        /// </summary>
        private class SignalMessage : MessageBase { }
        #endregion
        
        [InjectionHelper.SceneObject("SceneTransition")]
        Canvas canvas;

        /// <summary>
        /// Resolves the same path as canvas. It is the root that is kept across loads and toggled
        /// to show or hide the overlay.
        /// </summary>
        [InjectionHelper.SceneObject("SceneTransition")]
        GameObject sceneTransition;

        [InjectionHelper.SceneObject("SceneTransition/InputBlock")]
        GameObject inputBlock;
        
        [InjectionHelper.SceneObject("SceneTransition/Background")]
        RawImage backgroundImage;
        
        [InjectionHelper.SceneObject("SceneTransition/Background/PreviousSceneImage")]
        RawImage previousSceneImage;

        [InjectionHelper.SceneObject("SceneTransition/Background/NextSceneImage")]
        RawImage nextSceneImage;

        /// <summary>
        /// Used instead of previousSceneImage by the cross path when InversePrevNextOrder is set.
        /// ReleaseSceneScreen destroys its texture instead of releasing it.
        /// </summary>
        [InjectionHelper.SceneObject("SceneTransition/Background/PreviousSceneImageOnNext")]
        RawImage previousSceneImageAboveNext;
        
        /// <summary>
        /// Created lazily, once, under the overlay root. If the prefab fails to load it stays null,
        /// and every transition then runs with showLoadingIcon false.
        /// </summary>
        StateSelector_V3 loadingIconStatus;
        
        /// <summary>
        /// Non-null only while a sequential or cross effect runs. The None path clears it straight
        /// away, so InTransition reports false during a None load.
        /// </summary>
        Transition.EffectData playingData = null;
        
        string prevSceneName = null;
        string nextSceneName = null;
        /// <summary>
        /// A negative build index marks a scene that is not in the build list. Only the sequential
        /// path reads this flag, to unsettle that scene's bundle.
        /// </summary>
        bool isPrevSceneIsAssetBundle;

        /// <summary>
        /// Set by the ManualWaitFinish handler, so a finish that arrives before the coroutine
        /// reaches its wait is not lost. Reset after it is consumed.
        /// </summary>
        bool waitCompleteMsgReceived;

        InjectionHelper injectionHelper = new InjectionHelper();
        
        public bool EnableInputBlock
        {
            set
            {
                if (value)
                    inputBlock.SetActive(true);
                else
                    inputBlock.SetActive(false);
            }
            get => inputBlock.activeSelf;
        }
        
        public bool InTransition()
        {
            return playingData != null;
        }

        public override void OnRegistered()
        {
            base.OnRegistered();
        }
        
        [Handler]
        public void TransitSceneTo(TransitSceneMessage msg)
        {
            // Rejects a request while an effect plays, or while a different scene name is still
            // pending. A repeat request for the pending scene passes this check.
            if (playingData != null || (!nextSceneName.IsNullOrEmpty() && nextSceneName != msg.NextSceneName))
            {
                Debug.LogWarning("이미 씬 트랜지션 중인데 또 트랜지션을 하려고 하고 있습니다.");
                return;
            }
            
            // Injected fields are filled per transition and cleared again when the coroutine
            // finishes, or when the load completes for the None effect.
            injectionHelper.Fill(this);
            // The root is hidden first and then marked DontDestroyOnLoad, so it survives the
            // upcoming load without showing before the coroutine captures the screen.
            sceneTransition.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(sceneTransition);

            Scene activeScene = SceneManager.GetActiveScene();
            prevSceneName = activeScene.name;
            nextSceneName = msg.NextSceneName;
            isPrevSceneIsAssetBundle = (activeScene.buildIndex < 0);

            if (loadingIconStatus == null)
            {
                StateSelector_V3 loadingIconPrefab = BundleResources.Load<StateSelector_V3>(
                    "Prefabs/UI/LoadingIcon");
                if (loadingIconPrefab != null)
                {
                    loadingIconStatus = GameObject.Instantiate(loadingIconPrefab, sceneTransition.transform);
                    loadingIconStatus.SetActive(false);
                }
            }

            // Both scenes show the main UI, so the canvas renders through the main camera.
            // Vertical moves are mapped to horizontal ones: Top becomes Left and Bottom becomes
            // Right.
            if (MVStateModule.IsShowMainUI(prevSceneName) && MVStateModule.IsShowMainUI(nextSceneName))
            {
                canvas.renderMode = RenderMode.ScreenSpaceCamera;
                canvas.worldCamera = Camera.main;

                if (msg.TransitionType == Transition.EffectType.SimpleMoveTop)
                    msg.TransitionType = Transition.EffectType.SimpleMoveLeft;

                if (msg.TransitionType == Transition.EffectType.SimpleMoveBottom)
                    msg.TransitionType = Transition.EffectType.SimpleMoveRight;
            }
            else
            {
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            }

            // The None effect never looks up effect data and never starts a coroutine.
            if (msg.TransitionType == Transition.EffectType.None)
            {
                NoneTransit(msg.NextSceneName, msg.OnLoadComplete, msg.OnTransitComplete);
                return;
            }
            
            playingData = Singleton<Transition>.Single.GetData(msg.TransitionType);

            Chore chore = null;
            // If Timing matches neither case, no coroutine runs and chore stays null.
            if (playingData.Timing == Transition.TimingType.Sequential)
                chore = Chore.Execute(SquentialTransit(msg.NextSceneName, loadingIconStatus != null, msg.OnLoadComplete, msg.OnTransitComplete, msg.ManualWait));
            else if (playingData.Timing == Transition.TimingType.Cross)
                chore = Chore.Execute(CrossTransit(msg.NextSceneName, loadingIconStatus != null, msg.OnLoadComplete, msg.OnTransitComplete, msg.ManualWait));

            if (chore != null)
            {
                // Fields are cleared when the coroutine ends, after its last cleanup step has used
                // them.
                chore.OnFinished = (finishedChore) =>
                {
                    injectionHelper.Clear(this);
                };
            }
        }

        [Handler]
        void Handle(ManualWaitFinish msg)
        {
            waitCompleteMsgReceived = true;
        }

        /// <summary>
        /// Builds one multicast callback whose parts run in the order added. UpdateCanvasCamera
        /// runs first, then the caller's callback, then a tutorial check. The success flag and
        /// elapsed time are passed along but not inspected here.
        /// </summary>
        public void LoadNextScene(string sceneName, Action<string, bool, float> onCompleted = null)
        {
            Action<string, bool, float> onComplete = (sceneName_, success, elapsed) => UpdateCanvasCamera();

            if (onCompleted != null)
            {
                onComplete += onCompleted;
            }
            
            onComplete += (sceneName_, success, elapsed) =>
            {
                var tutorialCheckCall = new TutorialModule.CheckCall();
                tutorialCheckCall.Dispatch();
            };
                    
            AssetBundleManager.LoadScene(sceneName, false, onComplete);
        }
        
        /// <summary>
        /// A null texture is a no-op. Otherwise the texture is cast to RenderTexture and released,
        /// which throws if it is a different texture type. The field is then nulled.
        /// </summary>
        void ReleaseSceneScreen(RawImage rawImage)
        {
            if (rawImage.texture != null)
            {
                if (ReferenceEquals(rawImage, previousSceneImageAboveNext))
                {
                    UnityEngine.Object.Destroy(rawImage.texture);
                }
                else
                {
                    RenderTexture rt = (RenderTexture)rawImage.texture;
                    rt.Release();
                }

                rawImage.texture = null;
            }
        }
        
        /// <summary>
        /// Shows no overlay and captures nothing; it only loads the scene and forwards both
        /// callbacks from the load callback.
        /// </summary>
        void NoneTransit(string nextSceneName, System.Action onLoadComplete, System.Action onTransitComplete)
        {
            LoadNextScene(nextSceneName, (sceneName, success, elapsed) =>
            {
                if (onLoadComplete != null)
                    onLoadComplete();

                if (onTransitComplete != null)
                    onTransitComplete();

                // The canvas is released only now: the load callback has just updated its camera.
                injectionHelper.Clear(this);
            });

            // Resets straight after the load starts, not when it completes, so a new request can
            // be accepted while this load is still running.
            playingData = null;
            this.nextSceneName = null;
        }
        
        /// <summary>
        /// Steps in order: capture and show the old screen, run the in effect, load, hold the
        /// loading icon for a minimum time, optionally wait for manual release, unsettle the old
        /// bundle, swap to the next image, run the out effect, let the icon hide, and then clean
        /// up.
        /// </summary>
        IEnumerator SquentialTransit(string nextSceneName, bool showLoadingIcon
            , System.Action onLoadComplete, System.Action onTransitComplete, bool manualWait)
        {
            Sequence loadingIconInitialDelay = null;
            float loadingIconAnimBeginTime = 0f;
            
            // 이전 씬 화면 찍기.
            {
                previousSceneImage.SetActive(true);
                previousSceneImageAboveNext.SetActive(false);
                
                // The screen is captured while the overlay root is still inactive; the root is
                // activated only afterwards.
                CameraTool.CaptureSceneScreen(previousSceneImage);
            
                sceneTransition.SetActive(true);
            
                backgroundImage.color = playingData.BgImageInitColor;
                previousSceneImage.color = playingData.PrevImageInitColor;
                previousSceneImage.material = playingData.PrevImageMaterial;
                
                previousSceneImage.gameObject.SetActive(true);
                nextSceneImage.gameObject.SetActive(false);
            }
            
            // The icon appears only 0.45 s after the start. If the load finishes before then, the
            // pending delay is killed and the icon never shows.
            if (showLoadingIcon)
            {
                // 로딩 아이콘을 갑자기 튀어 나오지 않도록 타이머 고려.
                loadingIconInitialDelay = IxmeZa.DOVirtualEx.DelayedCallFix(0.45f,
                    () => {
                        if (loadingIconStatus != null)
                        {
                            loadingIconStatus.SetActive(true);
                            loadingIconStatus.Set("Show");
                        }

                        loadingIconAnimBeginTime = Time.realtimeSinceStartup;
                    });
            }
            
            // 이전 씬 화면이랑 로딩아이콘 나타나기 까지 대기
            if (playingData.BeginTransitIn != null)
            {
                playingData.BeginTransitIn(previousSceneImage,
                    () => {
                        new SignalMessage().Dispatch();
                    }
                );
                yield return WaitFor.Message<SignalMessage>();
            }
            
            // 다음 씬으로 넘어간 후 대기
            LoadNextScene(nextSceneName, (sceneName, success, elapsed) =>
            {
                if (onLoadComplete != null)
                {
                    onLoadComplete();
                }

                // Keeps a shown icon on screen for at least 1 s. Example: icon shown at 10.0 and
                // load done at 10.3 gives 0.3 elapsed, so the signal comes 0.7 s later and the
                // begin time is reset for the hide timing. If the delay is still pending, the else
                // branch kills it and signals at once.
                if (showLoadingIcon && !(loadingIconInitialDelay.IsActive() && !loadingIconInitialDelay.IsComplete())
                    && (Time.realtimeSinceStartup - loadingIconAnimBeginTime < 1f))
                {
                    IxmeZa.DOVirtualEx.DelayedCallFix(1f - (Time.realtimeSinceStartup - loadingIconAnimBeginTime), () =>
                    {
                        loadingIconAnimBeginTime = Time.realtimeSinceStartup;
                        new SignalMessage().Dispatch();
                    });
                }
                else
                {
                    if (loadingIconInitialDelay != null && loadingIconInitialDelay.IsActive() && !loadingIconInitialDelay.IsComplete())
                    {
                        loadingIconInitialDelay.Kill();
                    }

                    new SignalMessage().Dispatch();
                }
            });
            yield return WaitFor.Message<SignalMessage>();

            if (manualWait)
            {
                // Consumes a ManualWaitFinish that arrived early instead of waiting for a second
                // one.
                if(!waitCompleteMsgReceived)
                    yield return WaitFor.Message<ManualWaitFinish>();
                waitCompleteMsgReceived = false;
            }

            // 이전 씬이 Asset-bundle이였다면 리소스 언로드
            if (isPrevSceneIsAssetBundle)
            {
                // Runs only after the next scene has loaded, and releases the previous scene's
                // bundle by its recorded name.
                AssetBundleManager.UnsettleSceneBundle(prevSceneName);
            }

            // From here the next image covers the screen; nothing was captured into it on this
            // path.
            previousSceneImage.gameObject.SetActive(false);
            nextSceneImage.gameObject.SetActive(true);
            nextSceneImage.color = playingData.NextImageInitColor;
            
            nextSceneImage.material = playingData.NextImageMaterial;
            
            if (showLoadingIcon)
            {
                loadingIconStatus.Set("Hide");
            }
            
            // 다음 씬 화면이랑 로딩아이콘 사라지기까지 대기
            if (playingData.BeginTransitOut != null)
            {
                playingData.BeginTransitOut(nextSceneImage,
                    () => {
                        new SignalMessage().Dispatch();
                    }
                );
                yield return WaitFor.Message<SignalMessage>();
            }

            if (onTransitComplete != null)
            {
                onTransitComplete();
            }
            
            // 로딩아이콘 Hide 애니메이션까지 기다려줘야함. (어차피 끝나있을 가능성이 큼)
            if (showLoadingIcon && (Time.realtimeSinceStartup - loadingIconAnimBeginTime < 0.2f))
            {
                // Gives the Hide animation 0.2 s after the last begin time. Example: begin time
                // 10.0 and now 10.05 means a further 0.15 s wait.
                yield return WaitFor.Seconds(0.2f - (Time.realtimeSinceStartup - loadingIconAnimBeginTime));
            }
            
            // Sent before playingData is cleared, so handlers still see InTransition as true. The
            // cross path clears it first.
            new CompletedTransition().Dispatch();
            
            playingData = null;

            if (showLoadingIcon)
            {
                loadingIconStatus.SetActive(false);
            }
            
            sceneTransition.SetActive(false);
            
            // Only the previous image holds a capture on this path, so only it is released.
            ReleaseSceneScreen(previousSceneImage);
            
            this.nextSceneName = null;
            
            yield break;
        }

        /// <summary>
        /// Keeps the old capture visible while the next scene loads. One cross effect then animates
        /// the old and new images together, optionally using a live capture of the new scene.
        /// </summary>
        IEnumerator CrossTransit(string nextSceneName, bool showLoadingIcon
            , System.Action onLoadComplete, System.Action onTransitComplete, bool manualWait)
        {
            RawImage prevImgLoc;

            Sequence loadingIconInitialDelay = null;
            float loadingIconAnimBeginTime = 0f;

            Action perUpdate = null;
            
            // InversePrevNextOrder selects the image placed above the next image, and prevImgLoc
            // tracks which image is in use through to the release.
            if (playingData.InversePrevNextOrder)
            {
                previousSceneImage.SetActive(false);
                previousSceneImageAboveNext.SetActive(true);
                prevImgLoc = previousSceneImageAboveNext;
            }
            else
            {
                previousSceneImage.SetActive(true);
                previousSceneImageAboveNext.SetActive(false);
                prevImgLoc = previousSceneImage;
            }
            CameraTool.CaptureSceneScreen(prevImgLoc);
            
            sceneTransition.SetActive(true);
            
            backgroundImage.color = playingData.BgImageInitColor;
            prevImgLoc.color = playingData.PrevImageInitColor;
            prevImgLoc.material = playingData.PrevImageMaterial;

            prevImgLoc.gameObject.SetActive(true);
            nextSceneImage.gameObject.SetActive(false);

            if (showLoadingIcon)
            {
                // 로딩 아이콘을 갑자기 튀어 나오지 않도록 타이머 고려.
                loadingIconInitialDelay = IxmeZa.DOVirtualEx.DelayedCallFix(0.45f,
                    () => {
                        if (loadingIconStatus != null)
                        {
                            loadingIconStatus.SetActive(true);
                            loadingIconStatus.Set("Show");
                        }

                        loadingIconAnimBeginTime = Time.realtimeSinceStartup;
                    });
            }

            // The canvas is disabled only for the duration of each capture into nextSceneImage.
            // The action runs once from the load callback and is also handed to BeginTransit.
            perUpdate = () =>
            {
                if (playingData.UseNextImageCapture)
                {
                    canvas.enabled = false;
                    CameraTool.CaptureSceneScreen(nextSceneImage);
                    canvas.enabled = true;
                }
            };
            
            // The load starts one update after the overlay becomes active.
            yield return WaitFor.Update();

            LoadNextScene(nextSceneName, (sceneName, success, elapsed) =>
            {
                if (onLoadComplete != null)
                {
                    onLoadComplete();
                }

                // Runs after UpdateCanvasCamera, which the multicast callback invokes first.
                perUpdate();
                
                if (showLoadingIcon && !(loadingIconInitialDelay.IsActive() && !loadingIconInitialDelay.IsComplete())
                    && (Time.realtimeSinceStartup - loadingIconAnimBeginTime < 1f))
                {
                    IxmeZa.DOVirtualEx.DelayedCallFix(1f - (Time.realtimeSinceStartup - loadingIconAnimBeginTime), () =>
                    {
                        loadingIconAnimBeginTime = Time.realtimeSinceStartup;
                        new SignalMessage().Dispatch();
                    });
                }
                else
                {
                    if (loadingIconInitialDelay != null && loadingIconInitialDelay.IsActive() && !loadingIconInitialDelay.IsComplete())
                    {
                        loadingIconInitialDelay.Kill();
                    }
                
                    new SignalMessage().Dispatch();
                }
            });
            yield return WaitFor.Message<SignalMessage>();

            if (manualWait)
            {
                if(!waitCompleteMsgReceived)
                    yield return WaitFor.Message<ManualWaitFinish>();
                waitCompleteMsgReceived = false;
            }
            
            if (showLoadingIcon)
            {
                loadingIconStatus.Set("Hide");
            }

            // Without next-image capture, the next image stays inactive and the effect receives it
            // unconfigured.
            if (playingData.UseNextImageCapture)
            {
                nextSceneImage.color = playingData.NextImageInitColor;
                nextSceneImage.material = playingData.NextImageMaterial;
                nextSceneImage.gameObject.SetActive(true);
            }
            
            if (playingData.BeginTransit != null)
            {
                playingData.BeginTransit(prevImgLoc, nextSceneImage, perUpdate, () => {
                    new SignalMessage().Dispatch();
                }, 0f);
                yield return WaitFor.Message<SignalMessage>();
            }

            if (onTransitComplete != null)
            {
                onTransitComplete();
            }
            
            sceneTransition.SetActive(false);
            
            // Releases whichever image was used for the old screen, plus the next image only when
            // it was captured.
            ReleaseSceneScreen(prevImgLoc);
            if (playingData.UseNextImageCapture)
            {
                ReleaseSceneScreen(nextSceneImage);
            }

            this.nextSceneName = null;
            // Cleared before CompletedTransition is sent, so handlers of that message see
            // InTransition as false.
            this.playingData = null;
            
            new CompletedTransition().Dispatch();
            
            yield break;
        }

        /// <summary>
        /// Starts from the main camera and switches to the first camera, in Camera.allCameras
        /// order, whose object is on the UI layer. The modal and main UI modules are then refreshed
        /// if they are registered.
        /// </summary>
        void UpdateCanvasCamera()
        {
            canvas.worldCamera = Camera.main;

            foreach( var camera in Camera.allCameras)
            {
                if (camera.gameObject.layer != LayerMask.NameToLayer("UI"))
                    continue;

                canvas.worldCamera = camera;
                break;
            }

            var modalModule = GameSystem.FindModule<ZenviRen.UI.Modal.ModalModule>();
            modalModule?.UpdateCanvasCamera();

            var mainuiModule = GameSystem.FindModule<MainUIModule>();
            mainuiModule?.UpdateCanvasCamera();
        }
    }
}
