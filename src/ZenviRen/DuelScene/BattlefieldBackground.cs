/*
 * Builds and swaps the duel scene's background from a list of inspector-configured entries, and
 * with each swap also sets the ambience sound, the mask overlay, color grading on the game camera
 * and the colors of the two side glows. Start calls Initialize, which fits image1 and image2 to
 * the canvas and shows entry 0. Later changes arrive by name through ChangeBackground, by index,
 * or from a graphics config broadcast that re-applies CurrentBackgroundData with a new motion
 * flag. All of these go through ChangeBackgroundInternal. For non-Legacy entries it clears the
 * layer container, builds image objects for the entry's presentation type, and registers looping
 * tweens in ActiveTweenPool under transform hash codes, so the next change can kill them before
 * destroying the objects. The class also fades a cutscene overlay and renders itself into a
 * GraphicRenderTexture on request.
 */
#pragma warning disable 0108
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Melvezo;
using DG.Tweening;
using DarkTonic.MasterAudio;
using ZenviRen.Sound;
using IxmeZa;
using ZenviRen.UI;
using Sirenix.OdinInspector;
using Silvervine;
using Newtonsoft.Json;

namespace ZenviRen.DuelScene
{
    public partial class BattlefieldBackground : MonoBehaviour
    {
        /// <summary>
        /// Chooses how ChangeBackgroundInternal builds the backdrop: Legacy is handed to
        /// ChangeBackgroundInternalLegacy, Static places unanimated images, Yoyo pulses each
        /// image's scale back and forth, and ZoomAndFade runs staggered zoom-and-fade copies. Any
        /// value not matched in the switch is built as Static.
        /// </summary>
        public enum PresentationType { Legacy, Static, Yoyo, ZoomAndFade }

        /// <summary>
        /// Inspector list of background entries. Index 0 is shown by Initialize and is the fallback
        /// in ChangeBackground when no name matches.
        /// </summary>
        [SerializeField] private List<TextureData> data = new List<TextureData>();
        /// <summary>
        /// image1 and image2 show the single backdrop sprite when a Legacy entry has no Elements.
        /// image1's size and local position are also the template that every generated layer image
        /// copies.
        /// </summary>
        [SerializeField] private Image image1;
        [SerializeField] private Image image2;
        /// <summary>
        /// Full-screen overlay whose sprite and color are replaced from each entry's maskPath and
        /// maskColor.
        /// </summary>
        [SerializeField] private Image mask;
        /// <summary>
        /// Shown by CoverOverlay and faded by ControlOverlay. It is not touched by background
        /// changes.
        /// </summary>
        [SerializeField] private Image cutsceneOverlay;
        /// <summary>
        /// Holds the generated front images. Each tween registered for them is keyed by the hash
        /// code of this container or of a transform under it, which is how KillTweenOfBGImages
        /// finds them.
        /// </summary>
        [SerializeField] private Transform layerContainer;
        /// <summary>
        /// Back stack used only by the Legacy path. It holds natively sized copies of each element
        /// behind the front layers.
        /// </summary>
        [SerializeField] private Transform layerBackContainer;
        /// <summary>
        /// These objects are toggled to switch between the layered display (layerContainerObj,
        /// layerBackContainerObj) and the two-image display (containerObj).
        /// </summary>
        [SerializeField] private GameObject layerContainerObj;
        [SerializeField] private GameObject layerBackContainerObj;
        [SerializeField] private GameObject containerObj;
        /// <summary>
        /// pivot, startAlpha, scaleDuration and fadeDuration are read only by the Legacy path. The
        /// other types take Pivot from the entry instead.
        /// </summary>
        [SerializeField] private Vector2 pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] private float startAlpha;
        [SerializeField] private float scaleDuration = 1f;
        [SerializeField] private float fadeDuration = 1f;
        /// <summary>
        /// Camera that receives the ColorGradingCamera component when an entry is applied.
        /// </summary>
        [SceneObject("Root/GameCamera")] private Camera gameCamera;

        /// <summary>
        /// One layer image of an entry. Non-Legacy types read only TexturePath. TargetScale is read
        /// only by the Legacy path, where a value of about 1 skips the scale tween for that layer.
        /// </summary>
        [Serializable]
        public class BackgroundElement
        {
            public BackgroundElement()
            {
                TargetScale = 1f;
            }

            [InlineButton("OnChangeBackground", "Change")]
            [AssetsOnly]
            [FoldoutGroup("@GetId()"), HorizontalGroup("@GetId()/group")]
            [VerticalGroup("@GetId()/group/field"), ShowInInspector, LabelText("Texture Path"), LabelWidth(90), Delayed]
            [ValueDropdown("GetTexturePathList"), ReadOnly]
            [GUIColor(1f, 0.5f, 1f)]
            [OnInspectorGUI("$OnInspectSpritePath")]
            public string TexturePath = null;
            private static string OnInspectSpritePath(string value, GUIContent label)
            {
                return OnInspectImagePath<Sprite>(value, label);
            }

