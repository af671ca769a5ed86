using System;

using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.Presentation;
using ZenviRen.CommonTools;



namespace ZenviRen.Cutscene
{
    /// <summary>
    /// 2019-6-2
    /// 일반 컷씬(ComicsModule)에서 컷씬 전환 담당.
    /// ComicsModule(컷씬 전용 진행 모듈)에 의해서 OnTouchBegin(), OnTouchTracking(),
    /// OnTouchReleased() 또는 Transit()이 호출 된다.
    /// OnTouchBegin/Tracking/Released()는 Page를 연결하는 Transition Type에 따라서 같은 레이아웃을
    /// 사용하는 다른 Page 로 전환하는 기능을 담당한다.
    /// Transit()은 Page가 달라지는 경우에 사용 되며,
    /// Transition Type 을 기준으로 분기되어 BeginTransitionEffect()(애니메이트) 또는 NoneTransit()(애니메이션없이)를 호출한다.
    /// -알림-
    /// ShaderTransit() 평션은 개발 되어 있진 않다.
    /// </summary>

    public class ComicsTransitionModule : Module
    {
        [Melvezo.SceneObject("ComicsCanvas/ComicsBook/Transition/CaptureCamera")]
        private Camera captureCamera;
        [Melvezo.SceneObject("ComicsCanvas/ComicsBook/Transition/PrevRT")]
        private RawImage prevRT;
        [Melvezo.SceneObject("ComicsCanvas/ComicsBook/Transition/NextRT")]
        private RawImage nextRT;
        // The transition object, parent of PrevRT, NextRT and CaptureCamera; shown only while a transition runs.
        [Melvezo.SceneObject("ComicsCanvas/ComicsBook/Transition")]
        private GameObject gameObject;



        /// <summary>
        /// 2019-8-26
        /// 등록 시 초기 설정.
        /// </summary>
        override public void OnRegistered()
        {
            // RawImage Canvas의 부모(ComicsBook) RectTransform.
            var parent = GameObjectEx.Find<RectTransform>(Root.ComicsBook.FullName);

            // Both render textures take the ComicsBook size truncated to whole pixels, so a 1080.6
            // x 1920.4 parent gives 1080 x 1920 textures.
            prevRT.texture = new RenderTexture((int)parent.sizeDelta.x, (int)parent.sizeDelta.y, 24); // depth를 24 또는 32로 설정해 주지 않으면 카메라의 배경색이 Alpha가 반전(0으로)되서 지정된다.
            nextRT.rectTransform.sizeDelta = parent.sizeDelta;
            nextRT.texture = new RenderTexture((int)parent.sizeDelta.x, (int)parent.sizeDelta.y, 24);
            // The module stays hidden until a touch or Transit shows it.
            gameObject.SetActive(false);

            // An orthographic size of half the height makes the camera cover exactly the parent
            // height in units, e.g. 1920 tall gives size 960, so one unit maps to one texture
            // pixel.
            captureCamera.aspect = parent.sizeDelta.x / parent.sizeDelta.y;
            captureCamera.orthographicSize = parent.sizeDelta.y / 2;
            prevRT.rectTransform.sizeDelta = parent.sizeDelta;
        }



        /// <summary>
        /// 2020-02-17
        /// 등록 해제 시 사용한 렌더 텍스쳐 리소스 반환.
        /// </summary>
        override public void OnUnregistering()
        {
            // The textures are created in OnRegistered, so both casts normally succeed; the null
            // checks cover a texture replaced by another type.
            RenderTexture prevTexture = prevRT.texture as RenderTexture;
            RenderTexture nextTexture = nextRT.texture as RenderTexture;

            if (prevTexture != null) prevTexture.Release();
            if (nextTexture != null) nextTexture.Release();
        }

        

