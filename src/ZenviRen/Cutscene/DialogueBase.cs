/*
 * Runs the on-screen side of a cutscene dialogue over the duel scene: a dimmed copy of the
 * battlefield background, color fades, slotted character boxes, narration boxes, speech bubbles,
 * effects, timelines, sounds and on-screen text. Most timed actions raise CutsceneController's
 * playing-shot count when they start and schedule the matching decrease through a delayed call or
 * a tween's completion, then register that tween with the tween keeper. Character boxes live in
 * two structures that must stay in step: the characterBoxes array indexed by slot and boxIndexMap
 * from a character key to its slot. Initialize must run before the other calls, because it creates
 * the dim image, the fade image and the camera root they use. Camera-driven effects and timelines
 * are spawned under that separate root and drawn back into this object through a "TimelineScreen"
 * RawImage.
 */
using static ZenviRen.Data.DB;
using DB = ZenviRen.Data.DB;
using EvtaRel;
using EvtaRel.Duel;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using IxmeZa;
using UnityEngine.SceneManagement;
using ZenviRen.UI;
using Melvezo;
using TMPro;
using static ZenviRen.Cutscene.Take.Show;
using ZenviRen.Cutscene.Take;
using ZenviRen.CommonTools;
using DarkTonic.MasterAudio;
using ZenviRen.DuelScene;
using ZenviRen.Localization;
using Leader = ZenviRen.DuelScene.Leader;
using Slot = ZenviRen.DuelScene.Slot;

namespace ZenviRen.Cutscene
{
    public abstract partial class DialogueBase : MonoBehaviour
    {
        /// <summary>
        /// Number of character box slots; the loops over characterBoxes use it, so valid slot
        /// indices run from 0 to 3.
        /// </summary>
        public static readonly int NUM_CHARACTER_BOXES = 4;
        public static readonly int NUM_NARRATION_BOXES = 3;


        //
        // 데이터
        //

        /// <summary>
        /// 시네마틱 스킵시 Fade out 여부
        /// </summary>
        public bool FadeOutWhenSkipped { get; protected set; }

        /// <summary>
        /// Registers this object with GameSystem as soon as the component wakes; OnDestroy undoes
        /// it.
        /// </summary>
        private void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        /// <summary>
        /// Unregisters only while GameSystem is still initialized. The camera root is destroyed by
        /// hand because Initialize parents it under the scene root rather than under this object,
        /// so destroying this object does not take it along.
        /// </summary>
        private void OnDestroy()
        {
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }

            if (timelineWithCameraRoot != null)
                Destroy(timelineWithCameraRoot.gameObject);

            timelineWithCameraRoot = null;
        }

        /// <summary>
        /// Builds the child objects the other methods depend on, in this order: the dim background,
        /// this object's own full-stretch RectTransform, the fade overlay and the camera root. The
        /// background child is added before the Fade child, so the fade is the later sibling and
        /// draws on top of the dim.
        /// </summary>
        protected void Initialize()
        {
            //
            // 배경 초기화
            //
            {
                // The dim layer stretches to fill the parent: anchors 0..1 with zero offsets.
                dimmedBackgroundImage = gameObject.AddChild("Background");
                var backgroundRectTransform = dimmedBackgroundImage.GetOrAddComponent<RectTransform>();
                backgroundRectTransform.localPosition = Vector3.zero;
                backgroundRectTransform.localRotation = Quaternion.identity;
                backgroundRectTransform.localScale = Vector3.one;
                backgroundRectTransform.anchorMin = Vector2.zero;
                backgroundRectTransform.anchorMax = Vector2.one;
                backgroundRectTransform.offsetMin = Vector2.zero;
                backgroundRectTransform.offsetMax = Vector2.zero;

                // 노치 지원
                NotchSupport notchSupport = transform.GetComponentInParent<NotchSupport>();

                // With notch support on, the offsets are pushed outward so the dim also covers the
                // notch margins. For example, MarginRight 40, MarginBottom 10 and MarginRatio 0.5
                // give offsetMin (-20, -5).
                if (NotchSupport.Enabled)
                {
                    if (notchSupport != null)
                    {
                        backgroundRectTransform.offsetMin = -new Vector2(notchSupport.MarginRight, notchSupport.MarginBottom) * notchSupport.MarginRatio;
                        backgroundRectTransform.offsetMax = new Vector2(notchSupport.MarginLeft, notchSupport.MarginTop) * notchSupport.MarginRatio;
                    }
                }

                // 배경 이미지
                dimmedBackgroundImage.AddComponent<RawImage>();

                // 흑백 및 색상 커브 적용 셰이더
                UIEffect grayscaleEffect = dimmedBackgroundImage.AddComponent<UIEffect>();
                // The grayscale ramp takes the image's gray levels and maps them along a two-key
                // gradient: the first key color at time 0, the second at time 1. Both alpha keys
                // are 1, so the ramp itself adds no transparency.
                grayscaleEffect.BlendMode = EvtaRel.Data.BlendMode.Default;
                grayscaleEffect.UseGrayscale = true;

                grayscaleEffect.GrayscaleRamp = new Gradient();
                GradientColorKey[] colorKeys = new GradientColorKey[2];
                ColorUtility.TryParseHtmlString("#0c1018", out colorKeys[0].color);
                colorKeys[0].time = 0.0f;
                ColorUtility.TryParseHtmlString("#2a5b6b", out colorKeys[1].color);
                colorKeys[1].time = 1.0f;

                GradientAlphaKey[] alphaKeys = new GradientAlphaKey[2];
                alphaKeys[0].alpha = 1.0f;
                alphaKeys[0].time = 0.0f;
                alphaKeys[1].alpha = 1.0f;
                alphaKeys[1].time = 1.0f;

                grayscaleEffect.GrayscaleRamp.SetKeys(colorKeys, alphaKeys);
            }

            //
            // 본체 초기화
            //
            {
                var rectTransform = gameObject.GetOrAddComponent<RectTransform>();
                rectTransform.localPosition = Vector3.zero;
                rectTransform.localRotation = Quaternion.identity;
                rectTransform.localScale = Vector3.one;
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.one;
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = Vector2.zero;
            }

            //
            // Fade 초기화
            //
            {
                // The fade overlay starts fully transparent and has raycastTarget off, so it never
                // blocks input while idle. FadeOut and FadeIn later reparent it and tween its
                // alpha.
                var fade = new GameObject("Fade");
                fadeImage = fade.GetOrAddComponent<Image>();
                fadeImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
                fadeImage.raycastTarget = false;
                fadeImage.rectTransform.SetParent(transform);
                fadeImage.rectTransform.localPosition = Vector3.zero;
                fadeImage.rectTransform.localRotation = Quaternion.identity;
                fadeImage.rectTransform.localScale = Vector3.one;
                fadeImage.rectTransform.anchorMax = new Vector2(1, 1);
                fadeImage.rectTransform.anchorMin = new Vector2(0, 0);
                fadeImage.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            }

            //
            // 연출에 사용되는 카메라를 위한 부모 게임오브젝트
            //
            {
                // Parent for camera-carrying effects and timelines. It sits under the scene root
                // at (2000, 2000, 0), away from the origin, so that content spawned under it sits
                // apart from the scene around the origin. Their cameras render into screens
                // created by CreateScreen.
                timelineWithCameraRoot = new GameObject();
                timelineWithCameraRoot.name = "RootForTimelineWithCamera";
                timelineWithCameraRoot.transform.SetParent(transform.root);
                timelineWithCameraRoot.transform.position = new Vector3(2000, 2000, 0);
            }
        }