            [FoldoutGroup("@GetId()"), HorizontalGroup("@GetId()/group")]
            [VerticalGroup("@GetId()/group/field"), ShowInInspector, LabelText("Target Scale"), LabelWidth(90), Delayed]
            [MinMaxSlider(0f, 3f, true), SerializeField, Range(0, 2)]
            public float TargetScale = 1f;
        }

        /// <summary>
        /// One selectable background: its images, presentation settings, overlay and glow colors,
        /// color grading inputs and ambience. It is looked up by name or by list index.
        /// </summary>
        [Serializable]
        public class TextureData
        {
            [FolderPath]
            [TabGroup("Element"), ShowInInspector, LabelText("Image Path"), LabelWidth(90), Delayed]
            [OnInspectorGUI("$OnChangeBackground")]
            [OnInspectorGUI("$OnInspectSpritePath")]
            public string backgroundPath = null;
            public string defaultCharacterBoxBackgroundPath = null;
            private static string OnInspectSpritePath(string value, GUIContent label)
            {
                return OnInspectImagePath<Sprite>(value, label);
            }

            /// <summary>
            /// Yoyo scales each image from YoyoStartScale to YoyoEndScale and back. YoyoDuration is
            /// the length of one full out-and-back cycle, because each direction gets half of it.
            /// </summary>
            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.Yoyo")]
            [ShowInInspector, LabelText("Start Image Scale"), LabelWidth(90)]
            public float YoyoStartScale;
            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.Yoyo")]
            [ShowInInspector, LabelText("End Image Scale"), LabelWidth(90)]
            public float YoyoEndScale;

            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.Yoyo")]
            [ShowInInspector, LabelText("Scale Duration"), LabelWidth(90)]
            public float YoyoDuration;

            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.Yoyo")]
            [ShowInInspector, LabelText("Scale Ease"), LabelWidth(60)]
            public Ease YoyoScaleEase;

            /// <summary>
            /// ZoomAndFade scales each copy from ZoomStartScale to ZoomEndScale over the full
            /// ZoomDuration, then snaps it back at the end of each loop.
            /// </summary>
            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.ZoomAndFade")]
            [ShowInInspector, LabelText("Start Image Scale"), LabelWidth(90)]
            public float ZoomStartScale;
            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.ZoomAndFade")]
            [ShowInInspector, LabelText("End Image Scale"), LabelWidth(90)]
            public float ZoomEndScale;

            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.ZoomAndFade")]
            [ShowInInspector, LabelText("Camera Scale Duration"), LabelWidth(90)]
            public float ZoomDuration;
            /// <summary>
            /// Fraction of ZoomDuration that passes before the fade starts; the remainder is spent
            /// fading to transparent. For ZoomDuration 4 and FadeTiming 0.75, the scale runs for 4
            /// s and the fade runs from 3 s to 4 s.
            /// </summary>
            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.ZoomAndFade")]
            [ShowInInspector, LabelText("Fade Duration"), LabelWidth(90)]
            [ValueDropdown("GetFadeTimingValueList"), ReadOnly]
            [GUIColor(1f, 0.5f, 1f)]
            [OnInspectorGUI("$OnInspectFadeTiming")]
            public float FadeTiming;

            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.ZoomAndFade")]
            [ShowInInspector, LabelText("Scale Ease"), LabelWidth(60)]
            public Ease ScaleEase;

            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.ZoomAndFade")]
            [ShowInInspector, LabelText("Fade Ease"), LabelWidth(60)]
            public Ease FadeEase;

            /// <summary>
            /// Number of staggered copies of the whole image set that ZoomAndFade stacks. The
            /// attribute keeps it between 2 and 10 in the inspector.
            /// </summary>
            [TabGroup("Effect", VisibleIf = "@PresentationType == PresentationType.ZoomAndFade"), Range(2, 10)]
            [ShowInInspector, LabelText("Num Of Tunnelling Images"), LabelWidth(90)]
            public int NumTunnellingImages;

            [TabGroup("Effect")]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("Scale Animation Type"), LabelWidth(90), Delayed]
            public PresentationType PresentationType;

            /// <summary>
            /// Added to image1's local position for every image generated by the non-Legacy types.
            /// </summary>
            [TabGroup("Effect")]
            [OnInspectorGUI("OnChangeBackground")]
            [OnInspectorGUI("$OnInspectOffset")]
            [ShowInInspector, LabelText("Offset"), LabelWidth(90), Delayed]
            public Vector2 Offset;

