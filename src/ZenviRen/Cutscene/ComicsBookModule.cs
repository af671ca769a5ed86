/*
 * Drives a paged comic cutscene through a state machine whose current ComicsPageState decides how
 * touches, skips and view changes are handled. Play first runs a coroutine that waits for every
 * web image under the comic root to load, then optionally starts a story stage, then moves to
 * PreparePlaying. Each page is played, waits for input, and hands off to ComicsTransitionModule to
 * move to the next page, either by a plain transition or by following the finger. The
 * end-of-comics callback is built inside the start callback, so ending and skipping only work
 * after the comics have actually started. The smart panel choice is read from PlayerPrefs on
 * registration and written back on unregistration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Protocol;
using ZenviRen.Sound;
using ZenviRen.UI;
using ZenviRen.UI.Modal;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ScreenEx = IxmeZa.ScreenEx;

namespace ZenviRen.Cutscene
{
    public partial class ComicsBookModule : Module
    {
        [Injection]
        ComicsTransitionModule transitionModule;
        
        [Injection]
        StoryModule storyModule;
        
        [SceneObject("Root/ComicsCamera")]
        Camera comicsCamera;

        Mask comicsBookGameObjectMaskComponent;
        Image comicsBookGameObjectImageComponent;

        [SceneObject("UICanvas/BottomButtons/ChangeViewButton/Text")]
        Text changeViewButtonText;
        
        [SceneObject("Root/ComicsCanvas/TargetScreen")]
        RectTransform targetScreen;
        
        // comics book
        int currentPageIndex = 0;
        /// <summary>
        /// Collects the press, drag and release positions of the Next touch; IsTouchedSlightly on
        /// release tells a tap apart from a drag.
        /// </summary>
        ComicsTouchJudge touchJudge = new ComicsTouchJudge();
        
        // comics camera
        Vector2 cameraDefaultSize;
        /// <summary>
        /// Captured once after the camera aspect is set; ResetComicsCamera restores this position
        /// and half of cameraDefaultSize.y before each page plays.
        /// </summary>
        Vector3 cameraDefaultPosition;
        
        // smart panel
        readonly string SmartPanelModePrefKey = "IsSmartPanelMode";
        readonly string LocalizeKeyToSmartPanel = "Text/Cutscene/EnableSmartPanelMode";
        readonly string LocalizeKeyToFullView = "Text/Cutscene/DisableSmartPanelMode";
        /// <summary>
        /// Passed to zoomable pages in PreparePlay and picks the change-view button text; toggled
        /// by the ChangeView handler.
        /// </summary>
        bool isSmartPanel = false;
        
        Action onStartComics;
        /// <summary>
        /// Stays null until onStartComics runs, and the skip dialog tests for that null to tell
        /// that the comics have not begun.
        /// </summary>
        Action onEndComics;

        /// <summary>
        /// Kept so OnUnregistering can cancel the image wait, which also stops StartStage from
        /// running after the module is gone.
        /// </summary>
        Chore loadingWebImages;

        EvtaRel.Duel.DuelParameter.DuelType currentDuelType;
        int stageID;

        StatusSelector loadingIconStatus;
        
        /// <summary>
        /// Blocks a second skip dialog once a skip has been confirmed.
        /// </summary>
        bool isSkipped = false;

        FSM<ComicsPageState> fsm = new FSM<ComicsPageState>();
        
        public override void OnRegistered()
        {
            // Buttons are hidden first so nothing can be pressed before Play finishes loading the
            // images.
            base.OnRegistered();

            ComicsWebImageHelper.ClearAll();
            HideUIButtons();
            
            InitializePages();
            InitializeLoadingIcon();

            InitializeClipping();

            InitializeSmartPanel();

            fsm.Setup(this, ComicsPageState.None);

            // Must run before InitializeTouchArea, which sizes the touch button from
            // cameraDefaultSize.
            InitializeComicsCameraViewSize();
            InitializeTouchArea();
        }

        public override void OnUnregistering()
        {
            if (loadingWebImages != null && !loadingWebImages.IsDone)
                loadingWebImages.Cancel();

            // Persisted as 1 or 0 so the next registration restores the same view mode.
            PlayerPrefs.SetInt(SmartPanelModePrefKey, isSmartPanel ? 1 : 0);
            PlayerPrefs.Save();
            
            fsm.Cleanup();
            
            base.OnUnregistering();
        }
        
        public override void Update()
        {
            // Runs the handler of the current state each frame; states with an Updating handler,
            // such as PreparePlaying, act while they stay current.
            fsm.Update();    
        }

        [FSM]
        void PreparePlaying(Updating e)
        {
            // StartPlayingCurrentPage switches to Playing, so this runs at most once per entry
            // into PreparePlaying.
            StartPlayingCurrentPage();
        }

        [FSM]
        void Playing(Updating e)
        {
        }

        [FSM]
        void PlayingEnd(BeginState e)
        {
            ComicsPage page = GetCurrentPage();
            // Reached when Next is pressed during Playing or WaitingCut; the page decides how to
            // advance within itself.
            page.OnNext();
        }

        [FSM]
        void WaitingCut(Updating e)
        {
        }

        [FSM]
        void Waiting(BeginState e)
        {
            // Pages that do not take a touch to advance also turn off the full-screen touch
            // button.
            if (!GetCurrentPage().UseTouchToNext)
                touchAreaButton.SetActive(false);

            if (IsLastPageNow())
            {
                // On the last page the skip button fades out over 0.2 seconds and is then
                // deactivated, since there is nothing left to skip.
                CanvasGroup skipComicsButtonCanvasGroup = skipComicsButton.GetOrAddComponent<CanvasGroup>();
                Tweener t = skipComicsButtonCanvasGroup.DOFade(0, 0.2f);
                t.OnComplete(() =>
                {
                    skipComicsButton.SetActive(false);
                });
            }
        }

        [FSM]
        void TouchBegin(Updating e)
        {
            if (!HasNextPage())
            {
                // No following page means the comic is over; switching to None stops any further
                // Next handling.
                onEndComics();
                fsm.SwitchTo(ComicsPageState.None);
                return;
            }

            if (IsTouchTrackingEnabled())
            {
                transitionModule.OnTouchBegin(GetCurrentPage(), GetNextPage());
                fsm.SwitchTo(ComicsPageState.TouchTracking);
            }
            else
            {
                fsm.SwitchTo(ComicsPageState.MoveToNextPage);
            }
        }
        
        [FSM]
        void TouchTracking(Updating e)
        {
            if (!IsTouchTrackingEnabled())
                return;

            // The transition module receives a callback that can force the TouchReleased state
            // while the finger is still down.
            transitionModule.OnTouchTracking(GetCurrentPage(), GetNextPage(), SendForceReleaseTouchSignalAction());
            touchJudge.RecordTouchTracking(GetTouchPosition());
        }

        Action SendForceReleaseTouchSignalAction()
        {
            return () => { fsm.SwitchTo(ComicsPageState.TouchReleased); };
        }
        
        [FSM]
        void TouchReleased(Updating e)
        {
            ComicsPage current = GetCurrentPage();
            if (current.UseTouchTracking)
            {
                ComicsPage next = GetNextPage();
                // The transition module reports through the callback whether the drag went far
                // enough: true goes to Transiting, false back to Waiting.
                transitionModule.OnTouchReleased(current, next, SendAllowedToTransitToNextPageSignalAction());
            }
            else
            {
                fsm.SwitchTo(ComicsPageState.MoveToNextPage);
            }
        }
        
        
        Action<bool> SendAllowedToTransitToNextPageSignalAction()
        {
            return (isGoodToGo) => { fsm.SwitchTo(isGoodToGo ? ComicsPageState.Transiting : ComicsPageState.Waiting); };
        }
        
        [FSM]
        void MoveToNextPage(BeginState e)
        {
            TransitToNextPage();
        }

        [FSM]
        void Transiting(Updating e)
        {
        }

        public void InitStageInfo(EvtaRel.Duel.DuelParameter.DuelType duelType_, int stageID_)
        {
            // Must be called before Play; a stageID of 0 makes StartStage and EndStage bypass the
            // story module.
            currentDuelType = duelType_;
            stageID = stageID_;
        }

        private IEnumerator LoadingWegImages(Action onComplete)
        {
            // If any of the four scene objects is missing the wait is skipped and onComplete runs
            // at once.
            if (touchAreaButton == null || skipComicsButton == null || changeViewButton == null || comicsBookGameObject == null)
            {
                onComplete?.Invoke();
                yield break;
            }

            touchAreaButton.SetActive(false);
            skipComicsButton.SetActive(false);
            changeViewButton.SetActive(false);

            if (loadingIconStatus != null)
            {
                loadingIconStatus.gameObject.SetActive(true);
                loadingIconStatus.Set("Show");
            }

            // The true argument includes inactive children, so helpers on hidden pages are loaded
            // as well.
            var imageHelperArray = comicsBookGameObject.GetComponentsInChildren<ComicsWebImageHelper>(true);

            foreach (var imageHelper in imageHelperArray)
                imageHelper.StartLoadingImage();

            // Polls every 0.1 seconds; a destroyed helper counts as finished, and the loop exits
            // only when no helper reports IsLoading.
            while (true)
            {
                bool isLoading = false;
                foreach (var imageHelper in imageHelperArray)
                {
                    if (imageHelper != null && imageHelper.IsLoading)
                    {
                        isLoading = true;
                        break;
                    }
                }

                if (isLoading)
                {
                    yield return WaitFor.Seconds(0.1f);
                    continue;
                }

                if (loadingIconStatus != null)
                {
                    loadingIconStatus.gameObject.SetActive(true);
                    // The icon is kept active and told to play its Hide status rather than being
                    // deactivated directly.
                    loadingIconStatus.Set("Hide");
                }
                
                if (touchAreaButton != null)
                    touchAreaButton.SetActive(true);

                if (skipComicsButton != null)
                    skipComicsButton.SetActive(true);

                if (changeViewButton != null)
                    changeViewButton.SetActive(true);

                onComplete?.Invoke();
                yield break;
            }
        }
        
        public void Play(Action onEndComics_)
        {
            // Only builds the start callback here; onEndComics is created when the comics really
            // start, wrapping the caller's callback in EndStage.
            onStartComics = () =>
            {
                this.onEndComics = () => { EndStage(onEndComics_); };
                fsm.SwitchTo(ComicsPageState.PreparePlaying);
            };
            
            // StartStage runs when every image has loaded, and it in turn calls onStartComics.
            loadingWebImages = Chore.Execute(LoadingWegImages(StartStage));
        }

        public void HideUIButtons()
        {
            touchAreaButton.SetActive(false);
            skipComicsButton.SetActive(false);
            changeViewButton.SetActive(false);
        }

        public ComicsPage GetCurrentPage()
        {
            // GetPage returns null for an index out of range, so callers must handle null near the
            // ends of the book.
            return GetPage(currentPageIndex);
        }

        public ComicsPage GetNextPage()
        {
            return GetPage(currentPageIndex + 1);
        }

        void StartStage()
        {
            // Tutorials and stage 0 start at once without registering a story stage.
            if (JoinBattleLineModule.IsTutorial || stageID == 0)
            {
                onStartComics();
                return;
            }

            var deckModule = GameSystem.FindModule<DeckModule>();
            // onStartComics is passed as the success callback, so the comics only begin once the
            // story module reports success; the second callback does nothing.
            storyModule.Start(currentDuelType, StageDifficulty.Normal, stageID, deckModule.CurrentDeckIndex, onStartComics, () =>
            {
            });
        }

        void EndStage(Action onEndAction_)
        {
            if (JoinBattleLineModule.IsTutorial || stageID == 0)
            {
                onEndAction_();
                return;
            }

            // Records the finish with a record built from null and three false flags, then runs
            // the caller's end action on success.
            storyModule.Finish(
                currentDuelType,
                StageDifficulty.Normal, 
                stageID, 
                ZenviRen.DuelScene.DuelEx.CreateFinishRecord(null),
                new List<bool>() { false, false, false }, 
                () => { onEndAction_(); }, 
                () =>
                {
                });
        }

        void InitializePages()
        {
            // Pages are added in hierarchy order, which sets their playing order; each is
            // initialised and hidden until played.
            foreach (ComicsPage page in comicsBookGameObject.GetComponentsInChildren<ComicsPage>())
            {
                page.Initialize();
                page.SetActive(false);
                pages.Add(page);
            }
        }

        void InitializeComicsCameraViewSize()
        {
            // Fits the game screen aspect around targetScreen; the camera aspect then equals the
            // game view aspect.
            cameraDefaultSize = CameraViewSize(targetScreen.sizeDelta);
            comicsCamera.aspect = cameraDefaultSize.x / cameraDefaultSize.y;

            cameraDefaultPosition = comicsCamera.transform.position;
        }

        Vector2 CameraViewSize(Vector2 targetScreenSize)
        {
            // Example with a 1920x1080 game view (aspect about 1.78): a 1000x1000 target has
            // aspect 1, which is smaller, so the size becomes about 1778x1000; a 1920x800 target
            // (aspect 2.4) becomes 1920x1080.
            if (targetScreenSize.x / targetScreenSize.y < GameScreenAspect())
            {
                // Width is expanded
                return WidthExpandedSizeOverAspectRatio(targetScreenSize, GameScreenAspect());
            }
            
            // Height is expanded
            return HeightExpandedSizeOverAspectRatio(targetScreenSize, GameScreenAspect());
        }

        Vector2 WidthExpandedSizeOverAspectRatio(Vector2 size, float aspectRatio)
        {
            return new Vector2(size.y * aspectRatio, size.y);
        }
        
        Vector2 HeightExpandedSizeOverAspectRatio(Vector2 size, float aspectRatio)
        {
            return new Vector2(size.x, size.x / aspectRatio);
        }
        
        float GameScreenAspect()
        {
            Vector2 gameViewSize = ScreenEx.GetMainGameViewSize();
            return (float)gameViewSize.x / gameViewSize.y;
        }
        
        void InitializeTouchArea()
        {
            // The touch button covers the camera view area at targetScreen's position;
            // targetScreen is then hidden because it only serves as a layout reference.
            SetScreenTouchAreaSize(targetScreen.position, new Vector2(cameraDefaultSize.x, cameraDefaultSize.y));
            targetScreen.SetActive(false);
        }

        private void SetScreenTouchAreaSize(Vector3 position, Vector2 size)
        {
            RectTransform rectTransform = touchAreaButton.GetComponent<RectTransform>();
            Debug.Assert(rectTransform != null);
            rectTransform.sizeDelta = size;
            rectTransform.position = position;
        }

        void InitializeLoadingIcon()
        {
            if (loadingIconStatus == null)
            {
                // Loaded only when no icon exists yet; if the prefab cannot be loaded the icon
                // stays null and the loading code skips it.
                var iconPrefab = IxmeZa.BundleResources.Load<StatusSelector>("Prefabs/UI/LoadingIcon");
                if (iconPrefab != null)
                {
                    loadingIconStatus = GameObject.Instantiate<StatusSelector>(iconPrefab, comicsBookGameObject.transform);
                    loadingIconStatus.SetActive(false);
                }
            }
        }

        void InitializeClipping()
        {
            // An Image with a Mask clips the pages to the comic root's rectangle; showMaskGraphic
            // false keeps the image from being drawn, and raycastTarget false keeps it from
            // blocking touches.
            comicsBookGameObjectImageComponent = comicsBookGameObject.GetOrAddComponent<Image>();
            comicsBookGameObjectImageComponent.raycastTarget = false;
            
            comicsBookGameObjectMaskComponent = comicsBookGameObject.GetOrAddComponent<Mask>();
            comicsBookGameObjectMaskComponent.showMaskGraphic = false;
        }
        
        void InitializeSmartPanel()
        {
            // Any stored value above 0 means smart panel mode; with no stored value it defaults to
            // full view.
            isSmartPanel = PlayerPrefs.GetInt(SmartPanelModePrefKey, 0) > 0;
            SetSmartPanelButtonAsLocalizedText();
        }

        void SetSmartPanelButtonAsLocalizedText()
        {
            // The button names the mode it would switch to, not the current one.
            TextTranslatorEx.SetTextTranslator(changeViewButtonText, (!isSmartPanel) ? LocalizeKeyToSmartPanel : LocalizeKeyToFullView);
        }
        
        ComicsPage GetPage(int pageIndex)
        {
            if (IsValidPageIndex(pageIndex))
                return pages[pageIndex];

            return null;
        }
        
        bool IsValidPageIndex(int index) => index >= 0 && index < pages.Count;
        /// <summary>
        /// Also true for an empty list, where pages.Count - 1 is -1.
        /// </summary>
        bool IsLastPageNow() => currentPageIndex >= pages.Count - 1;
        bool HasNextPage() => null != GetNextPage();
        bool IsTouchTrackingEnabled()
        {
            ComicsPage page = GetCurrentPage();
            return page != null && page.UseTouchTracking;
        }
        
        void ToNextPage()
        {
            currentPageIndex++;
        }

        void ResetPageState(ComicsPage page)
        {
            // Pages that show UI get the skip button, plus the change-view button only when
            // zoomable; only those zoomable pages receive the smart panel mode.
            if(page.IsShowUI)
            {
                if (page.IsZoomable)
                {
                    changeViewButton.SetActive(true);
                    page.PreparePlay(isSmartPanel);
                }
                else
                {
                    changeViewButton.SetActive(false);
                }

                skipComicsButton.SetActive(true);
                return;
            }

            changeViewButton.SetActive(false);
            skipComicsButton.SetActive(false);
        }

        void ResetComicsCamera()
        {
            // With the 1778x1000 example view, the orthographic size becomes 500, half the default
            // height.
            comicsCamera.orthographicSize = cameraDefaultSize.y * 0.5f;
            comicsCamera.transform.position = cameraDefaultPosition;
        }

        void TransitToNextPage()
        {
            ComicsPage nextPage = GetNextPage();
            if (nextPage == null)
            {
                // With no next page the touch button is turned back on so the end can still be
                // reached by touch.
                touchAreaButton.SetActive(true);
                return;
            }
            
            Action onComplete = () =>
            {
                // The index advances only after the transition completes; landing on the last
                // index ends the comic rather than playing that page.
                ToNextPage();
                
                if (IsLastPageNow())
                {
                    onEndComics();
                    return;
                }
                
                fsm.SwitchTo(ComicsPageState.PreparePlaying);                
            };

            StartTransition(nextPage, onComplete);
        }

        void StartTransition(ComicsPage nextPage, Action onCompleteAction)
        {
            ComicsPage page = GetCurrentPage();
            if (page != null)
            {
                // Entering Transiting makes Next presses fall to the default case, so they are
                // ignored until the transition calls back.
                fsm.SwitchTo(ComicsPageState.Transiting);
                transitionModule.Transit(page, nextPage, onCompleteAction);
            }
            else
            {
                // With no current page the completion runs at once, without a transition.
                onCompleteAction();
            }
        }
        
        void StartPlayingCurrentPage()
        {
            ResetComicsCamera();
            ComicsPage page = GetCurrentPage();
            ResetPageState(page);
            PlayPage(page);
        }
        
        void PlayPage(ComicsPage page)
        {
            page.SetActive(true);
            // Switched before page.Play so that a page finishing immediately can still move the
            // state to Waiting or WaitingCut afterwards.
            fsm.SwitchTo(ComicsPageState.Playing);
            page.Play(() =>
            {
                fsm.SwitchTo(ComicsPageState.Waiting);
            }, () =>
            {
                fsm.SwitchTo(ComicsPageState.WaitingCut);
            });
        }

        void Pause()
        {
            ComicsPage page = GetPage(currentPageIndex);
            if (page != null && page.IsPlaying)
            {
                page.Pause();
            }
        }

        void Resume()
        {
            ComicsPage page = GetPage(currentPageIndex);
            if (page != null)
            {
                if (page.IsPlaying)
                {
                    page.Resume();
                }
            }
        }

        Vector2 GetTouchPosition()
        {
            if (Input.touchCount <= 0)
            {
                // Without an active touch the position is zero, so the touch judge then records
                // the origin.
                return Vector2.zero;
            }
            
            Touch touch = Input.GetTouch(0);
            return touch.position;
        }

        [Handler("Next")]
        void OnHandleNextButton(MVUIInputModule.MVUIDown msg)
        {
            // The press is recorded in every state, even when it causes no state change.
            touchJudge.RecordTouch(GetTouchPosition());

            bool isNextLog = true;
            var state_ = fsm.CurrentState;
            switch (state_)
            {
                case ComicsPageState.Waiting:
                    fsm.SwitchTo(ComicsPageState.TouchBegin);
                    break;
                case ComicsPageState.Playing:    // 컷씬 도중에 터치해서 조작하는 경우
                case ComicsPageState.WaitingCut: // 컷씬 도중에 터치 대기중인 경우
                    fsm.SwitchTo(ComicsPageState.PlayingEnd);
                    break;
                case ComicsPageState.TouchReleased:
                    fsm.SwitchTo(ComicsPageState.TouchTracking);
                    break;
                default:
                    isNextLog = false;
                    break;
            }

            // The click sound plays only for a press that changed state while on the last page.
            if (isNextLog && IsLastPageNow())   // 마지막 컷씬에서 터치함
                SoundModule.PlayUISound(UISound.Click);
        }

        [Handler("Next")]
        void OnHandleNextButton(MVUIInputModule.MVUIUp msg)
        {
            touchJudge.RecordTouchRelease(GetTouchPosition());

            // The release only matters while the finger was being tracked; a slight movement
            // counts as a tap and moves on directly.
            if (fsm.CurrentState != ComicsPageState.TouchTracking)
                return;

            if (touchJudge.IsTouchedSlightly())
                fsm.SwitchTo(ComicsPageState.MoveToNextPage);
            else
                fsm.SwitchTo(ComicsPageState.TouchReleased);
        }

        [Handler("ChangeView")]
        void OnHandleChangeViewButton(MVUIInputModule.MVUIClick msg)
        {
            // Because && binds tighter than ||, Playing qualifies only outside smart panel mode,
            // while Waiting and WaitingCut always do.
            if (fsm.CurrentState == ComicsPageState.Playing && isSmartPanel == false || fsm.CurrentState == ComicsPageState.Waiting || fsm.CurrentState == ComicsPageState.WaitingCut)
            {
                SoundModule.PlayUISound(UISound.Click, changeViewButton.gameObject);
                
                SwapSmartPanel();
                // Returning to PreparePlaying restarts the current page from a reset camera in the
                // new view mode.
                fsm.SwitchTo(ComicsPageState.PreparePlaying);
            }
        }

        void SwapSmartPanel()
        {
            isSmartPanel = !isSmartPanel;
            SetSmartPanelButtonAsLocalizedText();
        }

        [Handler("AskSkipComics")]
        public void OnAskSkipComicsButton(MVUIInputModule.MVUIClick msg)
        {
            if (isSkipped)
                return;

            // The current page is paused while the dialog is open and resumed on cancel.
            Pause();

            ModalModule.OpenDialogueMessage openDialogueMessage = new ModalModule.OpenDialogueMessage();
            openDialogueMessage.Description = LocalizationDataRepository.TranslateText("Text/Comics/Popup/Comment/AskSkip");
            openDialogueMessage.ConfirmText = LocalizationDataRepository.TranslateText("Text/Button/Confirm");
            openDialogueMessage.CancelText = LocalizationDataRepository.TranslateText("Text/Button/Cancel");

            openDialogueMessage.OnConfirmAction = () =>
            {
                isSkipped = true;

                // The dialog can outlive this module; if another instance is now registered the
                // callback does nothing.
                if (GameSystem.FindModule<ComicsBookModule>() != this)
                    return;

                // The comics have not started yet, so the skip request is dropped and may be made again.
                if (onEndComics == null)
                {
                    isSkipped = false;
                    return;
                }

                // Example with 5 pages and currentPageIndex 1: if page 3 has IsStopSkip, the index
                // becomes 2 and the move lands on page 3; if none stop, the index becomes 3 and
                // the move to page 4, the last, ends the comic.
                for (int i = currentPageIndex + 1; i < pages.Count; i++)
                {
                    if (pages[i].IsStopSkip || i == pages.Count - 1)
                    {
                        currentPageIndex = i - 1;

                        // During a transition a new move is not started; the pending completion
                        // moves on from the index set above.
                        if (fsm.CurrentState != ComicsPageState.Transiting)
                        {
                            fsm.SwitchTo(ComicsPageState.MoveToNextPage);
                        }

                        return;
                    }
                }

                // Runs only when no later page exists, as when the current page is already the
                // last.
                onEndComics?.Invoke();
            };

            openDialogueMessage.OnCancelAction = () =>
            {
                if (GameSystem.FindModule<ComicsBookModule>() != this)
                    return;

                Resume();
            };

            openDialogueMessage.Dispatch(null);
        }

        // 강제 턴 넘김
        [Handler("MoveToNextPage")]
        void OnHandle(OnGraphStartMessage msg)
        {
            // Forces a page move from any state, without checking for touches or transitions.
            fsm.SwitchTo(ComicsPageState.MoveToNextPage);
        }
    }
}