        //
        // 시네마틱을 위한 작업 목록
        //

        public void SetupDialogue(DialogueSetting setting)
        {
            // Only the skip-fade flag is taken from the setting. FadeOutWhenSkipped is read
            // elsewhere to decide whether a skip triggers FadeOutOnSkip.
            FadeOutWhenSkipped = setting.FadeOutWhenSkipped;
        }

        /// <summary>
        /// Fades in the dim layer over ShowDimDuration. The shot count stays raised until the fade
        /// completes, so the cutscene waits for the dim to appear.
        /// </summary>
        public void ShowDim()
        {
            var duration = DB.CutsceneDataRepository.PresentationData.ShowDimDuration;

            // 나타나는 동안 시간을 멈추기 위해 시작할 때 연출 뷰어를 카운트한다.
            CutsceneController.IncreasePlayingShotCount();

            //
            // 딤을 자연스럽게 나타나게 하기 위해 Dim된 배경 이미지를 캡처해서 사용한다.
            //
            {
                // The dim RawImage reuses the battlefield background's texture. Under the
                // grayscale effect it shows the same picture, recolored, and can fade in over the
                // real background without a visible jump.
                var battlefieldGameObject = GameSystem.FindModule<DuelSceneMainModule>().Background;
                var background = battlefieldGameObject.GetComponent<RawImage>();
                var dimmedBackground = dimmedBackgroundImage.GetComponent<RawImage>();
                dimmedBackground.texture = background.texture;
            }

            {
                // Alpha is forced to 0 before the fade, so the dim always animates from fully
                // transparent even if it was already visible.
                var color = dimmedBackgroundImage.GetComponent<RawImage>().color;
                color.a = 0.0f;
                dimmedBackgroundImage.GetComponent<RawImage>().color = color;
            }


            var time = dimmedBackgroundImage
                .GetComponent<RawImage>()
                .DOFade(1, duration)
                .OnComplete(CutsceneController.DecreasePlayingShotCount);

            CutsceneController.EasyAddToTweenKeeper(time);
        }

        /// <summary>
        /// The reverse of ShowDim: alpha is reset to 1, then faded to 0 over HideDimDuration, and
        /// the shot count is released on completion.
        /// </summary>
        public void HideDim()
        {
            var duration = DB.CutsceneDataRepository.PresentationData.HideDimDuration;

            var dimmed = dimmedBackgroundImage.GetComponent<RawImage>();

            // 사라지는 동안 시간을 멈추기 위해 시작할 때 연출 뷰어를 카운트한다.
            CutsceneController.IncreasePlayingShotCount();

            {
                var color = dimmed.color;
                color.a = 1f;
                dimmed.color = color;
            }

            {
                var time = dimmed.DOFade(0, duration);

                time.OnComplete(CutsceneController.DecreasePlayingShotCount);

                CutsceneController.EasyAddToTweenKeeper(time);
            }
        }

        /// <summary>
        /// Loads the cut-in prefab on first use and caches it. Each call creates a new instance and
        /// stores only the latest one in cutIn, which is the one HideCutIn later hides.
        /// </summary>
        public void ShowCutIn(string imagePath, float scale)
        {
            if (cutInPrefab == null)
                cutInPrefab = BundleResources.Load<CutIn>("Prefabs/Cutscene/Cut In");

            cutIn = Instantiate(cutInPrefab, transform);

            cutIn.Initialize(imagePath, scale);
            cutIn.PlayAppearance();
        }

        /// <summary>
        /// Hides the most recent cut-in created by ShowCutIn; no cut-in is shown or created here.
        /// </summary>
        public void HideCutIn() => cutIn.PlayDisappearance();

        /// <summary>
        /// Two tweens are scheduled. One spawns the effect after delay, under the persistent layer
        /// when isTransition is set and under this object otherwise. The other releases the shot
        /// count after duration. With waitDuringPlay the count is held for the effect's length plus
        /// delay (a 1.5 s effect with delay 0.5 holds it 2.0 s); without it, duration is 0 and the
        /// cutscene does not wait.
        /// </summary>
        public void PlayEffect(string effectPath, bool waitDuringPlay, float delay, bool isTransition)
        {
            CutsceneController.IncreasePlayingShotCount();

            float duration;
            Sequence time1;

            if (waitDuringPlay)
                duration = EffectTool.GetDuration(effectPath) + delay;
            else
                duration = 0.0f;

            time1 = DOVirtualEx.DelayedCallFix(delay,
                () =>
                {
                    EffectTool.PlayOnce(effectPath, isTransition ? CutsceneController.GetPersistentLayer().transform : transform, true);
                }
            );

            Sequence time2 = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount);