        /// <summary>
        /// 2019-8-22
        /// 전환 효과용 Image Capture (Prev, Next 버튼 터치 또는 슬라이딩 장표에 사용 하기 전 Image의 원격 전처리용)
        /// </summary>
        /// <param name="prevPage"> Current page </param>
        /// <param name="nextPage"> Next page </param>
        private void CaptureRTsForTransitionEffect(ComicsPage prevPage, ComicsPage nextPage)
        {
            // 1. 화상 캡쳐로 인해 prevRT, nextRT가 randering 되지 않게 비활성화 한다.
            prevRT.gameObject.SetActive(false);
            // Both images are hidden first, otherwise the capture camera would also record the old
            // capture images over the current page.
            nextRT.gameObject.SetActive(false);

            // 2. 현재 페이지(ComicsRoot) 화상 캡쳐
            CameraTool.CaptureSceneScreen(prevRT, captureCamera);

            // 3. 다음 페이지(nextPage)가 비활성되어 있으면 활성화하고, 다음 페이지를 RT에 캡쳐
            nextPage.gameObject.SetActive(true);
            // The next page must be active only for the moment of capture; it is hidden again so
            // it shows only after the transition finishes.
            CameraTool.CaptureSceneScreen(nextRT, captureCamera);

            // 4. 캡쳐를 위해 활성화한 다음 페이지(nextPage)를 다시 비활성화 한다.
            nextPage.gameObject.SetActive(false);
        }



        /// <summary>
        /// 2019-9-30
        /// modal(ComicsCanvas/ComicsBook)에서 prevRT 와 nextRTT 출력(set activ 설정)
        /// </summary>
        private void ShowTransitionEffectObject()
        {
            prevRT.SetActive(true);
            nextRT.SetActive(true);
            
            gameObject.SetActive(true);
        }



        /// <summary>
        /// 2019-09-30
        /// modal(ComicsCanvas/ComicsBook)에서 prevRT 와 nextRTT 숨김(set activ 설정)
        /// </summary>
        private void HideTransitionEffectObject()
        {
            prevRT.SetActive(false);
            nextRT.SetActive(false);

            gameObject.SetActive(false);
        }



        /// <summary>
        /// (Tip) 
        /// OnTouchBegin(), OnTouchTracking(), OnTouchReleased() 는 같은 레이아웃의 Page간 전환의 경우 호출된다.
        /// </summary>
        
        /// <summary>
        /// 2019-8-25
        /// 터지 시작(Began) 좌표를 시작으로 전환 효과(touch touch에 반응하는 전환 효과, 없는 경우 null) Coroutine 호출
        /// </summary>
        /// <param name="prevPage"> Current page </param>
        /// <param name="nextPage"> Next page </param>
        public void OnTouchBegin(ComicsPage prevPage, ComicsPage nextPage)
        {
            // Pages with no transition type have no gesture effect, so touch input is ignored
            // here.
            if (nextPage.TransitionType == Transition.EffectType.None) return;

            var effectData = Singleton<Transition>.Single.GetData(nextPage.TransitionType);
            if(effectData.OnTouchBegin != null)
            {
                ResetPrevNextRTColorAndMaterial(effectData);
                // Colors and materials are reset before capturing so images left from an earlier
                // effect do not carry its tint into this one.
                CaptureRTsForTransitionEffect(prevPage, nextPage); // 전환 효과 시작 전 RT 촬영 후, 한번도 출력 되지 않은 nextPage 를 비활성 한다.
                ShowTransitionEffectObject(); // 전환 효과용 화면 출력을 활성화 한다.

                // With no touch active the position falls back to (0,0).
                Vector2 touchPos = GetTouchPosition();
                effectData.OnTouchBegin(prevRT, nextRT, touchPos);
            }
        }



        /// <summary>
        /// 2019-8-25
        /// 전환 효과 진행(slide, swipe, pinch등 touch에 반응하는 전환 효과, 없는 경우 null) Coroutine 호출
        /// </summary>
        /// <param name="prevPage"> Current page </param>
        /// <param name="nextPage"> Next page </param>
        public void OnTouchTracking(ComicsPage prevPage, ComicsPage nextPage, Action sendForceReleaseTouchSignal)
        {
            if(nextPage.TransitionType == Transition.EffectType.None) return;

            var effectData = Singleton<Transition>.Single.GetData(nextPage.TransitionType);
            if(effectData.OnTouchTracking != null)
            {
                Vector2 touchPos = GetTouchPosition();

                effectData.OnTouchTracking(prevRT, nextRT, touchPos, sendForceReleaseTouchSignal);
            }
        }