            [TabGroup("Effect")]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("Pivot"), LabelWidth(90), Delayed]
            public Vector2 Pivot;

            /// <summary>
            /// When non-empty, one image per element is built. When empty, backgroundPath is used
            /// alone by the non-Legacy types, or shown on image1 and image2 by Legacy.
            /// </summary>
            [TabGroup("Element")]
            [OnInspectorGUI("OnChangeBackground")]
            [TableList]
            [ShowInInspector, LabelText("Background Images"), Delayed]
            public List<BackgroundElement> Elements = null;

            [TabGroup("Element")]
            [TableList]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("MaskColor"), LabelWidth(90), Delayed]
            public Color maskColor;

            [TabGroup("Element")]
            [FolderPath]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("Mask Path"), LabelWidth(90), Delayed]
            public string maskPath = null;

            [TabGroup("Element")]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("OpponentSideGlow"), LabelWidth(170), Delayed]
            public Color opponentGlow = new Color(0.5f, 0, 0);

            [TabGroup("Element")]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("MySideGlow"), LabelWidth(130), Delayed]
            public Color myGlow = new Color(0, 0.5f, 0.5f);

            /// <summary>
            /// Uniform scale of images built as Static. This includes every non-Legacy entry when
            /// motion is disabled.
            /// </summary>
            [TabGroup("Element")]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("Initial Scale"), LabelWidth(90), Delayed]
            [MinMaxSlider(0f, 3f, true), SerializeField, Range(0, 2)]
            public float BackgroundScale = 1.2f;

            /// <summary>
            /// Loaded as a Texture2D and passed, with gradient and gradientStrength, to
            /// ColorGradingCamera.SetColorMap when the device supports 3D textures.
            /// </summary>
            [TabGroup("ColorGrading")]
            [FolderPath]
            [OnInspectorGUI("OnChangeBackground")]
            [OnInspectorGUI("$OnInspectTexturePath")]
            [ShowInInspector, LabelText("Color Texture Path"), LabelWidth(90), Delayed]
            public string colorMapPath = null;
            private static string OnInspectTexturePath(string value, GUIContent label)
            {
                return OnInspectImagePath<Texture2D>(value, label);
            }

            [TabGroup("ColorGrading")]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("Effect Strength"), LabelWidth(90), Delayed]
            [MinMaxSlider(0f, 1f, true), Range(0, 1)]
            public float gradientStrength;

            [TabGroup("ColorGrading")]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("Color Blend"), LabelWidth(90), Delayed]
            public Color gradient = Color.white;

            /// <summary>
            /// Key compared with == by ChangeBackground.
            /// </summary>
            public string name;

            public int id;

            /// <summary>
            /// Null or empty stops all ambience; otherwise the named ambience is started. Both
            /// happen only when MasterAudio has an instance.
            /// </summary>
            [TabGroup("Effect")]
            [OnInspectorGUI("OnChangeBackground")]
            [ShowInInspector, LabelText("Ambience Name"), LabelWidth(120)]
            public string AmbienceName = null;
        }

        /// <summary>
        /// Inspector hook shared by the path fields; it returns the path unchanged.
        /// </summary>
        private static string OnInspectImagePath<T>(string value, GUIContent label) where T : UnityEngine.Object
        {
            
            return value;
        }

        public List<TextureData> Data => data;

        /// <summary>
        /// Last entry passed to ChangeBackgroundInternal. The motion-setting handler re-applies it.
        /// </summary>
        public TextureData CurrentBackgroundData { get; private set; }

        #region Internal
        /// <summary>
        /// Stretches both images to the canvas width, scaling their height by the same factor to
        /// keep aspect. It then shifts them by an offset built from the canvas half-size and
        /// image1's edge positions, and shows entry 0. Example: a 1920 x 1080 canvas and a 1024 x
        /// 768 image give a ratio of 1.875 and a size of 1920 x 1440. Generated layers copy
        /// image1's size and position, so a change made before this runs uses the unadjusted
        /// values.
        /// </summary>
        void Initialize()
        {
            var canvas = gameObject.GetComponentInParent<Canvas>();

            var screenSize = canvas.GetSize();
            var ratio = screenSize.x / image1.rectTransform.sizeDelta.x;
            var rectSize = new Vector2(screenSize.x, image1.rectTransform.sizeDelta.y * ratio);
            image1.rectTransform.sizeDelta = rectSize;
            image2.rectTransform.sizeDelta = rectSize;

            var edge = image1.rectTransform.GetEdgePositions();
            var initOffset = new Vector3(-screenSize.x / 2 - edge.x, screenSize.y / 2 - edge.w);
            image1.rectTransform.localPosition += initOffset;
            image2.rectTransform.localPosition += initOffset;

            ChangeBackgroundByIndex(0);
        }

        /// <summary>
        /// Creates an unparented UI image at the sprite's native size. Callers parent it, then
        /// ResetBGImageObject overrides its size.
        /// </summary>
        GameObject CreateBGImageObject(string name, Sprite texture)
        {
            GameObject newObj = new GameObject(name, typeof(RectTransform));
            Image image = newObj.AddComponent<Image>();
            image.sprite = texture;
            image.SetNativeSize();
            return newObj;
        }

        /// <summary>
        /// Lays a generated image over image1: same size, the given pivot, image1's position plus
        /// offset, uniform scale and no rotation.
        /// </summary>
        void ResetBGImageObject(ref GameObject bgImageObject, float initScale, Vector2 pivot, Vector2 offset)
        {
            RectTransform rect = bgImageObject.GetComponent<RectTransform>();
            rect.sizeDelta = image1.rectTransform.sizeDelta;
            rect.SetPivot(pivot);
            rect.localPosition = this.image1.rectTransform.localPosition + new Vector3(offset.x, offset.y, 0);
            rect.localScale = new Vector3(initScale, initScale, initScale);
            rect.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Kills tweens before clearing children, because the kill looks tweens up by the hash
        /// codes of transforms that ClearChildren removes.
        /// </summary>
        void ClearExistBGImageObject()
        {
            KillTweenOfBGImages();
            this.layerContainer.ClearChildren();
            layerBackContainer.ClearChildren();
        }

        /// <summary>
        /// GetComponentsInChildren includes layerContainer itself, so the Legacy sequence keyed by
        /// the container's hash is killed along with the per-image tweens.
        /// </summary>
        void KillTweenOfBGImages()
        {
            var components = this.layerContainer.GetComponentsInChildren<Transform>();
            foreach (Transform transformObject in components)
            {
                ActiveTweenPool.Instance.Kill(transformObject.GetHashCode());
            }
        }

        /// <summary>
        /// Places one image per path, each at BackgroundScale with the entry's pivot and offset. No
        /// tweens are created.
        /// </summary>
        void AttachStaticBGImageObjects(TextureData data, List<string> texturePaths)
        {
            float initScale = data.BackgroundScale;
            Vector2 pivot = data.Pivot;
            Vector2 offset = data.Offset;

            foreach (var texturePath in texturePaths)
            {
                var newObj = CreateBGImageObject("bgImage",
                                                 BundleResources.Load<Sprite>(texturePath));
                newObj.transform.SetParent(this.layerContainer.transform);
                ResetBGImageObject(ref newObj, initScale, pivot, offset);
            }
        }

        /// <summary>
        /// Wraps the images in a single bgLayer under layerContainer. Each image gets an endless
        /// yoyo scale tween, registered in ActiveTweenPool under its own transform's hash.
        /// </summary>
        void AttachYoyoBGImageObjects(TextureData data, List<string> texturePaths)
        {
            float initScale = data.YoyoStartScale;
            float endScale = data.YoyoEndScale;
            Vector2 offset = data.Offset;
            Vector2 pivot = data.Pivot;
            float duration = data.YoyoDuration;
            Ease ease = data.YoyoScaleEase;

            var bgLayer = new GameObject("bgLayer", typeof(RectTransform));
            bgLayer.transform.SetParent(this.layerContainer, false);

            for (int index = 0; index < texturePaths.Count; ++index)
            {
                string texturePath = texturePaths[index];
                var newObj = CreateBGImageObject("bg" + index,
                                                 BundleResources.Load<Sprite>(texturePath));
                newObj.transform.SetParent(bgLayer.transform);
                ResetBGImageObject(ref newObj, initScale, pivot, offset);

                var bgRect = newObj.GetComponent<RectTransform>();
                // Half the duration per direction, because a yoyo loop plays forward and then
                // backward: YoyoDuration 2 gives 1 s up and 1 s down.
                var tweener = bgRect.DOScale(endScale,
                    duration * 0.5f).SetLoops(-1, LoopType.Yoyo).SetEase(ease);

                ActiveTweenPool.Instance.Add(newObj.transform.GetHashCode(), tweener);
            }
        }

        /// <summary>
        /// Builds NumTunnellingImages layers, each holding a copy of every image. Each layer starts
        /// at a different point of the same looping sequence, so copies at different zoom stages
        /// overlap and form a tunnel.
        /// </summary>
        void AttachZoomAndFadeBGImageObjects(TextureData data, List<string> texturePaths)
        {
            float startScale = data.ZoomStartScale;
            float endScale = data.ZoomEndScale;
            Vector2 pivot = data.Pivot;
            Vector2 offset = data.Offset;
            Ease ease = data.ScaleEase;
            Ease easeAlpha = data.FadeEase;
            int numTunnellingImages = data.NumTunnellingImages;
            var zoomDuration = data.ZoomDuration * data.FadeTiming;
            var fadeDuration = data.ZoomDuration * (1 - data.FadeTiming);
            GameObject[] bgLayers = new GameObject[numTunnellingImages];

            //overlap image
            for (int tunnelIndex = 0; tunnelIndex < numTunnellingImages; ++tunnelIndex)
            {
                var bgLayer = bgLayers[tunnelIndex];
                bgLayer = new GameObject("bgLayer" + tunnelIndex, typeof(RectTransform));
                bgLayer.transform.SetParent(this.layerContainer, false);

                for (int imageIndex = 0; imageIndex < texturePaths.Count; ++imageIndex)
                {
                    string texturePath = texturePaths[imageIndex];
                    var newObj = CreateBGImageObject("bg" + imageIndex,
                                                     BundleResources.Load<Sprite>(texturePath));
                    newObj.transform.SetParent(bgLayer.transform);
                    ResetBGImageObject(ref newObj, startScale, pivot, offset);
                    var bgRect = newObj.GetComponent<RectTransform>();
                    var bgImage = newObj.GetComponent<Image>();

                    //Generate a tween motion
                    Sequence sequence = DOTween.Sequence();

                    // This layer's offset into the loop. With 4 layers and a 4 s loop, the layers
                    // start at 0, 1, 2 and 3 s.
                    var progress = ((float)tunnelIndex / numTunnellingImages) * (zoomDuration + fadeDuration);
                    // The scale runs for the whole loop. The fade is joined at the start but
                    // delayed by zoomDuration, so it covers only the tail.
                    sequence.Append(bgRect.DOScale(endScale,
                                             zoomDuration + fadeDuration)
                                            .SetEase(ease))
                            .Join(bgImage.DOFade(0,
                                             (fadeDuration))
                                            .SetDelay(zoomDuration)
                                            .SetEase(easeAlpha))
                            .SetLoops(-1)
                            .OnStepComplete(() => 
                            {
                                // At each loop end the copy is restored to opaque and to its start
                                // scale, and its layer becomes the first sibling, so it draws
                                // behind the layers that are still mid-zoom.
                                bgImage.color = Color.white;
                                bgRect.localScale = new Vector3(startScale, startScale, startScale);
                                bgLayer.transform.SetAsFirstSibling();
                            });
                    // Jumps the sequence to this layer's offset and keeps playing from there.
                    sequence.Goto(progress, true);

                    // Registered per image, so the next background change can kill each copy's
                    // sequence individually.
                    ActiveTweenPool.Instance.Add(newObj.transform.GetHashCode(), sequence);
                }
            }
        }

        /// <summary>
        /// On devices with 3D texture support, adds ColorGradingCamera to the game camera if it is
        /// absent and sets its map. Otherwise any existing component is disabled and a warning is
        /// logged.
        /// </summary>
        void AddColorGradingCamera(TextureData data)
        {
            if (SystemInfo.supports3DTextures)
            {
                ColorGradingCamera colorGrading = gameCamera.GetOrAddComponent<ColorGradingCamera>();
                colorGrading.SetColorMap(
                    BundleResources.Load<Texture2D>(data.colorMapPath),
                    data.gradient, data.gradientStrength);
            }
            else
            {
                ColorGradingCamera colorGrading = gameCamera.GetComponent<ColorGradingCamera>();
                if (colorGrading != null)
                {
                    colorGrading.enabled = false;
                }
                Debug.LogWarning("The device does not support 3D texture.");
            }
        }
        
        /// <summary>
        /// Entry point for every background switch. It records the entry and sets the ambience,
        /// then hands Legacy entries to their own routine or rebuilds the front layer container. A
        /// null entry, such as the motion handler passes before any background is set, is ignored.
        /// </summary>
        void ChangeBackgroundInternal(TextureData data, bool enableMotion = true)
        {
            if (data == null)
            {
                return;
            }

            CurrentBackgroundData = data;
            if (MasterAudio.SafeInstance != null)
            {
                if (CurrentBackgroundData.AmbienceName.IsNullOrEmpty())
                {
                    SoundModule.StopAllAmbience();
                }
                else
                {
                    SoundModule.ChangeAmbience(CurrentBackgroundData.AmbienceName);
                }
            }

            // Legacy returns here. Its routine repeats the mask, color grading and glow steps that
            // follow.
            if (data.PresentationType == PresentationType.Legacy)
            {
                //Legacy
                ChangeBackgroundInternalLegacy(data, enableMotion);
                return;
            }

            // Non-Legacy types show only the front layer container.
            layerContainerObj.SetActive(true);
            containerObj.SetActive(false);
            layerBackContainerObj.SetActive(false);

            // Old images and their tweens are removed before the new set is built.
            ClearExistBGImageObject();

            var texturePaths = new List<string>();
            if (data.Elements.Count > 0)
            {
                for (int index = 0; index < data.Elements.Count; ++index)
                {
                    string texturePath = data.Elements[index].TexturePath;
                    texturePaths.Add(texturePath);
                }
            }
            else
            {
                texturePaths.Add(data.backgroundPath);
            }

            // With motion off, every type is built as Static, whatever its PresentationType.
            if (enableMotion)
            {
                switch (data.PresentationType)
                {
                    case PresentationType.Yoyo:
                        AttachYoyoBGImageObjects(data, texturePaths);
                        break;
                    case PresentationType.ZoomAndFade:
                        AttachZoomAndFadeBGImageObjects(data, texturePaths);
                        break;
                    default:
                        /* fall through */
                    case PresentationType.Static:
                        AttachStaticBGImageObjects(data, texturePaths);
                        break;
                }
                
            }
            else
            {
                // Static images carry no tweens; the kill also covers anything still keyed under
                // the container.
                AttachStaticBGImageObjects(data, texturePaths);
                KillTweenOfBGImages();
            }

            //overlap color
            mask.sprite = BundleResources.Load<Sprite>(data.maskPath);
            mask.color = data.maskColor;
            // The notch helper is refreshed after the sprite change, when the mask has one.
            var supportHelper = mask.GetComponent<NotchSupportHelper>();
            if (supportHelper != null)
            {
                supportHelper.Refresh();
            }

            AddColorGradingCamera(data);

            // Both glow images are looked up by scene path on every change. A missing object or
            // Image is skipped.
            var glowOpponent = GameObjectEx.Find("Root/OppnentSideGlow");
            if (glowOpponent != null)
            {
                var image = glowOpponent.GetComponent<Image>();
                if (image != null)
                {
                    image.color = data.opponentGlow;
                }
            }

            var glowMySide = GameObjectEx.Find("Root/MySideGlow");
            if (glowMySide != null)
            {
                var image = glowMySide.GetComponent<Image>();
                if (image != null)
                {
                    image.color = data.myGlow;
                    return;
                }
            }
        }

        /// <summary>
        /// Legacy presentation. With Elements, it builds a back stack of natively sized copies at
        /// their target scales and a front stack that scales each element from 1 to its TargetScale
        /// while fading in from startAlpha. Without Elements, it shows backgroundPath on image1 and
        /// image2 and toggles their DOTweenAnimation components. Mask, color grading and glows are
        /// then applied as in the non-Legacy path.
        /// </summary>
        void ChangeBackgroundInternalLegacy(TextureData data, bool enableMotion)
        {
            if (data.Elements.Count > 0)
            {
                containerObj.SetActive(false);
                layerContainerObj.SetActive(true);
                layerBackContainerObj.SetActive(true);

                KillTweenOfBGImages();
                this.layerContainer.ClearChildren();
                this.layerBackContainer.ClearChildren();

                // Element 0's back copy is created first because every later layer copies its size
                // and position.
                GameObject baseLayer0 = new GameObject("base layer0", typeof(RectTransform));
                baseLayer0.transform.SetParent(layerBackContainer);
                baseLayer0.transform.localPosition = Vector3.zero;
                baseLayer0.transform.localScale = new Vector3(data.Elements[0].TargetScale, data.Elements[0].TargetScale, data.Elements[0].TargetScale);
                baseLayer0.transform.localRotation = Quaternion.identity;
                var baseImage = baseLayer0.AddComponent<Image>();
                baseImage.sprite = BundleResources.Load<Sprite>(data.Elements[0].TexturePath);
                baseImage.SetNativeSize();
                RectTransform baseRect = (RectTransform)baseLayer0.transform;
                baseRect.sizeDelta = image1.rectTransform.sizeDelta;
                baseRect.SetPivot(this.pivot);
                baseRect.localPosition = image1.rectTransform.localPosition;

                // All front tweens are joined into one sequence, so they play together and loop as
                // one.
                Sequence seq = DOTween.Sequence();
                for (int i = 0; i < data.Elements.Count; ++i)
                {
                    GameObject newObj = new GameObject("layer" + i, typeof(RectTransform));
                    newObj.transform.SetParent(this.layerContainer);
                    newObj.transform.localPosition = Vector3.zero;
                    newObj.transform.localScale = Vector3.one;
                    newObj.transform.localRotation = Quaternion.identity;

                    var element = data.Elements[i];

                    Image image = newObj.AddComponent<Image>();
                    image.sprite = BundleResources.Load<Sprite>(element.TexturePath);
                    image.color = new Color(1, 1, 1, this.startAlpha);

                    RectTransform rect = (RectTransform)newObj.transform;
                    rect.GetComponent<RectTransform>().sizeDelta = baseRect.sizeDelta;
                    rect.SetPivot(this.pivot);
                    rect.localPosition = baseRect.localPosition;

                    var targetScale = new Vector3(data.Elements[i].TargetScale, data.Elements[i].TargetScale, data.Elements[i].TargetScale);

                    GameObject backObj;
                    // For i = 0, the base layer created above serves as the back copy.
                    if (i > 0)
                    {
                        backObj = new GameObject("base layer" + i, typeof(RectTransform));
                        backObj.transform.SetParent(this.layerBackContainer);
                        backObj.transform.localPosition = Vector3.zero;
                        backObj.transform.localScale = targetScale;
                        backObj.transform.localRotation = Quaternion.identity;
                        var backImage = backObj.AddComponent<Image>();
                        backImage.sprite = BundleResources.Load<Sprite>(data.Elements[i].TexturePath);
                        backImage.SetNativeSize();
                        var backRect = (RectTransform)backObj.transform;
                        backRect.sizeDelta = baseRect.sizeDelta;
                        backRect.SetPivot(this.pivot);
                        backRect.localPosition = baseRect.localPosition;
                    }
                    else
                    {
                        backObj = baseLayer0;
                    }

                    if (enableMotion)
                    {
                        // An element already at scale 1 gets no tween and is shown opaque at once.
                        if (element.TargetScale.Approximately(1))
                        {
                            image.color = Color.white;
                        }
                        else
                        {
                            Tweener scaleTween = rect.DOScale(element.TargetScale, this.scaleDuration).SetEase(Ease.OutQuad);
                            seq.Join(scaleTween);
                            // Each scaled element adds its own handler. At each loop end, its back
                            // copy snaps to the target scale and then grows by a factor of 1.3/1.2
                            // over a quarter of scaleDuration; a target of 1.2 grows to 1.3.
                            seq.onStepComplete += () =>
                            {
                                backObj.transform.localScale = targetScale;
                                backObj.transform.DOScale(targetScale * 1.3f / 1.2f, this.scaleDuration / 4).SetEase(Ease.OutQuad);
                            };

                            // The fade is added only when layers start translucent.
                            if (this.startAlpha < 1)
                            {
                                var fadeTween = image.DOFade(1, this.fadeDuration).SetEase(Ease.OutQuad);
                                seq.Join(fadeTween);
                            }
                        }
                    }
                }

                if (enableMotion)
                {
                    // Registered under layerContainer's own hash, which KillTweenOfBGImages also
                    // covers.
                    seq.SetLoops(-1);
                    ActiveTweenPool.Instance.Add(this.layerContainer.GetHashCode(), seq);
                }
            }
            else
            {
                // Without Elements, the two-image display is shown and both layer containers are
                // hidden.
                KillTweenOfBGImages();
                layerContainerObj.SetActive(false);
                layerBackContainerObj.SetActive(false);
                containerObj.SetActive(true);

                image1.sprite = BundleResources.Load<Sprite>(data.backgroundPath);
                image2.sprite = image1.sprite;

                // Motion here comes from the DOTweenAnimation components already set up on image1
                // and image2; only their enabled state changes.
                if (enableMotion)
                {
                    this.image1.GetComponent<DOTweenAnimation>().enabled = true;
                    this.image2.GetComponent<DOTweenAnimation>().enabled = true;
                }
                else
                {
                    this.image1.GetComponent<DOTweenAnimation>().enabled = false;
                    this.image2.GetComponent<DOTweenAnimation>().enabled = false;
                }
            }

            mask.sprite = BundleResources.Load<Sprite>(data.maskPath);
            mask.color = data.maskColor;
            var supportHelper = mask.GetComponent<NotchSupportHelper>();
            if (supportHelper != null)
            {
                supportHelper.Refresh();
            }

            // Same color grading steps as AddColorGradingCamera, except that an existing component
            // is switched off through SetActive.
            if (SystemInfo.supports3DTextures)
            {
                ColorGradingCamera colorGrading = gameCamera.GetOrAddComponent<ColorGradingCamera>();
                colorGrading.SetColorMap(
                    BundleResources.Load<Texture2D>(data.colorMapPath),
                    data.gradient, data.gradientStrength);
            }
            else
            {
                ColorGradingCamera colorGrading = gameCamera.GetComponent<ColorGradingCamera>();
                if (colorGrading != null)
                {
                    colorGrading.SetActive(false);
                }
                Debug.LogWarning("The device does not support 3D texture.");
            }

            var glowOpponent = GameObjectEx.Find("Root/OppnentSideGlow");
            if (glowOpponent != null)
            {
                var image = glowOpponent.GetComponent<Image>();
                if (image != null)
                {
                    image.color = data.opponentGlow;
                }
            }

            var glowMySide = GameObjectEx.Find("Root/MySideGlow");
            if (glowMySide != null)
            {
                var image = glowMySide.GetComponent<Image>();
                if (image != null)
                {
                    image.color = data.myGlow;
                }
            }
        }

        /// <summary>
        /// Negative or out-of-range indices do nothing. Otherwise it reads the current motion
        /// setting and applies the entry.
        /// </summary>
        void ChangeBackgroundByIndex(int index)
        {
            if (index < 0)
            {
                return;
            }

            if (index < data.Count)
            {
                var enableMotion = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.BattlefieldBackgroundMotion).GetValueBool();
                ChangeBackgroundInternal(data[index], enableMotion);
            }
        }
        #endregion

        /// <summary>
        /// Applies the first entry whose name matches and returns true. When none matches, entry 0
        /// is applied anyway and false is returned. With an empty list, nothing changes.
        /// </summary>
        public bool ChangeBackground(string newBgName)
        {
            var enableMotion = GraphicsConfig.GetConfigValue(GraphicsConfigModule.ConfigType.BattlefieldBackgroundMotion).GetValueBool();

            foreach(var item in data)
            {
                if (item.name == newBgName)
                {
                    ChangeBackgroundInternal(item, enableMotion);
                    return true;
                }
            }

            if (data.Count > 0)
            {
                ChangeBackgroundInternal(data[0], enableMotion);
            }

            return false;
        }

        /// <summary>
        /// Renders this object into a GraphicRenderTexture, adding that component if absent. When
        /// notch support is enabled and a NotchSupport is found above, the rect is first widened by
        /// the notch margins.
        /// </summary>
        public void RenderNow()
        {
            var graphicRenderTexture = gameObject.GetOrAddComponent<GraphicRenderTexture>();

            var target = gameObject.GetComponent<RectTransform>();
            if (NotchSupport.Enabled)
            {
                var notchSupport = gameObject.transform.GetComponentInParent<NotchSupport>(); // find notch support value from root of ui canvas.
                if (notchSupport != null)
                {
                    // A negative offsetMin moves the lower-left corner outward and a positive
                    // offsetMax moves the upper-right corner outward, so the rect extends past its
                    // parent by the margins times MarginRatio. Zero margins leave it flush.
                    target.offsetMin = -new Vector2(notchSupport.MarginRight, notchSupport.MarginBottom) * notchSupport.MarginRatio;
                    target.offsetMax = new Vector2(notchSupport.MarginLeft, notchSupport.MarginTop) * notchSupport.MarginRatio;
                }
            }

            graphicRenderTexture.Target = target;
            Camera.SetupCurrent(Camera.main); // set MainCamera as current camera for send rendering data to GraphicsRenderTexture's camera.
            graphicRenderTexture.RenderNow();
        }

        /// <summary>
        /// Shows the cutscene overlay at its current color and hides the ScreenEffect object under
        /// the root. ControlOverlay makes ScreenEffect active again.
        /// </summary>
        public void CoverOverlay()
        {
            cutsceneOverlay.gameObject.SetActive(true);

            var overlayRoot = transform.root.FindChildByName("ScreenEffect").gameObject;
            overlayRoot.SetActive(false);
        }

        /// <summary>
        /// Fades the cutscene overlay to endAlpha, starting from startAlpha when isCustomStart is
        /// set and from its current alpha otherwise. The tween is returned so callers can chain or
        /// kill it. On completion onComplete runs first; then the overlay is deactivated if it
        /// faded to about 0, so a fade-out leaves it inactive and a fade-in leaves it shown.
        /// </summary>
        public Tween ControlOverlay(float endAlpha, float duration, bool isCustomStart,
                                    float startAlpha, Action onComplete)
        {
            var overlayRoot = transform.root.FindChildByName("ScreenEffect").gameObject;
            overlayRoot.SetActive(true);

            cutsceneOverlay.gameObject.SetActive(true);
            if (isCustomStart)
            {
                cutsceneOverlay.color = cutsceneOverlay.color.OverrideAlpha(startAlpha);
            }

            var tweener = cutsceneOverlay.DOFade(endAlpha, duration).OnComplete(() =>
            {
                if (onComplete != null)
                {
                    onComplete.Invoke();
                }

                if (endAlpha.Approximately(0))
                {
                    cutsceneOverlay.gameObject.SetActive(false);
                }
            });
            return tweener;
        }

        /// <summary>
        /// Registers with GameSystem on wake. OnDestroy unregisters, but skips this once GameSystem
        /// is no longer initialized.
        /// </summary>
        [UnityHandler]
        void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        [UnityHandler]
        void OnDestroy()
        {
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        /// <summary>
        /// Unity calls Start after Awake, so Initialize and the first background change happen
        /// after registration.
        /// </summary>
        [UnityHandler]
        void Start()
        {
            Initialize();
        }

        /// <summary>
        /// Reacts only to the background motion setting. It rebuilds the current entry with the new
        /// flag, which clears and recreates the images and their tweens.
        /// </summary>
        [Handler]
        void OnHandle(GraphicsConfigModule.GraphicsConfigChangedBroadcast msg)
        {
            if (msg.ConfigType != GraphicsConfigModule.ConfigType.BattlefieldBackgroundMotion)
            {
                return;
            }

            var enableMotion = msg.ConfigValue.GetValueBool();
            ChangeBackgroundInternal(CurrentBackgroundData, enableMotion);
        }
        
        /// <summary>
        /// Target named by the OnInspectorGUI and InlineButton attributes on the inspector fields;
        /// its body is empty.
        /// </summary>
        void OnChangeBackground()
        {
        }
    }
}
