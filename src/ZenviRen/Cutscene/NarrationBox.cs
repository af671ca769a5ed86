/*
 * Shows a narration caption that registers with GameSystem on Awake, starts hidden, and
 * unregisters on destroy only while GameSystem reports it is initialized. Initialize has to run
 * before playback. It sets the text and font for the current language, tints the box from a color
 * name, and sets a resting position, an offscreen start point and the text anchoring for the
 * chosen location. PlayAppearance slides the box from offscreen to its resting position, and
 * PlayDisappearance slides it back out and destroys the object. Both raise the CutsceneController
 * playing-shot count before the tween and lower it only from the tween's completion callback.
 */
namespace ZenviRen.Cutscene
{
    using static ZenviRen.Data.DB;
    using ZenviRen.Localization;
    using Melvezo;
    using DG.Tweening;
    using Sirenix.OdinInspector;
    using UnityEngine;
    using UnityEngine.UI;

    public partial class NarrationBox : MonoBehaviour
    {
        private void Awake()
        {
            GameSystem.RegisterObject(this, null);

            this.SetActive(false);
        }

        private void OnDestroy()
        {
            if (GameSystem.IsInitialized)
            {
                GameSystem.UnregisterObject(this, null);
            }
        }

        #region Methodss.

        public void Initialize(NarrationLocation
        location, string narrateText, string color)
        {
            #region 기초 작업.
            Language language = Data.DB.LocalizationDataRepository.TargetLanguage;

            // The text is first passed through FontManager.Fix for the Comics purpose and the
            // target language. SetText then applies that language's font template: font, style,
            // size and line spacing.
            FontManager.CheckDefaultFont(text)
                .text = FontManager.Fix(narrateText, FontPurpose.Comics, language);

            SpeechBubble.FontSetting fontSetting = SpeechBubble.FontSetting.GetTemplate(language);
            TextTranslatorEx.SetText(text, language, fontSetting.FontEnum, fontSetting.FontStyle,
                                    fontSetting.FontSize, fontSetting.LineSpacing);

            RectTransform rec = GetComponent<RectTransform>();

            // Matching is case-sensitive, so "Grey" or a null color falls to the default branch,
            // which logs a warning and uses yellow.
            switch (color)
            {
                case "yellow":
                    boxColor.color = Color.yellow;
                    break;

                case "white":
                    boxColor.color = Color.white;
                    break;

                case "red":
                    boxColor.color = Color.red;
                    break;

                case "grey":
                    boxColor.color = Color.grey;
                    break;

                default:
                    {
                        Debug.LogWarning($"NarrationBox - {color}에 해당하는 color가 없습니다.");
                        boxColor.color = Color.yellow;

                        break;
                    }
            }
            #endregion

            #region 가운데 정렬.
            // The size limit of 480 by 160 applies to every location.
            sizeAdjuster.MaxSize = new Vector2(480,160);

            // The offscreen point is the resting point shifted sideways. Center starts at (-400,
            // 20, 0), Top at (-240, 400, 0) and Bottom at (240, -360, 0). Any other location
            // leaves the positions and text anchoring as they were before.
            switch (location)
            {
                case NarrationLocation.Center:
                    {
                        this.templatePosition = new Vector3(0, 20f, 0);
                        this.offscreenPosition = templatePosition + Vector3.left * 400f;

                        rec.SetLocalPositionY(200f);

                        text.alignment = TextAnchor.UpperCenter;

                        // Anchors and pivot are set together so the text hangs from the top
                        // center. Top pins it to the top-left corner and Bottom to the top-right
                        // corner.
                        textRectTransform.anchorMin = new Vector2(0.5f,1f);
                        textRectTransform.anchorMax = new Vector2(0.5f,1f);
                        textRectTransform.pivot = new Vector2(0.5f,1f);
                    }

                    break;

                case NarrationLocation.Top:
                    {
                        this.templatePosition = new Vector3(60f, 400f, 0);
                        this.offscreenPosition = templatePosition + Vector3.left * 300f;

                        rec.SetLocalPositionY(100f);

                        text.alignment = TextAnchor.UpperCenter;

                        // Anchors and pivot at (0, 1) pin the text to the top-left corner.
                        textRectTransform.anchorMin = new Vector2(0f,1f);
                        textRectTransform.anchorMax = new Vector2(0f,1f);
                        textRectTransform.pivot = new Vector2(0f,1f);
                    }

                    break;

                case NarrationLocation.Bottom:
                    {
                        this.templatePosition = new Vector3(-60f, -360f, 0);
                        this.offscreenPosition = templatePosition + Vector3.right * 300f;

                        rec.SetLocalPositionY(300f);

                        text.alignment = TextAnchor.UpperCenter;

                        // Anchors and pivot at (1, 1) pin the text to the top-right corner.
                        textRectTransform.anchorMin = new Vector2(1f, 1f);
                        textRectTransform.anchorMax = new Vector2(1f, 1f);
                        textRectTransform.pivot = new Vector2(1f, 1f);
                    }

                    break;

                default:
                    break;
                    #endregion
            }
        }

        public void PlayAppearance()
        {
            float duration = CutsceneDataRepository.PresentationData.CharacterBoxAppearDuration;
            Ease ease = CutsceneDataRepository.PresentationData.CharacterBoxAppearEase;

            // The count is raised before the object is shown, and only the tween's OnComplete
            // lowers it again.
            CutsceneController.IncreasePlayingShotCount();
            {
                // The whole local position is overwritten here, so the Y set in Initialize does
                // not carry into the slide.
                base.transform.localPosition = offscreenPosition;

                this.SetActive(true);

                base.transform
                    .DOLocalMove(templatePosition, duration)
                    .SetEase(ease)
                    .OnComplete(CutsceneController.DecreasePlayingShotCount);
            }
        }

        public void PlayDisappearance()
        {
            float duration = CutsceneDataRepository.PresentationData.CharacterBoxDisappearDuration;

            CutsceneController.IncreasePlayingShotCount();
            {
                // Forces any tween still running on this transform to its end, then snaps to the
                // resting position, so the exit always starts from the same point.
                base.transform.DOComplete();
                base.transform.localPosition = templatePosition;

                base.transform
                    .DOLocalMove(offscreenPosition, duration)
                    .SetEase(Ease.InQuart)
                    .OnComplete(() =>
                    {
                        CutsceneController.DecreasePlayingShotCount();

                        // The GameObject is destroyed after the exit, so each NarrationBox is
                        // shown only once and a new one is needed for the next narration.
                        Destroy(this.gameObject);
                    });
            }
        }
        #endregion
    }
}