        /// <summary>
        /// 2019-8-25
        /// 터치를 해제(Ended view)에 의해서 전환 효과(touch release에 의해서 전환을 판단하는  전환 효과, 없는 경우 null) Coroutine 호출
        /// </summary>
        /// <param name="prevPage"> Current page </param>
        /// <param name="nextPage"> Next page </param>
        public void OnTouchReleased(ComicsPage prevPage, ComicsPage nextPage, Action<bool> sendAllowedToTransitToNextPageSignal)
        {
            if(nextPage.TransitionType == Transition.EffectType.None) return;

            var effectData = Singleton<Transition>.Single.GetData(nextPage.TransitionType);
            if(effectData.OnTouchReleased != null)
            {
                Action<bool> restoreSignal = (signal) =>
                                             {
                                                 if(signal == false)
                                                     HideTransitionEffectObject();
                                             };
                // The two delegates are combined so the caller's signal runs first, then
                // restoreSignal hides the capture images when the transition was refused. On true
                // they stay visible for the page change that follows.
                effectData.OnTouchReleased(prevRT, nextRT, sendAllowedToTransitToNextPageSignal + restoreSignal);
            }
            else
                sendAllowedToTransitToNextPageSignal(true);
        }



        private Vector2 GetTouchPosition()
        {
            Vector2 touchPosition = Vector2.zero;

            // Only the first touch is read; multi-touch beyond it is ignored.
            if(Input.touchCount > 0)
            {
                var touch = Input.GetTouch(0);
                touchPosition = touch.position;
            }

            return touchPosition;
        }



        /// <summary>
        /// 2019-7-23
        /// 전환 타입에 따라 NoneTransit()(애니메이션 없이 전환) 또는 BeginTransitionEffect()(전환 효과) 호출
        /// </summary>
        /// <param name="prevPage"></param>
        /// <param name="nextPage"></param>
        /// <param name="onComplete"></param>
        public void Transit(ComicsPage prevPage, ComicsPage nextPage, Action onComplete)
        {
            // The module is shown before branching because both paths end by hiding it again.
            gameObject.SetActive(true);

            if (nextPage.TransitionType == Transition.EffectType.None)
            {
                NoneTransit(prevPage, nextPage, onComplete);
                return;
            }

            // The capture images are hidden before the effect so SequentialTransit and
            // CrossTransit capture the current page without stale images on top.
            prevRT.SetActive(false);
            nextRT.SetActive(false);

            var effectData = Singleton<Transition>.Single.GetData(nextPage.TransitionType);
            ResetPrevNextRTColorAndMaterial(effectData);
            
            BeginTransitionEffect(effectData, prevPage, nextPage, onComplete);
        }



