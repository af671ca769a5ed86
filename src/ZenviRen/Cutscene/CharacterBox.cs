/*
 * Builds and animates a cutscene panel for one character. An initializer picks a sprite, places a
 * face pivot, sizes the box from a template, chooses a color or battlefield background, sets the
 * name text and starts a looping idle scale tween. That tween is stored in ActiveTweenPool under
 * the figure image's hash code. Later calls find the same pooled tween to pause, resume or replace
 * it while they cross-fade a new figure, move the box to another template, or slide it in and out
 * from an offscreen point derived from the template's vanish point. Each animated method
 * increments CutsceneController's playing-shot count before it starts and decrements it when its
 * tween completes. A public Initialize overload must run before the play and change methods,
 * because they read template, offscreenPosition, FacePivot, Background and the pooled idle tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Melvezo;
using ZenviRen.Data;
using ZenviRen.AssetBundle;
using ZenviRen.DuelScene;
using IxmeZa;
using static TextTranslatorEx;
using EvtaRel.Data;
using MVTCG.Network;
using Sirenix.OdinInspector;
using ZenviRen.CommonTools;
using ZenviRen.Sound;
using ZenviRen.Localization;
using ZenviRen.UI.Modal;

namespace ZenviRen.Cutscene
{
    using static ZenviRen.Data.DB;
    public partial class CharacterBox : MonoBehaviour
    {
        /// <summary>
        /// Character key: the card name, or the full string passed to the string overload,
        /// including any text after a backslash. The literal "Me" makes the private Initialize use
        /// the player avatar for face data and the server user name for the label.
        /// </summary>
        public string Name { get; private set; }
        public RectTransform FigureTransform { get => this.figureImage.rectTransform; }
        /// <summary>
        /// An empty child of the figure image, created in the private Initialize at the face
        /// position from card view data. ChangeCharacter moves it, and GetSpeechBubbleOffset
        /// measures from it.
        /// </summary>
        public RectTransform FacePivot { get; private set; }
        public Vector3 LocalCenterPosition
        {
            get
            {
                var rectTransform = gameObject.GetComponent<RectTransform>();

                // Only the Y component is set, to half the rect width. For a box 200 units wide
                // this returns (0, 100, 0).
                return new Vector3(0.0f, rectTransform.rect.width * 0.5f, 0.0f);
            }
        }
        /// <summary>
        /// CurrentPlacement casts this to CharacterBoxPlacement; values outside the enum fall back
        /// to LeftTop.
        /// </summary>
        public int CharacterBoxIndex { get; set; }
        /// <summary>
        /// Set from the card asset load in the CardData paths; ChangeImage instead copies the
        /// current global resolution.
        /// </summary>
        public CardDataImageResolution CharacterImageResolution { get; set; }

        private void Awake()
        {
            GameSystem.RegisterObject(this);
        }

        private void OnDestroy()
        {
            // Unregistration is skipped once GameSystem is no longer initialized, for example when
            // the box is destroyed after the system has shut down.
            if (GameSystem.IsInitialized == true)
            {
                GameSystem.UnregisterObject(this);
            }
        }

        /// <summary>
        /// Entry point for names without card data, so the about-character button stays hidden.
        /// </summary>
        public void Initialize(string name, string imagePath, CharacterBoxTemplate template_)
        {
            aboutCharacterButton.SetActive(false);

            Name = name;

            // The alias key is the part of the name before the first backslash. For "Hero\Alt" the
            // index is 4 and the key is "Hero"; with no backslash the whole name is used.
            var aliasPathIndex = name.IndexOf("\\");
            var aliasNameLength = aliasPathIndex == -1 ? name.Length : aliasPathIndex;
            Sprite sprite = BundleResources.Load<Sprite>(imagePath);
            // A missing image falls back to the bundle's "Dummy" sprite, so the private Initialize
            // always receives a sprite from this path.
            if (sprite == null)
            {
                sprite = BundleResources.Load<Sprite>("Dummy");
            }

            Initialize(sprite, name.Substring(0, aliasNameLength), template_);
        }

        public void Initialize(CardData cardData, CharacterBoxTemplate template_)
        {
            // Each call to this overload adds one more click listener to the button.
            aboutCharacterButton.SetActive(true);
            aboutCharacterButton.onClick.AddListener(OnClickAboutCharacterButton);
            Name = cardData.name;

            // Loads the character sprite by card name and records the resolution actually
            // returned.
            var characterImage = AssetBundleManager.LoadCardAsset<Sprite>(cardData.name, "character", out var resolution);
            CharacterImageResolution = resolution;
            Initialize(characterImage, cardData.currentAliasKey, template_);
        }

        private void Initialize(Sprite sprite, string aliasNameKey, CharacterBoxTemplate template_)
        {
            string faceCardName = this.Name;
            // "Me" is swapped for the avatar's card name only for the face lookup below; Name
            // itself stays "Me".
            if (faceCardName == "Me")
            {
                AssetBundleManager.FindPlayerAvatarName(ref faceCardName);
            }

            // The pivot is parented to the figure image and given identity rotation and unit
            // scale. Its position is then expressed in the figure's local space, scaled by
            // OLDTOCARD_RATIO.
            FacePivot = new GameObject("Face Pivot").AddComponent<RectTransform>();
            this.FacePivot.SetParent(this.figureImage.transform);
            this.FacePivot.localPosition = DB.CardDataRepository.FindCardViewFaceData(faceCardName).FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;
            this.FacePivot.localRotation = Quaternion.identity;
            this.FacePivot.localScale = Vector3.one;

            CharacterBoxOffsetData characterBoxOffsetData = DB.CardDataRepository.FindCharacterBoxOffsetData(this.Name);

            // The template must be assigned before InitializeOffscreenPosition, which reads its
            // vanish point and corners.
            this.template = template_;
            this.InitializeOffscreenPosition();

            var rectTransform = gameObject.GetComponent<RectTransform>();
            var templateRectTransform = template_.GetComponent<RectTransform>();
            // The box takes the template's size and starts at the offscreen point; PlayAppearance
            // later moves it to the template position.
            rectTransform.sizeDelta = templateRectTransform.sizeDelta;
            rectTransform.localPosition = this.offscreenPosition;

            CharacterBoxBackgroundType backgroundType = template.BackgroundType;
            // The battlefield background is used only when the template asks for it and a sprite
            // can be loaded. Otherwise, and for every other template type, the character's offset
            // background color is used.
            if (backgroundType == CharacterBoxBackgroundType.BattlefieldBackground)
            {
                bool succesToChangeBattlefieldBachground = TrySetBGAsBattlefieldBackground();
                if (succesToChangeBattlefieldBachground == false)
                {
                    this.ChangeToColorBackground((Color)characterBoxOffsetData.BackgroundColor);
                }
            }
            else
            {
                this.ChangeToColorBackground((Color)characterBoxOffsetData.BackgroundColor);
            }

            this.nameText.font = FontManager.FindFont(LocalizationDataRepository.TargetLanguage, FontPurpose.Comics);
            // For "Me" a non-empty server user name is shown directly; an empty one falls back to
            // the translated alias key, as for other characters.
            if (Name == "Me")
            {
                ServerDataModule serverData = GameSystem.FindModule<ServerDataModule>();
                if (serverData.UserName.IsNullOrEmpty() == false)
                {
                    this.nameText.CheckDefaultFont().text = serverData.UserName;
                }
                else
                {
                    this.nameText.SetTextTranslator(aliasNameKey);
                }
            }
            else
            {
                this.nameText.SetTextTranslator(aliasNameKey);
            }

            this.figureImage.sprite = sprite;
            // The figure is resized to the common card image height before the per-character
            // position and scale are applied.
            this.figureImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

            // Large templates use the large position and scale from the offset data; all others
            // use the small ones.
            SerializableVector2 figurePosition = template_.IsLargeType() == true ? characterBoxOffsetData.FigurePositionLarge : characterBoxOffsetData.FigurePositionSmall;

            this.figureImage.rectTransform.anchoredPosition = (Vector2)figurePosition;
            this.figureImage.rectTransform.localScale = (template_.IsLargeType() == true ? characterBoxOffsetData.CharacterLargeScale : characterBoxOffsetData.CharacterSmallScale).ToVector3();
            var tween = this.CreateIdleTween(this.figureImage.rectTransform, this.figureImage.rectTransform.transform.localScale);
            // The pool key is the figure image's hash code. ChangeImage, ChangeCharacter and
            // PlayTransformationAs look the idle tween up with the same key.
            ActiveTweenPool.Instance.Add(this.figureImage.GetHashCode(), tween);
        }

        /// <summary>
        /// Returns an endless yoyo pulse between the current scale and a uniform target. The target
        /// is the idle scale rate times startScale.x; a rate of 1.05 with start x 0.8 gives 0.84 on
        /// every axis.
        /// </summary>
        private Tweener CreateIdleTween(RectTransform figure, Vector3 startScale)
        {
            float scaleRate = DB.CutsceneDataRepository.PresentationData.CharacterBoxIdleScale;
            float duration = DB.CutsceneDataRepository.PresentationData.CharacterBoxIdleDuration;
            scaleRate *= startScale.x;

            Tweener tween = figure.DOScale(scaleRate, duration).SetEase(Ease.InOutQuad);
            tween.SetLoops(-1, LoopType.Yoyo);
            // Jumps to a random time within one cycle, so each box starts its pulse at a different
            // phase.
            tween.Goto(UnityEngine.Random.Range(0.0f, duration), true);

            return tween;
        }

        /// <summary>
        /// Finds a point along the vanish direction where the whole template rect lies beyond the
        /// canvas edge. The transform is moved temporarily to search and is restored at the end.
        /// </summary>
        private void InitializeOffscreenPosition()
        {
            Vector3 direction = this.template.VanishPoint.anchoredPosition3D;
            direction.z = 0.0f;
            // Only the XY direction of the vanish point matters; its length is normalized away.
            direction.Normalize();

            Vector3[] templateCorners = new Vector3[4];
            RectTransform templateRectTransform = this.template.GetComponent<RectTransform>();
            templateRectTransform.GetLocalCorners(templateCorners);

            Canvas parentCanvas = this.gameObject.GetComponentInParent<Canvas>();
            // Half the canvas size projected on the direction gives the distance from the center
            // to the edge along that direction.
            float parentSize = Mathf.Abs(Vector3.Dot(direction, parentCanvas.GetSize() / 2.0f));

            Vector3 originalPosition = this.transform.localPosition;
            this.transform.localPosition = this.template.transform.localPosition;
            // The step is a quarter of the box's current sizeDelta projected on the direction. For
            // direction (1,0) and width 800 the step is 200.
            float radius = Mathf.Abs(Vector3.Dot(direction, this.gameObject.GetComponent<RectTransform>().sizeDelta) / 4.0f);
            
            // Starting at the template position, the loop steps until all four template corners
            // project past the edge. With a 1920-wide canvas (edge 960), corners at ±400 and step
            // 200, it stops at x=1400: there the corners sit at 1000 and 1800, while at 1200 one
            // is still at 800.
            while (true)
            {
                this.transform.localPosition += radius * direction;
                bool overScreen = true;

                foreach (var corner in templateCorners)
                {
                    float cornerSize = Mathf.Abs(Vector3.Dot(direction, corner + this.transform.localPosition));
                    overScreen &= cornerSize > parentSize;
                }

                if (overScreen == true)
                {
                    this.offscreenPosition = this.transform.localPosition;
                    break;
                }
            }

            this.transform.localPosition = originalPosition;
        }

        public void ChangeBGSpriteTo(Sprite sprite)
        {
            // A null sprite leaves the current background unchanged.
            if (sprite == null)
                return;

            this.Background.Image.ChangeSpriteTo(sprite);
        }

        public void ChangeBGColorTo(Color color)
        {
            this.Background.Image.ChangeColorTo(color);
        }

        public void ChangeToColorBackground(Color color)
        {
            // Replaces the background wrapper around the same background Image component with a
            // color-only one.
            this.Background = new CharacterBoxColorBackground(this.backgroundImage, color);
        }

        public void ChangeToBattlefieldBackground()
        {
            // When no battlefield sprite is available, the current background is kept as it is.
            Sprite bgSprite = GetBattlefieldBackgroundSprite();

            if (bgSprite != null)
            {
                this.Background = new CharacterBoxBattlefieldBackground(this.backgroundImage, bgSprite);
                ChangeBGColorTo(Color.white);
                this.OverlapBGCornerAndPlacement();
            }
        }

        public void ChangeToImageBackground(Sprite sprite)
        {
            // Unlike the battlefield variant, the sprite is used without a null check.
            this.Background = new CharacterBoxImageBackground(this.backgroundImage, sprite);
            ChangeBGColorTo(Color.white);
            this.OverlapBGCornerAndPlacement();
        }

        /// <summary>
        /// Cross-fades the figure to a sprite loaded by path, keeping the current position and
        /// scale.
        /// </summary>
        public void ChangeImage(string imagePath)
        {
            Sprite sprite = BundleResources.Load<Sprite>(imagePath);

            // When the path fails to load, the card asset "Dummy" is used.
            if (sprite == null)
            {
                sprite = AssetBundleManager.LoadCardAsset<Sprite>("Dummy", "character");
            }
            this.CharacterImageResolution = CardDataImageInfo.CurrentImageResolution;

            // A clone of the figure under the same parent fades in while the original fades out.
            // Both tweens use the same duration and linear ease.
            Image newImage = UnityEngine.Object.Instantiate(this.figureImage, this.figureImage.transform.parent);
            newImage.sprite = sprite;

            var changeImageDuration = DB.CutsceneDataRepository.PresentationData.CharacterBoxChangeImageDuration;
            CutsceneController.IncreasePlayingShotCount();

            var idleTween = ActiveTweenPool.Instance.FindTween(this.figureImage.GetHashCode());
            // The idle pulse is paused, not killed, so it resumes from its current state when the
            // fade ends.
            idleTween.Pause();

            // Runs when the original has faded out. It copies the clone's sprite and native size
            // onto the original, restores full opacity, removes the clone, resumes the idle pulse
            // and releases the shot count.
            void onComplete()
            {
                this.figureImage.sprite = sprite;
                this.figureImage.color = Color.white;
                this.figureImage.rectTransform.sizeDelta = newImage.rectTransform.sizeDelta;

                UnityEngine.Object.Destroy(newImage.gameObject);
                idleTween.Play();
                CutsceneController.DecreasePlayingShotCount();
            }

            // The clone takes the sprite's native size, which the original adopts on completion.
            // This path does not resize to the card image height.
            newImage.SetNativeSize();
            newImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            newImage.DOFade(1.0f, changeImageDuration).SetEase(Ease.Linear);
            this.figureImage.DOFade(0.0f, changeImageDuration).SetEase(Ease.Linear).OnComplete(onComplete);
        }

        /// <summary>
        /// Replaces the character in place: background color, typed-out name, face pivot and figure
        /// all change over one shared duration.
        /// </summary>
        public void ChangeCharacter(CardData cardData)
        {
            this.Name = cardData.name;

            var changeImageDuration = DB.CutsceneDataRepository.PresentationData.CharacterBoxChangeImageDuration;
            CutsceneController.IncreasePlayingShotCount();
            CharacterBoxOffsetData characterBoxOffsetData = DB.CardDataRepository.FindCharacterBoxOffsetData(cardData.name);
            
            // Only a color background is re-tinted to the new character's color; battlefield and
            // image backgrounds are kept.
            if(this.Background.BackgroundType() == CharacterBoxBackgroundType.Color)
                this.Background.Image.ImageComponent.DOColor((Color)characterBoxOffsetData.BackgroundColor, changeImageDuration).SetEase(Ease.Linear);
                
            string translatedName = DB.LocalizationDataRepository.TranslateText(cardData.currentAliasKey);
            this.nameText.DOText(translatedName, changeImageDuration)
                         .SetEase(Ease.Linear);
                         
            // The face pivot jumps immediately to the new character's face position without
            // tweening.
            this.FacePivot.localPosition = DB.CardDataRepository.FindCardViewFaceData(this.Name).FacePosition.ToVector2() * MagicNumbers.OLDTOCARD_RATIO;
            
            var idleTween = ActiveTweenPool.Instance.FindTween(this.figureImage.GetHashCode());
            // The old idle pulse is killed without jumping to its end value. A new pulse at the
            // new character's scale is created when the fade completes.
            idleTween.Kill(false);

            SerializableVector2 figurePosition = this.template.IsLargeType() == true
                                   ? characterBoxOffsetData.FigurePositionLarge
                                   : characterBoxOffsetData.FigurePositionSmall;

            Vector3 figureScale = (this.template.IsLargeType() == true
                                       ? characterBoxOffsetData.CharacterLargeScale
                                       : characterBoxOffsetData.CharacterSmallScale).ToVector3();

            Sprite sprite = AssetBundleManager.LoadCardAsset<Sprite>(cardData.name, "character",
                                                                     out CardDataImageResolution resolution);
            this.CharacterImageResolution = resolution;
            Image newImage = UnityEngine.Object.Instantiate(this.figureImage, this.figureImage.transform.parent);
            newImage.sprite = sprite;
            // The clone is resized to the card image height and placed at the new figure position.
            // It keeps the original's scale until completion applies figureScale to the original.
            newImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

            newImage.rectTransform.anchoredPosition = (Vector2)figurePosition;
            newImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            newImage.DOFade(1.0f, changeImageDuration).SetEase(Ease.Linear);

            var diaappearanceTween = this.figureImage.DOFade(0.0f, changeImageDuration).SetEase(Ease.Linear);
            // On completion the original figure takes the new sprite, size, position and scale,
            // becomes opaque, removes the clone, and starts and pools a fresh idle tween.
            diaappearanceTween.OnComplete(() =>
            {
                this.figureImage.sprite = sprite;
                this.figureImage.rectTransform.sizeDelta = newImage.rectTransform.sizeDelta;
                this.figureImage.rectTransform.anchoredPosition = (Vector2)figurePosition;
                this.figureImage.rectTransform.localScale = figureScale;
                this.figureImage.color = Color.white;

                UnityEngine.Object.Destroy(newImage.gameObject);

                var tween = this.CreateIdleTween(this.figureImage.rectTransform, figureScale);
                ActiveTweenPool.Instance.Add(this.figureImage.GetHashCode(), tween);
                CutsceneController.DecreasePlayingShotCount();
            });

            // One card name gets two extra one-shot effects, one parented to the box and one to
            // the figure's parent. Each is reset to zero position, identity rotation and unit
            // scale.
            if (cardData.name == "LokiLaufeyson")
            {
                const string effectPath = "Prefabs/FX/Fx_Duel_LokiGlow_01";
                EffectTool.PlayOnce(effectPath, this.transform, true, (go) =>
                {
                    var rc = go.GetComponent<RectTransform>();
                    rc.anchoredPosition = Vector3.zero;
                    rc.localRotation = Quaternion.identity;
                    rc.localScale = Vector3.one;
                });

                const string effectPath2 = "Prefabs/FX/Fx_Duel_LokiGlow_FigureFront";
                EffectTool.PlayOnce(effectPath2, this.figureImage.transform.parent, true, (go) =>
                {
                    var rc = go.GetComponent<RectTransform>();
                    rc.localRotation = Quaternion.identity;
                    rc.localScale = Vector3.one;
                    rc.anchoredPosition = Vector3.zero;
                });
            }
        }

        public void ResizeBGTo(Vector2 size)
        {
            this.Background.Image.ResizeTo(size);
        }

        public CharacterBoxPlacement CurrentPlacement()
        {
            // An index outside the enum yields LeftTop instead of an undefined enum value.
            if (Enum.IsDefined(typeof(CharacterBoxPlacement), this.CharacterBoxIndex) == true)
            {
                return (CharacterBoxPlacement)this.CharacterBoxIndex;
            }
            else
            {
                return CharacterBoxPlacement.LeftTop;
            }
        }

        /// <summary>
        /// Moves and resizes the box to another template and repositions the figure. The idle pulse
        /// is paused when the size class stays the same, and rebuilt when it changes.
        /// </summary>
        public void PlayTransformationAs(CharacterBoxTemplate template_)
        {
            var tweenDuration = DB.CutsceneDataRepository.PresentationData.CharacterBoxTransformDuration;
            var transformEase = DB.CutsceneDataRepository.PresentationData.CharacterBoxTransformEase;
            
            CutsceneController.IncreasePlayingShotCount();
            
            // Compared before the template field is overwritten, since the old size class is
            // needed here.
            bool sameSizeTemplate = template_.IsLargeType() == this.template.IsLargeType();
            
            this.template = template_;

            // The offscreen point is recomputed for the new template, so a later PlayDisappearance
            // exits along its vanish direction.
            this.InitializeOffscreenPosition();
            CharacterBoxOffsetData characterBoxOffsetData = DB.CardDataRepository.FindCharacterBoxOffsetData(this.Name);

            RectTransform rectTransform = this.gameObject.GetComponent<RectTransform>();
            var templateRectTransform = template_.GetComponent<RectTransform>();
            Tween idleTween = ActiveTweenPool.Instance.FindTween(this.figureImage.GetHashCode());

            if (sameSizeTemplate == true)
                idleTween.Pause();
            else
                idleTween.Kill(false);

            ((Behaviour)this.aboutCharacterButton).enabled = false;
            
            // The box size and its local Y are tweened together, so X stays where it is. The
            // configured ease applies only to the Y move; the size tween keeps the default ease.
            Sequence sequence = DOTween.Sequence()
                                       .Join(rectTransform.DOSizeDelta(templateRectTransform.sizeDelta, tweenDuration))
                                       .Join(rectTransform.DOLocalMoveY(templateRectTransform.localPosition.y,
                                                                        tweenDuration).SetEase(transformEase));

            SerializableVector2 figurePosition = template_.IsLargeType()
                          ? characterBoxOffsetData.FigurePositionLarge
                          : characterBoxOffsetData.FigurePositionSmall;

            Vector3 figureScale = (template_.IsLargeType()
                                       ? characterBoxOffsetData.CharacterLargeScale
                                       : characterBoxOffsetData.CharacterSmallScale).ToVector3();

            // Resumes the paused pulse, or builds and pools a new one from the new scale. It then
            // re-enables the button and releases the shot count.
            void onComplete()
            {
                if (sameSizeTemplate == true)
                {
                    idleTween.Play();
                }
                else
                {
                    idleTween = this.CreateIdleTween(this.figureImage.rectTransform, figureScale);
                    ActiveTweenPool.Instance.Add(this.figureImage.GetHashCode(), idleTween);
                }
                ((Behaviour)this.aboutCharacterButton).enabled = true;
                CutsceneController.DecreasePlayingShotCount();
            }

            // Scale is tweened only when the size class changes; otherwise the paused pulse keeps
            // its scale.
            if (sameSizeTemplate == false)
                sequence.Join(this.figureImage.rectTransform.DOScale(figureScale, tweenDuration));

            sequence.Join(this.figureImage.rectTransform.DOAnchorPos((Vector2)figurePosition, tweenDuration));
            sequence.OnComplete(onComplete);
        }

        /// <summary>
        /// Slides the box from the offscreen point to the template position with the configured
        /// ease. The about button is disabled until it arrives, and a page-turn sound group plays
        /// at the start.
        /// </summary>
        public void PlayAppearance()
        {
            var tweenDuration = DB.CutsceneDataRepository.PresentationData.CharacterBoxAppearDuration;
            var ease = DB.CutsceneDataRepository.PresentationData.CharacterBoxAppearEase;
            
            CutsceneController.IncreasePlayingShotCount();
            (this.aboutCharacterButton as Behaviour).enabled = false;
            this.transform.localPosition = this.offscreenPosition;
            
            var tween = this.transform.DOLocalMove(this.template.transform.localPosition,
                                                   tweenDuration);
            
            tween.SetEase(ease);
            tween.OnComplete(() =>
            {
                (this.aboutCharacterButton as Behaviour).enabled = true;
                CutsceneController.DecreasePlayingShotCount();
            });
            
            SoundModule.PlaySoundGroup("UI_Comicbook_turn");
        }

        public void PlayDisappearance()
        {
            var tweenDuration = DB.CutsceneDataRepository.PresentationData.CharacterBoxDisappearDuration;
            
            CutsceneController.IncreasePlayingShotCount();
            // Jumps any running tweens on this transform to their end before starting the exit, so
            // an unfinished appearance does not fight the move.
            this.transform.DOComplete();
            (this.aboutCharacterButton as Behaviour).enabled = false;
            this.transform.localPosition = this.template.transform.localPosition;
            // After the move to the offscreen point the GameObject is destroyed, which also
            // unregisters it in OnDestroy.
            var tween = this.transform.DOLocalMove(this.offscreenPosition, tweenDuration);
            tween.SetEase(Ease.InQuart);
            tween.OnComplete(() =>
            {
                CutsceneController.DecreasePlayingShotCount();
                Destroy(this.gameObject);
            });
        }

        /// <summary>
        /// Shakes the figure while tinting it red, yellow, then white in three equal steps. A
        /// duration of 0.6 gives 0.2 per color.
        /// </summary>
        public void PlayDamaged()
        {
            var tweenDuration = DB.CutsceneDataRepository.PresentationData.CharacterBoxHitDuration;
            var strength = DB.CutsceneDataRepository.PresentationData.CharacterBoxHitStrength;

            Sequence sequence = DOTween.Sequence();
            CutsceneController.IncreasePlayingShotCount();

            // The shake runs alongside the color sequence with the same total duration, vibrato 10
            // and randomness 90. Only the color sequence releases the shot count.
            this.figureImage.rectTransform.DOShakePosition(
                tweenDuration,
                new Vector3(strength, strength, 0),
                10,
                90);

            sequence.Append(this.figureImage.DOColor(Color.red, tweenDuration / 3))
                    .Append(this.figureImage.DOColor(Color.yellow, tweenDuration / 3))
                    .Append(this.figureImage.DOColor(Color.white, tweenDuration / 3))
                    .OnComplete(CutsceneController.DecreasePlayingShotCount);
        }

        public void OnClickAboutCharacterButton()
        {
            var cutsceneController = GameSystem.FindModule<ZenviRen.Cutscene.CutsceneController>();
            // Records whether this click paused the flash message, so closing the modal resumes it
            // only in that case.
            var flashTweenPaused = false;
            if (cutsceneController != null)
            {
                // The auto-continue timer, when present, is paused here and played again on close
                // without any extra check.
                if (cutsceneController.AutoContinueTimer != null)
                    cutsceneController.AutoContinueTimer.Pause();

                if (cutsceneController.FlashMessageTween != null &&
                    cutsceneController.FlashMessageTween.IsPlaying() == true)
                {
                    cutsceneController.FlashMessageTween.Pause();
                    flashTweenPaused = true;
                }
            }

            ModalModule.OpenAboutCharacter request = new ModalModule.OpenAboutCharacter();
            request.CardName = this.Name;
            // The modal is opened for this box's Name as a relative card popup. Its close action
            // restores the cutscene timing paused above.
            request.IsRelativeCardPopup = true;
            request.OnCloseAction = () =>
            {
                if (cutsceneController != null)
                {
                    if (cutsceneController.AutoContinueTimer != null)
                        cutsceneController.AutoContinueTimer.Play();

                    if (cutsceneController.FlashMessageTween != null && flashTweenPaused == true)
                    {
                        cutsceneController.FlashMessageTween.Play();
                    }
                }
            };
            request.Dispatch();
        }

        /// <summary>
        /// 이펙트를 CharacterBox에 상대적인 위치에 놓아줍니다.
        /// </summary>
        public void PlayEffectInsideBox(string effectPath, EffectParent parent, Vector2 position, bool muteSound)
        {
            Transform parentTransform = null;
            // Figure parents the effect to the figure image, and Mask to the figure's parent. Any
            // other value gives no parent, and the method returns without playing anything.
            switch (parent)
            {
                case EffectParent.Figure:
                    parentTransform = this.figureImage.transform;
                    break;
                case EffectParent.Mask:
                    parentTransform = this.figureImage.transform.parent;
                    break;
            }

            if (parentTransform == null)
                return;

            var effect = EffectTool.PlayOnce(effectPath, parentTransform, true, null, null, muteSound);
            // The position is an anchored position relative to the chosen parent. Moving the
            // effect to last sibling draws it above the other children.
            effect.GetComponent<RectTransform>().anchoredPosition = position;
            effect.transform.SetAsLastSibling();
        }

        /// <summary>
        /// CharacterBox에 상대적인 말풍선의 위치를 가져옵니다.
        /// </summary>
        public Vector3 GetSpeechBubbleOffset()
        {
            // Falls back to the first camera in the scene when no main camera is tagged.
            var mainCamera = Camera.main;
            if (mainCamera == null)
            {
                mainCamera = Camera.allCameras[0];
            }

            // The result is the face pivot in this box's local space, pushed by the configured
            // offset.
            var origin = base.transform.InverseTransformPoint(FacePivot.position);
            // Subtracting 0.5 centers viewport coordinates on the screen middle, so the sign of x
            // tells which half the face is in.
            var vpPosition = mainCamera.WorldToViewportPoint(FacePivot.position) - new Vector3(0.5f, 0.5f);
            var offset = ZenviRen.Data.DB.PresentationDataRepository.Data.Common.SpeechBubbleOffset;
            // The direction is (-sign(x), 1): the bubble goes toward the screen center
            // horizontally and upward. For a face at viewport x 0.7 with offset (100, 50), the
            // result is origin plus (-100, 50). A face exactly at center counts as positive,
            // because Mathf.Sign(0) is 1.
            var dir = -new Vector2(Mathf.Sign(vpPosition.x), -1);
            return origin + Vector3.Scale(dir, offset);
        }

        public void ControlGrayScale(bool isOn)
        {
            // Applies to every UIEffect under the box, including card fx created by SetCardFx.
            UIEffect[] uiEffects = base.gameObject.GetComponentsInChildren<UIEffect>();
            foreach (var uiEffect in uiEffects)
            {
                uiEffect.UseGrayscale = isOn;
            }
        }

        /// <summary>
        /// 카드 이펙트 몇개를 쓰는지
        /// </summary>
        /// <param name="fxUseList">이펙트가 다중 스프라이트일 경우 특정 스프라이트만 사용 여부</param>
        public void SetCardFx(string cardName, List<bool> fxUseList)
        {
            GameObject fxRoot = gameObject.FindChildByName("FxRoot");
            // Existing fx are cleared first, so a null Fx array or a failed count check leaves
            // FxRoot empty.
            fxRoot.transform.ClearChildren();

            CardViewData cardViewData = ZenviRen.Data.DB.CardDataRepository.FindCardDetailViewData(cardName);
            if (cardViewData.Fx != null)
            {
                GameObject cardFxObject = BundleResources.Load<GameObject>("Prefabs/Cutscene/CharacterBox_FX");
                // The flag list must have one entry per fx; a mismatch is logged and nothing is
                // created.
                if (fxUseList.Count != cardViewData.FxCount)
                {
                    Debug.LogError(string.Format("{0}의 fx 데이터 숫자가 맞지 않습니다", cardName));
                    return;
                }

                for (int i = 0; i < cardViewData.Fx.Length; ++i)
                {
                    if (fxUseList[i] == false)
                        continue;

                    CardViewFxData fxData = cardViewData.Fx[i];
                    GameObject newCardFxObject = UnityEngine.Object.Instantiate(cardFxObject, fxRoot.transform);
                    Image fxImage = newCardFxObject.GetComponent<Image>();
                    // The fx path is split on directory separators. The first part is passed as
                    // the card name and the second as the asset type to LoadCardAsset.
                    string[] path = fxData.Path.Split(Separator.DIRECTORY_SEPARATORS);
                    fxImage.sprite = AssetBundleManager.LoadCardAsset<Sprite>(path[0], path[1]);
                    fxImage.ResizeImageWithHeight(MagicNumbers.OLD_CARDIMAGE_HEIGHT);

                    UIEffect uiEffect = newCardFxObject.GetComponent<UIEffect>();
                    uiEffect.BlendMode = fxData.BlendMode;

                    // Each fx is placed at the figure's world position, not its local layout.
                    newCardFxObject.transform.position = figureImage.transform.position;
                }
            }
        }
        
        /// <summary>
        /// Same steps as ChangeToBattlefieldBackground, but reports success so Initialize can fall
        /// back to a color background.
        /// </summary>
        private bool TrySetBGAsBattlefieldBackground()
        {
            Sprite battleFieldBgSprite = GetBattlefieldBackgroundSprite();

            if (battleFieldBgSprite != null)
            {
                this.Background = new CharacterBoxBattlefieldBackground(this.backgroundImage, battleFieldBgSprite);
                ChangeBGColorTo(Color.white);
                OverlapBGCornerAndPlacement();
                return true;
            }

            return false;
        }

        private Sprite GetBattlefieldBackgroundSprite()
        {
            DuelSceneMainModule duelSceneMain = GameSystem.FindModule<DuelSceneMainModule>();

            // Yields null when no duel scene module is registered or it has no current background
            // data.
            BattlefieldBackground.TextureData bgTextureData = duelSceneMain?.Background.CurrentBackgroundData;
            if(bgTextureData != null)
            {
                Sprite bgSprite = LoadDefaultBGSpriteFrom(bgTextureData);
                if (bgSprite != null)
                {
                    return bgSprite;
                }
            }

            return null;
        }

        private Sprite LoadDefaultBGSpriteFrom(BattlefieldBackground.TextureData bgTextureData)
        {
            return BundleResources.Load<Sprite>(bgTextureData.defaultCharacterBoxBackgroundPath);
        }

        private void AlignBGAnchorAsPlacement()
        {
            CharacterBoxPlacement currentPlacement = this.CurrentPlacement();
            this.Background.Image.AlignAnchorAs(currentPlacement);
        }

        private void OverlapBGCornerAndPlacement()
        {
            // The background is sized to 1.2 times its texture size; a 1024×512 texture becomes
            // 1228.8×614.4. The anchor is aligned to the box placement before the resize.
            Vector2 bgImageSize = this.Background.Image.TextureSize() * 1.2f;

            this.AlignBGAnchorAsPlacement();
            this.ResizeBGTo(bgImageSize);
            this.ChangeBGColorTo(Color.white);
        }
    }
}
