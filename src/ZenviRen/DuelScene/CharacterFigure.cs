/*
 * Shows one character's card art as a camera-facing billboard on the duel board and builds the
 * tweens that animate it. Initialize must run first: it loads the sprite, gives Image and Glow
 * their own material copies, stores the base scale and places the billboard. Later calls use that
 * state. StartIdleAnimation, the graphics broadcast handler and the glow methods each keep a
 * single tween slot and kill the old tween before starting a new one. Clear reverses the Awake
 * registration and destroys the material copies.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Melvezo;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;
using ZenviRen.AssetBundle;
using DG.Tweening;
using IxmeZa;
using static ZenviRen.Data.DB;
using ZenviRen.CommonTools;
using static ZenviRen.GraphicsConfigModule;

namespace ZenviRen.DuelScene
{
    public partial class CharacterFigure : MonoBehaviour
    {
        // 캐릭터 빌보드 구성: Billboard/Figure/Image, Glow
        [SerializeField] public Transform Billboard;
        [SerializeField] public Transform Transform;
        [SerializeField] public Image Image;
        [SerializeField] public Image Glow;
        /// <summary>
        /// Resolved with GetComponentInParent on every access rather than cached.
        /// </summary>
        public Character Character => GetComponentInParent<Character>();
        [SceneObject("Root/GameCamera")] private Camera gameCamera;
        private Vector3 initialScale;
        /// <summary>
        /// World-space height of the image, measured in InitializeBillboards and used to lift the
        /// billboard by half of it.
        /// </summary>
        private float quadLength;
        private Tween glowTween;
        private Tween idleTween;
        /// <summary>
        /// Set when a shake starts and cleared by the shake's final callback, so overlapping shake
        /// requests are refused.
        /// </summary>
        private bool onShakePlaying;

        public Material DefaultImageMaterial { get; private set; }
        public Material DefaultGlowMaterial { get; private set; }

        public bool SelectedGlowActive { get; private set; }

        [UnityHandler]
        private void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        public void Initialize(string cardName)
        {
            Sprite image;

            {
                Image.SetActive(false);
            }
            {
                Glow.SetActive(false);
            }
            {
                image = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");
                Image.sprite = image;
                Glow.sprite = image;
            }
            {
                Image.type = Image.Type.Simple;
                Image.fillAmount = 0;
                // Instantiate gives this figure its own material, so overlay keywords and float
                // properties set later do not leak to other images sharing the original; DontSave
                // keeps the copies out of saved data, and Clear destroys them.
                DefaultImageMaterial = Instantiate(Image.material);
                DefaultImageMaterial.hideFlags = HideFlags.DontSave;
                Image.material = DefaultImageMaterial;
                DefaultGlowMaterial = Instantiate(Glow.material);
                DefaultGlowMaterial.hideFlags = HideFlags.DontSave;
                Glow.material = DefaultGlowMaterial;
            }

            // Glow starts fully transparent so TurnOnSelectedGlow fades it in from zero.
            Glow.color = new Color(1, 1, 1, 0);
            // Captured once so StartIdleAnimation can reset to it; restarting the loop never
            // compounds the scale.
            initialScale = Transform.localScale;
            InitializeBillboards();
        }

        void InitializeBillboards()
        {
            Vector2 size;

            {
                size = Slot.GetSize();
            }
            {
                var worldCorners = new Vector3[4];
                Image.rectTransform.GetWorldCorners(worldCorners);
                // GetWorldCorners fills bottom-left then top-left first, so this difference is the
                // image's height in world units.
                var worldSize = worldCorners[1] - worldCorners[0];
                quadLength = worldSize.magnitude;

                // Looks along the camera's forward direction instead of at the camera, so the
                // billboard lies parallel to the view plane.
                Billboard.transform.LookAt(Billboard.transform.position + gameCamera.transform.forward, gameCamera.transform.up);
            }
            {
                // Self space, so after the rotation this lifts the billboard along its own up
                // axis.
                Billboard.transform.Translate(new Vector3(0, quadLength * 0.5f));

                // World-space offset scaled by slot size; a slot of (10, 20) moves it +1 on x and
                // -8 on z.
                Billboard.transform.Translate(new Vector3(size.x / 10, 0, -size.y * 4 / 10), Space.World);
            }
        }

        public void Clear()
        {
            {
                GameSystem.UnregisterObject(this);
            }
            {
                Destroy(DefaultImageMaterial);
            }
            {
                Destroy(DefaultGlowMaterial);
            }
            {
                if (idleTween != null)
                    idleTween.Kill();
            }
        }

        public Tween RequestShake(float duration, float shakeStrength, int shakeVibrato)
        {
            // Returns null for a non-positive duration or while a shake is running, so callers
            // must handle a null tween.
            if (duration > 0 && onShakePlaying == false)
            {
                onShakePlaying = true;
            }
            else
            {
                return null;
            }

            var sequence = DOTween.Sequence();
            sequence.Append(Image.transform.DOShakePosition(duration, shakeStrength, shakeVibrato, 90f, false, true))
                .AppendCallbackFix(() => onShakePlaying = false);
            return sequence;
        }

        public Tween CreateMaterialPropertyTween(float start, float end, float duration, string propertyName)
        {
            // Sets the start value immediately, so the property is already correct while the tween
            // waits in a sequence.
            Image.material.SetFloat(propertyName, start);

            return DOTweenEx.ToFloat(start, end, duration, value => Image.material.SetFloat(propertyName, value));
        }

        public void StartIdleAnimation()
        {

            {
                Transform.localScale = initialScale;
                // Delay = 2D - (t mod 2D) + (2D/30)·k, with D the idle duration and k an integer
                // 0–29. With D=1, t=5.3 and k=15, the delay is 0.7 + 1.0 = 1.7. Figures start on
                // the next full yoyo cycle, each shifted by a random step.
                idleTween = Transform.DOScale(initialScale * PresentationDataRepository.Data.Character.CharacterIdleScale, PresentationDataRepository.Data.Character.CharacterIdleDuration)
                    .SetEase(PresentationDataRepository.Data.Character.CharacterIdleEase)
                    .SetLoops(-1, LoopType.Yoyo)
                    .SetDelay(PresentationDataRepository.Data.Character.CharacterIdleDuration * 2 - (Time.timeSinceLevelLoad % (PresentationDataRepository.Data.Character.CharacterIdleDuration * 2)) + (PresentationDataRepository.Data.Character.CharacterIdleDuration * 2 / 30 * UnityEngine.Random.Range(0, 30)));
            }
        }

        public void StopIdleAnimation()
        {
            if(idleTween != null)
                idleTween.Kill();
        }

        [Handler]
        void OnQualityChanged(GraphicsConfigChangedBroadcast msg)
        {
            // A true CharacterScaling value restarts the idle loop from the base scale; false
            // kills it.
            if (msg.ConfigType == ConfigType.CharacterScaling)
            {
                if(!msg.ConfigValue.GetValueBool())
                {
                    StopIdleAnimation();
                }
                else
                {
                    StartIdleAnimation();
                }
            }
        }
        public void TurnOnSelectedGlow()
        {
            Glow.SetActive(true);

            ClearGlowTween();

            // Alpha is forced to zero each time, so the fade always runs from transparent even if
            // a fade-out was midway.
            Glow.color = Glow.color.OverrideAlpha(0);
            glowTween = Glow.DOFade(1, 0.15f);
            SelectedGlowActive = true;
            Presentation.Holder.Add(glowTween);
        }
        public void TurnOffSelectedGlow()
        {
            // Skipping when already off avoids starting a fade that would hide the glow again.
            if (!SelectedGlowActive)
                return;

            ClearGlowTween();

            glowTween = Glow.DOFade(0, 0.15f);
            // Killing this tween from TurnOnSelectedGlow does not fire OnComplete, so a quick
            // re-select keeps Glow active.
            glowTween.OnComplete(() => Glow.SetActive(false));
            SelectedGlowActive = false;
            Presentation.Holder.Add(glowTween);


        }

        void ClearGlowTween()
        {
            if (glowTween != null)
            {
                glowTween.Kill();
            }
        }

        public Tween CreateDamagedColorBlink(Tween formerTween, float duration)
        {
            Sequence s = DOTween.Sequence();

            // Join places the next tween at the start of the last appended item, so the white tint
            // runs alongside formerTween. With duration 0.9 and a formerTween lasting 0.5, white
            // covers 0–0.3. The overlay rises over 0.5–0.8. Red and the overlay falloff cover
            // 0.8–1.1, and the overlay is switched off at 1.1.
            s.Append(formerTween);

            float blinkDuration = duration / 3;

            s.Join(Image.DOColor(Color.white, blinkDuration));
            s.AppendCallbackFix(() => SetActiveOverlayColor(true));
            s.Join(CreateOverlayColorTween(0, 1, blinkDuration));

            s.Append(Image.DOColor(Color.red, blinkDuration));
            s.Join(CreateOverlayColorTween(1, 0, blinkDuration));
            s.AppendCallbackFix(() => SetActiveOverlayColor(false));

            return s;
        }

        private void SetActiveOverlayColor(bool active)
        {
            if (active)
            {
                Image.material.SetFloat("_UseOverlayColor", 1);
                Image.material.EnableKeyword("USE_OVERLAY_COLOR");
                return;
            }

            Image.material.SetFloat("_UseOverlayColor", 0);
            Image.material.DisableKeyword("USE_OVERLAY_COLOR");
            // Turning the overlay off also resets the tint, undoing the red from the blink.
            Image.color = Color.white;
        }

        Tween CreateOverlayColorTween(float start, float end, float duration)
        {
            return CreateMaterialPropertyTween(start, end, duration, "_OverlayRatio");
        }

        public void ApplyMask()
        {
            string cardName = this.Character.Card.Name;
            PlayableDirectorHelper director;

            {
                Sprite maskSprite = AssetBundleManager.LoadCardAsset<Sprite>(cardName, "billboard");

                director = DirectorTool.PlayOnce("Prefabs/FX/Fx_Duel_FigureMask_N", Billboard);
                // Placed just after the figure among Billboard's children, so the mask draws over
                // it.
                director.transform.SetSiblingIndex(Transform.GetSiblingIndex() + 1);
                var imageMask = director.transform.FindChildByName<Image>("ImageMask");
                imageMask.sprite = maskSprite;
            }

            {
                var glowImage = Billboard.FindChildByName("Glow");
                // A copy of the Glow image is made the figure's first child, so it draws behind
                // the figure's other children and fades in over one second. Character takes
                // ownership of it and of the effect for cleanup.
                var glowCopy = Instantiate(glowImage, Transform);

                var image = glowCopy.GetComponent<Image>();
                image.color = image.color.OverrideAlpha(0);
                image.DOFade(1, 1);

                glowCopy.SetAsFirstSibling();
                glowCopy.SetActive(true);
                this.Character.AddDespawnObject(director.gameObject);
                this.Character.AddDestroyObject(glowCopy.gameObject);
            }
        }

        public float PlayDestroy()
        {
            GameObject effect = EffectTool.PlayOnce("Prefabs/FX/Fx_Billboard_Break_Morph_V2", Transform, true);

            EffectController effectController;

            effectController = effect.GetComponent<EffectController>();

            // Returns the effect's duration so callers can wait for it; without an
            // EffectController the wait is zero.
            if (effectController != null)
            {
                return effectController.Duration;
            }

            return 0;
        }
    }
}