            CutsceneController.EasyAddToTweenKeeper(time1);
            CutsceneController.EasyAddToTweenKeeper(time2);
        }

        /// <summary>
        /// Works like PlayEffect for the shot count, but spawns the effect under the far-away
        /// camera root. A full-canvas screen then shows what the effect's own camera renders.
        /// </summary>
        public void PlayEffectWithCamera(string effectPath, bool waitDuringPlay, float delay)
        {
            CutsceneController.IncreasePlayingShotCount();

            float duration = !waitDuringPlay
                ? 0.0f
                : EffectTool.GetDuration(effectPath) + delay;

            Sequence time1 = DOVirtualEx.DelayedCallFix(
                delay,
                () =>
                {
                    var effect = EffectTool.PlayOnce(effectPath, timelineWithCameraRoot.transform, false);

                    var rectTransform = effect.GetComponent<RectTransform>();

                    // The effect is re-centered on the root: through anchoredPosition3D when it is
                    // a UI object, otherwise through localPosition.
                    if (rectTransform != null)
                        rectTransform.anchoredPosition3D = Vector3.zero;
                    else
                        effect.transform.localPosition = Vector3.zero;

                    var effectCamera = effect.GetComponentInChildren<Camera>();

                    var screenRectTransform = CreateScreen();
                    var screenRawImage = screenRectTransform.GetComponent<RawImage>();
                    var canvas = screenRectTransform.GetComponentInParent<Canvas>();

                    // The screen is anchored at the center, so sizeDelta is its full size; setting
                    // it to the root canvas size makes it cover the whole canvas.
                    screenRectTransform.sizeDelta = canvas.rootCanvas.GetSize();

                    // Points the effect's camera at the screen's RawImage through a
                    // RenderTargetCamera component; it is added only if the camera lacks one.
                    var cameraPostEffect = effectCamera.GetOrAddComponent<CameraPostEffect.RenderTargetCamera>();
                    cameraPostEffect.SetTarget(screenRawImage);

                    // 화면 이미지를 이펙트의 재생 시간이 끝나면 제거 되게한다.
                    Destroy(screenRawImage.gameObject, EffectTool.GetDuration(effectPath));
                }
            );

            // Shot count release, independent of the screen's lifetime above.
            Sequence time2 = DOVirtualEx.DelayedCallFix(
                duration, 
                CutsceneController.DecreasePlayingShotCount
            );

            CutsceneController.EasyAddToTweenKeeper(time1);
            CutsceneController.EasyAddToTweenKeeper(time2);
        }

        /// <summary>
        /// Plays an effect inside the box of one speaker and returns with nothing scheduled if that
        /// speaker has no box. The shot count is raised only when waitingTime is positive, and then
        /// held for waitingTime plus delay (for example, 2 + 0.5 holds it 2.5 s). The effect itself
        /// fires after delay either way.
        /// </summary>
        public void PlayEffectInBox(string speaker, string effectPath, CharacterBox.EffectParent parent, Vector2 effectPosition, float waitingTime, float delay, bool muteSound)
        {
            if (!IsBoxExist(speaker)) return;

            if (waitingTime > 0)
            {
                CutsceneController.IncreasePlayingShotCount();

                var time = DOVirtualEx.DelayedCallFix(waitingTime + delay, CutsceneController.DecreasePlayingShotCount);

                CutsceneController.EasyAddToTweenKeeper(time);
            }

            var box = GetBox(speaker);

            var delayedEffectPlayingTime = DOVirtualEx.DelayedCallFix(delay,
                () =>
                {
                    box.PlayEffectInsideBox(effectPath, parent, effectPosition, muteSound);
                }
            );

            CutsceneController.EasyAddToTweenKeeper(delayedEffectPlayingTime);
        }

        /// <summary>
        /// Holds the shot count for waitingTime plus delay only when waitingTime is positive.
        /// Independently, it starts the timeline under this object after delay.
        /// </summary>
        public void PlayTimeline(string timelinePath, float waitingTime, float delay)
        {
            if (waitingTime > 0)
            {
                CutsceneController.IncreasePlayingShotCount();

                Sequence time = DOVirtualEx.DelayedCallFix(waitingTime + delay, CutsceneController.DecreasePlayingShotCount);

                CutsceneController.EasyAddToTweenKeeper(time);
            }

            Sequence time2 = DOVirtualEx.DelayedCallFix(delay, 
                () =>
                {
                    DirectorTool.PlayOnce(timelinePath, transform, null, null, true);
                }
            );

            CutsceneController.EasyAddToTweenKeeper(time2);
        }

        /// <summary>
        /// Camera variant of PlayTimeline. The timeline goes under the camera root, is re-centered
        /// and its camera renders into a new full-canvas screen. That screen is destroyed through
        /// the timeline's completion callback, not by a timer as in PlayEffectWithCamera.
        /// </summary>
        public void PlayTimelineWithCamera(string timelinePath, float waitingTime, float delay)
        {
            if (waitingTime > 0)
            {
                CutsceneController.IncreasePlayingShotCount();

                var time = DOVirtualEx.DelayedCallFix(waitingTime + delay, CutsceneController.DecreasePlayingShotCount);

                CutsceneController.EasyAddToTweenKeeper(time);
            }

            Sequence time2 = DOVirtualEx.DelayedCallFix(
                delay,
                () =>
                {
                    var timeline = DirectorTool.PlayOnce(timelinePath, timelineWithCameraRoot.transform, null, null, false);

                    var rectTransform = timeline.transform.GetComponent<RectTransform>();

                    if (rectTransform != null)
                        rectTransform.anchoredPosition3D = Vector3.zero;
                    else
                        timeline.transform.localPosition = Vector3.zero;

                    var timelineCamera = timeline.GetComponentInChildren<Camera>();

                    var screenRectTransform = CreateScreen();
                    var screenRawImage = screenRectTransform.GetComponent<RawImage>();
                    var canvas = screenRectTransform.GetComponentInParent<Canvas>();

                    screenRectTransform.sizeDelta = canvas.rootCanvas.GetSize();
                   
                    var cameraPostEffect = timelineCamera.GetOrAddComponent<CameraPostEffect.RenderTargetCamera>();
                    cameraPostEffect.SetTarget(screenRawImage);

                    // 캡처하여 만든 화면 이미지를 연출의 종료 시간과 함께 제거 되게한다.
                    timeline.AddOnComplete(
                        () => 
                        {
                            Destroy(screenRawImage.gameObject);
                        }
                    );
                }
            );

            CutsceneController.EasyAddToTweenKeeper(time2);
        }

        /// <summary>
        /// Creates a "TimelineScreen" child as the last sibling, so it draws above the other
        /// children that exist at that moment. Its anchors and pivot are centered, which leaves
        /// sizing to the caller. DimTimeline and FocusTimeline find it by this name.
        /// </summary>
        private RectTransform CreateScreen()
        {
            var childGameObject = new GameObject("TimelineScreen");
            childGameObject.transform.SetParent(transform);
            childGameObject.transform.SetAsLastSibling();

            var rect = childGameObject.AddComponent<RectTransform>();
            rect.localPosition = Vector3.zero;
            rect.localScale = Vector3.one;
            rect.localRotation = Quaternion.identity;

            rect.anchorMin = new Vector2(0.5f, 0.5f);
            rect.anchorMax = new Vector2(0.5f, 0.5f);
            rect.pivot = new Vector2(0.5f, 0.5f);

            var dimmed = childGameObject.AddComponent<RawImage>();
            dimmed.material = BundleResources.Load<Material>("Materials/UI_AlphaOne");

            return rect;
        }

        /// <summary>
        /// Tints the timeline screen to a mid gray over 0.4 s. It does nothing if no screen exists,
        /// and it does not touch the shot count, so the cutscene does not wait for it. When several
        /// screens exist, FindChildByName decides which one is used.
        /// </summary>
        public void DimTimeline()
        {
            var screenTransform = transform.FindChildByName("TimelineScreen");

            if (screenTransform == null) return;

            var screenImage = screenTransform.GetComponent<RawImage>();

            var color = new Color(0.38f, 0.38f, 0.38f);

            screenImage.DOColor(color, 0.4f);
        }

        /// <summary>
        /// Restores the timeline screen's tint to white over 0.4 s, undoing DimTimeline.
        /// </summary>
        public void FocusTimeline()
        {
            var screenTransform = transform.FindChildByName("TimelineScreen");

            if (screenTransform == null) return;

            var screenImage = screenTransform.GetComponent<RawImage>();

            var color = Color.white;

            screenImage.DOColor(color, 0.4f);
        }

        /// <summary>
        /// Resumes a PlayableDirectorHelper found under the camera root, and only when it reports
        /// it is paused. A running or absent director is left alone.
        /// </summary>
        public void ContinueTimeline()
        {
            var director = timelineWithCameraRoot.GetComponentInChildren<global::ZenviRen.Presentation.PlayableDirectorHelper>();

            if (director == null) return;

            if (director.IsPaused)
                director.Play();
        }

        /// <summary>
        /// Each call adds another full-stretch, non-raycast Image of the given color as a new last
        /// child; earlier color backgrounds are kept under it.
        /// </summary>
        public void ChangeColorBackground(Color color)
        {
            var childGameObject = new GameObject("ColorBackground");
            var background = childGameObject.AddComponent<Image>();
            background.raycastTarget = false;
            background.rectTransform.SetParent(transform);
            background.rectTransform.localPosition = Vector3.zero;
            background.rectTransform.localRotation = Quaternion.identity;
            background.rectTransform.localScale = Vector3.one;
            background.rectTransform.anchorMax = new Vector2(1, 1);
            background.rectTransform.anchorMin = new Vector2(0, 0);
            background.rectTransform.pivot = new Vector2(0.5f, 0.5f);
            background.color = color;
        }

        /// <summary>
        /// The key identifies the bubble in the bubbles map. The keys "MyLeader" and
        /// "OpponentLeader" show the battlefield leader's name instead of the key, if a
        /// BattlefieldModule and that leader exist. The 0.02f value is passed to the bubble's
        /// Initialize. A new bubble for an existing key replaces the stored entry without hiding
        /// the old one.
        /// </summary>
        protected void OpenSpeechBubble(string key, Vector3 position, string text, GameObject target)
        {
            var name = key;

            var battlefield = GameSystem.FindModule<BattlefieldModule>();

            if (battlefield != null)
            {
                Leader leader = null;

                if      (key == "MyLeader")       leader = battlefield.MyLeader;
                else if (key == "OpponentLeader") leader = battlefield.OpponentLeader;

                if (leader != null) name = leader.Name;
            }

            if (speechBubblePrefab == null)
                speechBubblePrefab = BundleResources.Load<SpeechBubble>("Prefabs/Cutscene/SpeechBubble");

            var bubble = Instantiate(speechBubblePrefab, transform);
            bubble.transform.localPosition = position;

            bubble.Initialize(SpeechBubbleType.Auto, name, text, target, 0.02f);

            bubble.PlayAppearance(true);

            // The entry stays under the original key even when the displayed name came from a
            // leader, so CloseSpeechBubble and SkipTextAnimation must use that same key.
            bubbles[key] = bubble;
        }

        /// <summary>
        /// The key stays in the map with a null value after closing; a second close or a skip on
        /// that key therefore goes through a null entry.
        /// </summary>
        public void CloseSpeechBubble(string key)
        {
            bubbles[key].PlayDisappearance(true);
            bubbles[key] = null;
        }

        public void SkipTextAnimation(string name) => bubbles[name].SkipTextAnimation();

        //
        // 캐릭터 박스
        //

        public virtual CharacterBoxTemplate GetBoxTemplate(int index) { return null; }

        /// <summary>
        /// The only lookup that checks both that the key is mapped and that its index lies inside
        /// characterBoxes. Callers that may get unknown keys use it instead of GetBox.
        /// </summary>
        protected bool TryGetBox(string key, out CharacterBox characterBox)
        {
            if (boxIndexMap.TryGetValue(key, out int index) && index >= 0 && index < characterBoxes.Length)
            {
                characterBox = characterBoxes[index];
                return true;
            }
            characterBox = null;
            return false;
        }

        /// <summary>
        /// Uses the map and array indexers with no checks, so the key must be mapped;
        /// PlayEffectInBox checks IsBoxExist before calling it.
        /// </summary>
        protected CharacterBox GetBox(string key)
        {
            var index = boxIndexMap[key];

            return characterBoxes[index];
        }

        protected CharacterBox GetBox(int index)
        {
            return characterBoxes[index];
        }

        /// <summary>
        /// Checks only the key map, not whether the array slot holds a box.
        /// </summary>
        protected bool IsBoxExist(string key)
        {
            return boxIndexMap.ContainsKey(key);
        }

        /// <summary>
        /// The location is parsed by enum member name. An unknown name logs an error, and a
        /// location that already has a box logs a warning; both return without creating anything.
        /// The prefab is loaded on first use and cached.
        /// </summary>
        public void ShowNarration(string locationString, string text, string color = "yellow")
        {
            NarrationLocation location;

            try
            {
                location = (NarrationLocation)Enum.Parse(typeof(NarrationLocation), locationString);
            }
            catch
            {
                Debug.LogError(string.Format("ShowNarration - {0}을 NarrationLocation으로 변환할 수 없습니다.", locationString));
                return;
            }

            if (narrationBoxes.ContainsKey(location))
            {
                Debug.LogWarning(string.Format("ShowNarration - {0}위치에는 이미 나레이션 박스가 있습니다.", locationString));
                return;
            }

            if (narrationBoxPrefab == null)
                narrationBoxPrefab = BundleResources.Load<NarrationBox>("Prefabs/Cutscene/NarrationBox");

            var newNarrationBox = Instantiate(narrationBoxPrefab, transform);

            newNarrationBox.Initialize(location, text, color);

            narrationBoxes.Add(location, newNarrationBox);

            newNarrationBox.PlayAppearance();
        }

        /// <summary>
        /// Plays the disappearance of every narration box, then swaps in an empty map, so each
        /// location can take a new box right away while the old ones finish animating.
        /// </summary>
        public void HideNarration()
        {
            foreach (var narrationBox in narrationBoxes)
            {
                narrationBox.Value.PlayDisappearance();
            }

            narrationBoxes = new Dictionary<NarrationLocation, NarrationBox>();
        }

        /// <summary>
        /// Steps, in order: snapshot the slots occupied before this call, create boxes for forced
        /// slots, place the remaining characters in the lowest empty slots, move the pre-existing
        /// boxes to their slot templates, initialize the new boxes, and after the transform
        /// duration play the new boxes' appearance.
        /// </summary>
        public void ShowBox(Dictionary<string, string> characters, Dictionary<string, int> forcedIndices)
        {
            // Taken before any box is added, so the transform pass below touches only boxes that
            // were already on screen.
            var numAllBoxes = boxIndexMap.Values.ToArray();

            if (characterBoxPrefab == null)
                characterBoxPrefab = BundleResources.Load<CharacterBox>("Prefabs/Cutscene/CharacterBox");

            var newBoxIndices = new List<int>();

            // A forced slot's previous occupant in the array is overwritten without a
            // disappearance animation.
            foreach (var boxIndex in forcedIndices)
            {
                var box = Instantiate(characterBoxPrefab, transform);

                box.CharacterBoxIndex = boxIndex.Value;

                characterBoxes[boxIndex.Value] = box;
                boxIndexMap[boxIndex.Key] = boxIndex.Value;

                newBoxIndices.Add(boxIndex.Value);
            }

            foreach (var box in characters)
            {
                // Characters with a forced slot were placed in the loop above and are skipped
                // here.
                if (forcedIndices.ContainsKey(box.Key)) continue;

                var boxIndex = -1;

                // Picks the lowest free slot. With slots 0 and 1 taken and 2 free, a new character
                // lands in slot 2.
                for (int i = 0; i < NUM_CHARACTER_BOXES; i++)
                {
                    if (characterBoxes[i] == null)
                    {
                        boxIndex = i;
                        break;
                    }
                }

                var newBox = Instantiate(characterBoxPrefab, transform);

                newBox.CharacterBoxIndex = boxIndex;

                characterBoxes[boxIndex] = newBox;
                boxIndexMap[box.Key] = boxIndex;

                newBoxIndices.Add(boxIndex);
            }

            foreach (var boxIndex in numAllBoxes)
            {
                var newBoxTemplate = GetBoxTemplate(boxIndex);

                characterBoxes[boxIndex].PlayTransformationAs(newBoxTemplate);
            }

            // Every character in the call is initialized with its slot's template and the current
            // default background type. Keys found in CardDataRepository use their card data; any
            // other key uses its value from the dictionary.
            foreach (var box in characters)
            {
                var boxIndex = boxIndexMap[box.Key];
                var newBox = characterBoxes[boxIndex];

                var newBoxTemplate = GetBoxTemplate(boxIndex);

                newBoxTemplate.BackgroundType = defaultCharacterBoxBackgroundType;

                if (CardDataRepository.Contains(box.Key))
                {
                    newBox.Initialize(CardDataRepository.GetCardData(box.Key), newBoxTemplate);
                }
                else
                {
                    newBox.Initialize(box.Key, box.Value, newBoxTemplate);
                }
            }

            {
                // When no box was on screen before, the wait is 0 and new boxes appear
                // immediately. Otherwise they appear after CharacterBoxTransformDuration, once the
                // existing boxes have moved.
                var duration = numAllBoxes.Length <= 0 ? 0.0f : DB.CutsceneDataRepository.PresentationData.CharacterBoxTransformDuration;

                CutsceneController.IncreasePlayingShotCount();

                var time = DOVirtualEx.DelayedCallFix(duration,
                    () =>
                    {
                        foreach (var boxIndex in newBoxIndices)
                        {
                            characterBoxes[boxIndex].PlayAppearance();
                        }

                        CutsceneController.DecreasePlayingShotCount();
                    }
                );

                CutsceneController.EasyAddToTweenKeeper(time);
            }
        }

        /// <summary>
        /// A "*" anywhere in the list clears all boxes. Otherwise each named box is removed, and a
        /// box left in slot 2 or 3 moves into the emptied slot 0 or 1 respectively. For example,
        /// removing the slot 0 character while slot 2 is filled moves that box to slot 0 and remaps
        /// its Name to 0. Each name must be mapped.
        /// </summary>
        private void RemoveBox(List<string> characters)
        {
            if (characters.Contains("*"))
            {
                HideBoxAll();
                return;
            }

            foreach (var character in characters)
            {
                var boxIndex = boxIndexMap[character];

                boxIndexMap.Remove(character);

                characterBoxes[boxIndex].PlayDisappearance();
                characterBoxes[boxIndex] = null;

                if (boxIndex == 0 && characterBoxes[2] != null)
                {
                    characterBoxes[0] = characterBoxes[2];
                    characterBoxes[2] = null;

                    // The moved box is re-keyed by its Name property, so that Name must equal the
                    // key it was stored under.
                    boxIndexMap[characterBoxes[0].Name] = 0;
                }

                if (boxIndex == 1 && characterBoxes[3] != null)
                {
                    characterBoxes[1] = characterBoxes[3];
                    characterBoxes[3] = null;

                    boxIndexMap[characterBoxes[1].Name] = 1;
                }
            }
        }

        /// <summary>
        /// After removal, and once CharacterBoxDisappearDuration has passed, every remaining box
        /// transforms to the template of its slot, which covers boxes that RemoveBox moved to a
        /// lower slot.
        /// </summary>
        public void HideBox(List<string> characters)
        {
            RemoveBox(characters);

            CutsceneController.IncreasePlayingShotCount();
            var duration = DB.CutsceneDataRepository.PresentationData.CharacterBoxDisappearDuration;
            var time = DOVirtualEx.DelayedCallFix(duration,
                () =>
                {
                    for (var i = 0; i < NUM_CHARACTER_BOXES; i++)
                    {
                        if (characterBoxes[i] != null)
                        {
                            var boxTemplate = GetBoxTemplate(i);

                            characterBoxes[i].PlayTransformationAs(boxTemplate);
                        }
                    }

                    CutsceneController.DecreasePlayingShotCount();
                }
            );

            CutsceneController.EasyAddToTweenKeeper(time);
        }

        /// <summary>
        /// Removes the listed boxes, then after CharacterBoxDisappearDuration calls ShowBox with no
        /// forced slots. ShowBox raises its own shot count, and this outer count keeps the cutscene
        /// waiting across the gap.
        /// </summary>
        public void HideAndShowBox(List<string> charactersToHide, Dictionary<string, string> charactersToShow)
        {
            RemoveBox(charactersToHide);

            var duration = DB.CutsceneDataRepository.PresentationData.CharacterBoxDisappearDuration;
            CutsceneController.IncreasePlayingShotCount();
            DOVirtualEx.DelayedCallFix(duration, () =>
            {
                ShowBox(charactersToShow, new Dictionary<string, int>());

                CutsceneController.DecreasePlayingShotCount();
            });
        }

        /// <summary>
        /// Plays every box's disappearance, empties all slots and clears the key map, so the next
        /// ShowBox fills from slot 0.
        /// </summary>
        public void HideBoxAll()
        {
            for (var i = 0; i < NUM_CHARACTER_BOXES; i++)
            {
                if (characterBoxes[i] != null)
                {
                    characterBoxes[i].PlayDisappearance();
                    characterBoxes[i] = null;
                }
            }

            boxIndexMap.Clear();
        }

        /// <summary>
        /// Only keys are looked up, and each must be mapped; the dictionary values are the image
        /// paths passed to each box.
        /// </summary>
        public void ChangeBoxImage(Dictionary<string, string> characters)
        {
            foreach (var character in characters)
            {
                var characterName = character.Key;
                var imagePath = character.Value;

                var characterBox = characterBoxes[boxIndexMap[characterName]];

                characterBox.ChangeImage(imagePath);
            }
        }

        /// <summary>
        /// Unknown keys are skipped silently through TryGetBox; the dictionary overloads below rely
        /// on this.
        /// </summary>
        public void ChangeBoxBackgroundToBattlefieldBackground(string key)
        {
            if (TryGetBox(key, out CharacterBox characterBox))
            {
                characterBox.ChangeToBattlefieldBackground();
            }
        }

        public void ChangeBoxBackgroundToBattlefieldBackground(Dictionary<string, string> characters)
        {
            foreach (var character in characters)
            {
                var characterName = character.Key;
                ChangeBoxBackgroundToBattlefieldBackground(characterName);
            }
        }

        /// <summary>
        /// The sprite is loaded from the path once per character; if the load yields null, the box
        /// keeps its current background.
        /// </summary>
        public void ChangeBoxBackgroundToImageBackground(string key, string imagePath)
        {
            if (TryGetBox(key, out CharacterBox characterBox))
            {
                var image = BundleResources.Load<Sprite>(imagePath);

                if (image != null)
                {
                    characterBox.ChangeToImageBackground(image);
                }
            }
        }

        public void ChangeBoxBackgroundToImageBackground(Dictionary<string, string> characters, string imagePath)
        {
            foreach (var character in characters)
            {
                var characterName = character.Key;
                ChangeBoxBackgroundToImageBackground(characterName, imagePath);
            }
        }

        public void ChangeBoxBackgroundToColorBackground(string key, Color color)
        {
            if (TryGetBox(key, out CharacterBox characterBox))
            {
                characterBox.ChangeToColorBackground(color);
            }
        }

        public void ChangeBoxBackgroundToColorBackground(Dictionary<string, string> characters, Color color)
        {
            foreach (var character in characters)
            {
                var characterName = character.Key;
                ChangeBoxBackgroundToColorBackground(characterName, color);
            }
        }

        /// <summary>
        /// Affects only boxes initialized later by ShowBox; boxes already shown keep their type.
        /// </summary>
        public void ChangeDefaultBoxBackgroundType(CharacterBoxBackgroundType backgroundType)
        {
            defaultCharacterBoxBackgroundType = backgroundType;
        }

        /// <summary>
        /// Each box keeps its slot and receives the new character's card data. The map key moves
        /// from the old name to the new name, so later calls must use the new name. The optional
        /// effect plays once, centered under this object with unit scale.
        /// </summary>
        public void ChangeBoxCharacter(Dictionary<string, string> characters, string EffectName)
        {
            foreach (var character in characters)
            {
                var characterName = character.Key;
                var newCharacterName = character.Value;

                var boxIndex = boxIndexMap[characterName];
                var characterBox = characterBoxes[boxIndex];

                characterBox.ChangeCharacter(CardDataRepository.GetCardData(newCharacterName));

                boxIndexMap.Remove(characterName);
                boxIndexMap.Add(newCharacterName, boxIndex);
            }

            if (!EffectName.IsNullOrEmpty())
            {
                EffectTool.PlayOnce(EffectName, transform, true, (effect) =>
                {
                    effect.transform.localPosition = Vector3.zero;
                    effect.transform.localScale = Vector3.one;
                    effect.transform.localRotation = Quaternion.identity;
                }, null, false);
            }

        }

        /// <summary>
        /// Unknown keys are skipped; the dictionary values are ignored.
        /// </summary>
        public void ControlBoxGrayScale(Dictionary<string, string> characters, bool isOn)
        {
            foreach (var character in characters)
            {
                var characterName = character.Key;

                if (TryGetBox(characterName, out CharacterBox characterBox))
                {
                    characterBox.ControlGrayScale(isOn);
                }
            }
        }


        /// <summary>
        /// A null dictionary or null option is skipped. Card effects apply only when UseFx is set
        /// and indices are given. Grayscale is only switched on here, never off.
        /// </summary>
        public void ApplyCustomBoxOptions(Dictionary<string, CustomOption> characters)
        {
            if (characters == null) return;

            foreach (var character in characters)
            {
                if (character.Value == null) continue;

                var characterName = character.Key;
                var option = character.Value;

                if (TryGetBox(characterName, out CharacterBox characterBox))
                {
                    if (option.UseFx && option.SelectedFxIndices != null)
                    {
                        characterBox.SetCardFx(characterName, option.SelectedFxIndices);
                    }

                    if (option.UseGrayScale)
                    {
                        characterBox.ControlGrayScale(option.UseGrayScale);
                    }
                }
            }
        }

        /// <summary>
        /// The battlefield background runs the overlay alpha tween itself and receives the count
        /// decrease as a callback, which is how the shot count is released.
        /// </summary>
        public void ControlBackgroundOverlay(float endAlpha, float duration, bool isCustomStart, float startAlpha)
        {
            CutsceneController.IncreasePlayingShotCount();

            var battlefield = GameSystem.FindModule<DuelSceneMainModule>();

            Tween time = battlefield.Background.ControlOverlay(endAlpha, duration, isCustomStart, startAlpha, CutsceneController.DecreasePlayingShotCount);
            CutsceneController.EasyAddToTweenKeeper(time);
        }

        /// <summary>
        /// With waitDuringPlay, the count is held for the longest clip among the group's variations
        /// plus delay. Variations of 1.2 s and 2.5 s with delay 0.5 give 3.0 s. The sound starts at
        /// delay plus 0.1 s; without waiting, length stays 0.
        /// </summary>
        public void PlaySoundEffect(string soundName, bool waitDuringPlay, float delay)
        {
            CutsceneController.IncreasePlayingShotCount();

            var length = 0.0f;

            if (waitDuringPlay)
            {
                var groupInfosOfSoundName = MasterAudio.GetAllVariationsOfGroup(soundName);

                float longestLength = 0.0f;
                foreach (var info in groupInfosOfSoundName)
                {
                    var clipLength = info.Source.clip.length;
                    longestLength = longestLength > clipLength ? longestLength : clipLength;
                }
                length = longestLength + delay;
            }

            var time1 = DOVirtualEx.DelayedCallFix(delay + 0.1f, () => global::ZenviRen.Sound.SoundModule.PlaySoundGroup(soundName));
            var time2 = DOVirtualEx.DelayedCallFix(length, CutsceneController.DecreasePlayingShotCount);

            CutsceneController.EasyAddToTweenKeeper(time1);
            CutsceneController.EasyAddToTweenKeeper(time2);
        }

        /// <summary>
        /// Fades the shared fade image from transparent to the given color and targetAlpha. With
        /// isTransition it first moves under the persistent layer, so the fade can outlive this
        /// object; it is made the last sibling so it covers everything else.
        /// </summary>
        public void FadeOut(string color, float duration, float targetAlpha, bool isTransition, bool isParallel)
        {
            float start;
            Color c;

            CutsceneController.IncreasePlayingShotCount();



            if (isTransition)
            {
                fadeImage.rectTransform.SetParent(CutsceneController.GetPersistentLayer().transform);
            }

            fadeImage.rectTransform.SetAsLastSibling();

            ColorUtility.TryParseHtmlString(color, out c);
            // Alpha is zeroed after parsing, so the fade always starts from fully transparent
            // whatever alpha the color string had.
            c.a = 0;
            fadeImage.color = c;

            start = duration;

            var time = fadeImage.DOFade(targetAlpha, start);

            // In parallel mode the count is released slightly before the fade ends, after duration
            // minus 0.2 s but no less than 0.1 s. A 1.0 s fade releases at 0.8 s, and a 0.25 s
            // fade at 0.1 s. Otherwise the count waits for the tween's completion.
            if (isParallel)
            {
                var tempDuration = Mathf.Max(0.1f, duration - 0.2f);
                Sequence time2 = DOVirtualEx.DelayedCallFix(tempDuration,
                    () =>
                    {
                        CutsceneController.DecreasePlayingShotCount();
                    }
                );

                CutsceneController.EasyAddToTweenKeeper(time2);
            }
            else
            {
                time.OnComplete(
                    () =>
                    {
                        CutsceneController.DecreasePlayingShotCount();
                    }
                );
            }

            // The tween is registered in ActiveTweenPool under the fade image's hash code.
            ActiveTweenPool.Instance.Add(fadeImage.GetHashCode(), time);
        }

        /// <summary>
        /// Used on skip. It moves the fade image under the persistent layer on top and sets it to
        /// opaque black. Color.black already has alpha 1, so the tween to 1 holds the screen black
        /// for FadeOutDuration. It does not touch the shot count.
        /// </summary>
        public void FadeOutOnSkip()
        {
            float start;

            fadeImage.rectTransform.SetParent(CutsceneController.GetPersistentLayer().transform);
            fadeImage.rectTransform.SetAsLastSibling();
            fadeImage.color = Color.black;

            start = global::ZenviRen.Data.DB.CutsceneDataRepository.PresentationData.FadeOutDuration;

            var time = fadeImage.DOFade(1, start);

            ActiveTweenPool.Instance.Add(fadeImage.GetHashCode(), time);
        }

        /// <summary>
        /// Clears two possible covers. First, a "Fade" child of the persistent layer left by a
        /// transition FadeOut; then this object's own fade image. With startBlack, each one is set
        /// to the given color at full alpha before fading to 0 over duration.
        /// </summary>
        public void FadeIn(float duration, bool isParallel, bool startBlack, string color)
        {
            CutsceneController.IncreasePlayingShotCount();

            Color c;

            var transitionalFade = CutsceneController.GetPersistentLayer().FindChildByName("Fade");
            if (transitionalFade != null)
            {
                var image = transitionalFade.GetComponent<Image>();

                if (startBlack)
                {
                    ColorUtility.TryParseHtmlString(color, out c);
                    image.color = c;
                    image.color = image.color.OverrideAlpha(1);
                }

                {
                    var time = image.DOFade(0, duration);

                    // After the persistent fade clears, it is returned under this object when it
                    // is this object's own fade image; any other object found there is destroyed.
                    time.OnComplete(
                        () =>
                        {
                            if (fadeImage.gameObject.Equals(transitionalFade))
                            {
                                transitionalFade.transform.SetParent(this.transform);
                            }
                            else
                            {
                                Destroy(transitionalFade);
                            }
                        }
                    );

                    ActiveTweenPool.Instance.Add(image.GetHashCode(), time);
                }
            }

            if (startBlack)
            {
                ColorUtility.TryParseHtmlString(color, out c);
                fadeImage.color = c;
                fadeImage.color = fadeImage.color.OverrideAlpha(1);
            }

            {
                var time = fadeImage.DOFade(0, duration);

                // In parallel mode the count is released at once. With startBlack the fade image
                // is also moved under the persistent layer, where a later FadeIn will find it by
                // name. Otherwise the count waits for the fade's completion.
                if (isParallel)
                {
                    if (startBlack)
                    {
                        fadeImage.transform.SetParent(CutsceneController.GetPersistentLayer().transform);
                    }

                    CutsceneController.DecreasePlayingShotCount();
                }
                else
                {
                    time.OnComplete(
                        () =>
                        {
                            CutsceneController.DecreasePlayingShotCount();
                        }
                    );
                }

                ActiveTweenPool.Instance.Add(fadeImage.GetHashCode(), time);
            }
        }

        /// <summary>
        /// Adds a 640×640 text box centered on this object in 36-point bold, fades it in from alpha
        /// 0 over 1 s, and holds the shot count for the same 1 s. HideText finds it by the name
        /// "CutsceneText".
        /// </summary>
        public void ShowText(string text)
        {
            var textChild = gameObject.AddChild("CutsceneText").AddComponent<Text>();
            textChild.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
            textChild.rectTransform.anchorMin = new Vector2(0.5f, 0.5f);
            textChild.rectTransform.pivot = Vector2.one / 2;
            textChild.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 640);
            textChild.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 640);
            textChild.rectTransform.localPosition = Vector3.zero;

            //텍스트 폰트 관련 변경
            textChild.font = FontManager.FindFont(FontEnum.BMDOHYEON, Language.English);
            textChild.fontSize = 36;
            textChild.fontStyle = FontStyle.Bold;
            textChild.alignment = TextAnchor.MiddleCenter;
            // 디폴트 폰트 fallback 적용을 위해 적용 텍스트만 참조하는 언어용 폰트는 적용 후 변경 
            FontManager.CheckDefaultFont(textChild).text = text;
            float duration = 1f;

            //텍스트 페이드 인
            textChild
                .DOFade(1, duration)
                .ChangeStartValue(0f)
                ;

            CutsceneController.IncreasePlayingShotCount();
            Sequence time = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount);

            CutsceneController.EasyAddToTweenKeeper(time);
        }

        /// <summary>
        /// Returns with nothing scheduled when there is no "CutsceneText" child. Otherwise it fades
        /// the text out over 1 s, then destroys it and releases the count in the same delayed call.
        /// </summary>
        public void HideText()
        {
            float duration = 1f;

            var textChild = gameObject.FindChild("CutsceneText");

            if (textChild == null)
                return;

            //텍스트 페이드 아웃
            var time = textChild
                            .GetComponent<Text>()
                            .DOFade(0, duration);

            CutsceneController.IncreasePlayingShotCount();
            Sequence time2 = DOVirtualEx.DelayedCallFix(duration,
                () =>
                {
                    textChild.DestroySelf();

                    CutsceneController.DecreasePlayingShotCount();
                }
            );

            CutsceneController.EasyAddToTweenKeeper(time2);
        }

        /// <summary>
        /// Dispatches the battle log message and holds the shot count for a fixed 2 s so the log
        /// can be read.
        /// </summary>
        public void PrintBattleLog(string text)
        {
            float duration = 2f;

            new global::ZenviRen.Presentation.ShowBattleLog(text).Dispatch();

            CutsceneController.IncreasePlayingShotCount();
            Sequence time = DOVirtualEx.DelayedCallFix(duration, CutsceneController.DecreasePlayingShotCount);

            CutsceneController.EasyAddToTweenKeeper(time);
        }

        /// <summary>
        /// The speech is passed as a function rather than a string, and the bubble type, target and
        /// duration are dispatched with it. LeaderName is always filled from the local player's
        /// leader, whatever SpeechTarget is given.
        /// </summary>
        public void SayLeader(Func<string> speechFunc, SpeechBubbleType speechBubbleType, Leader.SpeechTarget SpeechTarget, float duration)
        {
            DuelSceneMainModule battlefieldModule = GameSystem.FindModule<DuelSceneMainModule>();

            var duel = battlefieldModule.Duel;

            var leaderSpeech = new Leader.LeaderCutsceneSpeech();
            leaderSpeech.SpeechFunc = speechFunc;
            leaderSpeech.Duration = duration;
            leaderSpeech.BubbleType = speechBubbleType;
            leaderSpeech.SpeechTarget = SpeechTarget;
            leaderSpeech.LeaderName = duel.GetLeader(duel.MyPlayerNo).Name;
            leaderSpeech.Dispatch();
        }

        public void HideLeaderSpeechBubble(Leader.SpeechTarget SpeechTarget)
        {
            var leaderSpeech = new Leader.HideLeaderCutsceneSpeech();
            leaderSpeech.SpeechTarget = SpeechTarget;
            leaderSpeech.Dispatch();
        }

        /// <summary>
        /// Sends the speech for one slot as a dispatched message; this method touches neither the
        /// shot count nor any tween.
        /// </summary>
        public void SaySlot(string speech, SpeechBubbleType speechBubbleType, SlotEnum slotEnum, float duration)
        {
            var slotSpeech = new Slot.SlotCutsceneSpeech();
            slotSpeech.Speech = speech;
            slotSpeech.Duration = duration;
            slotSpeech.BubbleType = speechBubbleType;
            slotSpeech.SlotEnum = slotEnum;
            slotSpeech.Dispatch();
        }

        public void HideSlotSpeechBubble(SlotEnum slotEnum, bool isHideAll)
        {
            var leaderSpeech = new Slot.HideSlotCutsceneSpeech();
            leaderSpeech.SlotEnum = slotEnum;
            leaderSpeech.IsHideAll = isHideAll;
            leaderSpeech.Dispatch();
        }

        /// <summary>
        /// Uses the named overloads of the count calls, keyed by the transition object's name. The
        /// count is released only when the transition invokes its completion callback, which also
        /// destroys the WorldmapTransition component.
        /// </summary>
        public void PlayWorldmapTransition(string path)
        {
            var transitionObject = new GameObject("WorldmapTransition");
            transitionObject.transform.SetParent(transform);

            var worldmapTransition = transitionObject.AddComponent<Worldmap.WorldmapTransition>();

            CutsceneController.IncreasePlayingShotCount(worldmapTransition.name);

            worldmapTransition.Play(path, () =>
            {
                Destroy(worldmapTransition);
                CutsceneController.DecreasePlayingShotCount(worldmapTransition.name);
            });
        }
    }
}