        private void BeginTransitionEffect(Transition.EffectData effectData, ComicsPage prevPage, ComicsPage nextPage, Action onComplete)
        {
            switch (effectData.Timing)
            {
                case Transition.TimingType.Sequential:
                    SequentialTransit(effectData, prevPage, nextPage, onComplete);
                    break;
                case Transition.TimingType.Cross:
                    CrossTransit(effectData, prevPage, nextPage, onComplete);
                    break;
                // An unknown timing type starts nothing, so onComplete is never called.
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Page turn 없이 곧 바로 다음 페이지로 전환
        /// </summary>
        /// <param name="prevPage"></param>
        /// <param name="nextPage"></param>
        /// <param name="onComplete"></param>
        private void NoneTransit(ComicsPage prevPage, ComicsPage nextPage, Action onComplete)
        {
            prevPage.SetActive(false);
            nextPage.SetActive(true);
            gameObject.SetActive(false);
            onComplete();
        }


        private void SequentialTransit(Transition.EffectData effectData, ComicsPage prevPage, ComicsPage nextPage, Action onComplete)
        {
            // beginTransitOut is assigned null first because it is declared in the same statement
            // as the lambdas that use it.
            Action beginTransitOut = null, endTransitOut, beginChangePage;

            endTransitOut = () =>
            {
                gameObject.SetActive(false);
                onComplete();
            };
            // The page swap happens only after the in-effect finishes: the current page is hidden
            // behind its capture, then the next page is revealed and nextRT plays the out-effect
            // over it.
            beginTransitOut = () =>
            {
                prevPage.SetActive(false);
                nextPage.SetActive(true);
                prevRT.SetActive(false);
                nextRT.SetActive(true);

                if (effectData.BeginTransitOut != null) effectData.BeginTransitOut(nextRT, endTransitOut);
                else endTransitOut();
            };
            beginChangePage = () =>
            {
                beginTransitOut();
            };

            // Only the current page is captured here; nextRT is shown during the out-effect with
            // whatever it last held.
            Action capture = () =>
            {
                CameraTool.CaptureSceneScreen(prevRT, captureCamera);
                prevRT.SetActive(true);
                if (effectData.BeginTransitIn != null) effectData.BeginTransitIn(prevRT, beginChangePage);
                else beginChangePage();
            };

            capture();
        }

        private void CrossTransit(Transition.EffectData effectData, ComicsPage prevPage, ComicsPage nextPage, Action onComplete)
        {
            Action endTransit = () =>
            {
                prevPage.SetActive(false);
                gameObject.SetActive(false);

                // The sibling order is swapped back at the end so the next transition starts from
                // the normal order.
                if(effectData.InversePrevNextOrder) SwapPrevNextRTRenderOrder();

                onComplete();
            };
            Action beginTransitIn = () =>
            {
                CameraTool.CaptureSceneScreen(prevRT, captureCamera);

                // The next page is activated before its capture and left active, since it becomes
                // the shown page; only prevPage is hidden in endTransit.
                nextPage.SetActive(true);
                CameraTool.CaptureSceneScreen(nextRT, captureCamera);
                prevRT.SetActive(true);
                nextRT.SetActive(true);

                // Swapping sibling order puts prevRT on top instead of nextRT, so the effect
                // reveals the other image.
                if(effectData.InversePrevNextOrder) SwapPrevNextRTRenderOrder();

                // The third argument is null and the delay is 0, so the effect starts at once.
                if (effectData.BeginTransit != null) effectData.BeginTransit(prevRT, nextRT, null, endTransit, 0f);
                else endTransit();
            };

            beginTransitIn();
        }

        private void ShaderTransit()
        {
        }
        


        /// <summary>
        /// 2019-9.3
        /// PrevRT와 NextRT의 화면 출력 순서를 바꾼다.
        /// 이로 인해서, 전환 효과시 이전 또는 다음 이미지로 전환이 보여지는게 결정된다.
        /// PrevRT는 첫번째 렌더링된 화면에 다음 화면 이미지가 출력되고,
        /// NextRT는 두번째 같은 위치에 출력되므로, 전환 효과로 이전 이미지로 전환이 보여진다.
        /// </summary>
        private void SwapPrevNextRTRenderOrder()
        {
            // The sibling indices are exchanged through a saved copy, because after the first
            // SetSiblingIndex the other image's index may already have shifted.
            var prevIndex = prevRT.transform.GetSiblingIndex();
            prevRT.transform.SetSiblingIndex(nextRT.transform.GetSiblingIndex());
            nextRT.transform.SetSiblingIndex(prevIndex);
        }



        /// <summary>
        /// 2019-11-7
        /// 이전 장표와 다음 장표의 전환 효과를 처리하는 렌더 캡쳐 RawImage(prevRT, nextRT)의 material,
        /// Color를 해당 page(Hidden, Front, Back)의 지정된 값으로 초기화한다.
        /// </summary>
        /// <param name="effectData">cur(초기)page의 PageTransitionType(Scanning, Bounce, Flip, Given circle) 이다.</param>
        private void ResetPrevNextRTColorAndMaterial(Transition.EffectData effectData)
        {
            nextRT.color = effectData.NextImageInitColor;
            prevRT.color = effectData.PrevImageInitColor;

            nextRT.material = effectData.NextImageMaterial;
            prevRT.material = effectData.PrevImageMaterial;
        }

        
    }
    
}
