/*
 * Lays out a speech bubble's text inside the opaque area of its background texture, resizes the
 * bubble to fit, aims its tail at a speaker and scales the bubble in and out with DOTween.
 * Initialize picks a bubble variant and then calls InitializeText. InitializeText tokenizes the
 * string, and AdjustText searches bubble sizes and font sizes by calling AdjustTextInternal, which
 * wraps tokens greedily and tests each line's corners against texture alpha through
 * ValidateLineRect and IsInbound. InitializeTail runs last because it reads the Size and tail
 * image set before it. The static PopInstant helpers instantiate the prefab, strip bracketed
 * options from the speech, then position, initialize and pop the bubble. Tweens are kept in
 * ActiveTweenPool under the transform's hash code so OnDestroy can kill them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ZenviRen.AssetBundle;
using ZenviRen.CommonTools;
using ZenviRen.Data;
using ZenviRen.Localization;
using ZenviRen.Sound;
using ZenviRen.UI;
using EvtaRel;
using EvtaRel.Data;
using DG.Tweening;
using Melvezo;
using IxmeZa;
using NHyphenator;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ZenviRen.Cutscene
{
    using static ZenviRen.Data.DB;
    public partial class SpeechBubble : MonoBehaviour
    {
        /// <summary>
        /// Bubble texture dimensions, which set the unit for the limits below. With a 200×100
        /// texture, MaxSize is 400×200, MinSize is 100×50 and each DeltaSize growth step is 20×10.
        /// </summary>
        private Vector2 TextureSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return new Vector2(bubbleTexture.width, bubbleTexture.height); }
        }

        private Vector2 MaxSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return TextureSize * 2f; }
        }

        private Vector2 MinSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return TextureSize * 0.5f; }
        }

        private Vector2 DeltaSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return TextureSize * 0.1f; }
        }

        /// <summary>
        /// Sets the background and text rects to the same size. This matters because
        /// AdjustTextInternal measures the text rect while IsInbound maps points against Size, and
        /// both must describe the same area.
        /// </summary>
        private Vector2 Size
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return backgroundTransform.sizeDelta; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                backgroundTransform.sizeDelta = value;
                text.rectTransform.sizeDelta = value;
            }
        }

        /// <summary>
        /// Falls back to the first camera in the scene when no camera is tagged as main.
        /// </summary>
        private Camera MainCamera
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Camera.main != null ? Camera.main : Camera.allCameras[0]; }
        }

        public bool TextRaycastTarget
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return text.raycastTarget; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { text.raycastTarget = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Awake()
        {
            GameSystem.RegisterObject(this);
            // The Bound sprite's texture becomes the shape mask. IsInbound reads its pixels with
            // GetPixel, which Unity only allows on a readable texture.
            var bound = this.transform.FindChildByPath<Image>("Background/Bound");
            bubbleTexture = bound.sprite.texture;
            // Makes sure an Animator exists and leaves it with no controller assigned.
            var animator = gameObject.GetOrAddComponent<Animator>();
            animator.runtimeAnimatorController = null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnDestroy()
        {
            var activeTweenPool = ActiveTweenPool.Instance;
            // The Play methods register their tweens under this same hash-code key, so killing by
            // that key stops any tween still running on a destroyed bubble.
            activeTweenPool.Kill(transform.GetHashCode());
            // During shutdown the registry may already be gone, so unregistering is skipped.
            if (!GameSystem.IsInitialized)
                return;
            GameSystem.UnregisterObject(this);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(SpeechBubbleType? type, string speakerName, string text_, GameObject target_, float durationPerCharacter = 0.02f)
        {
            // A null string keeps whatever text the prefab already shows. The calls after this
            // line must run in this order: the type picks the variant and tailImage, the text sets
            // Size, and the tail reads both.
            text_ = text_ ?? text.text;
            ForceChangeTypeBySpeaker(ref type, speakerName);
            InitializeType(type, text_);
            InitializeText(type, text_, durationPerCharacter);
            // With no target the tail is hidden rather than aimed.
            if (target_ != null)
                InitializeTail(target_.transform.position);
            else
                tailImage.SetActive(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize(SpeechBubbleType? type, string speakerName, string text_, Vector3 targetPosition, float durationPerCharacter = 0.02f)
        {
            text_ = text_ ?? text.text;
            ForceChangeTypeBySpeaker(ref type, speakerName);
            InitializeType(type, text_);
            InitializeText(type, text_, durationPerCharacter);
            InitializeTail(targetPosition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ForceChangeTypeBySpeaker(ref SpeechBubbleType? type, string speakerName)
        {
            // These four speaker names force the Machine variant, overriding whatever type was
            // requested, including null.
            switch (speakerName)
            {
                case "IronManModel38TonyStark":
                case "IronManBlackAndGoldArmorTonyStark":
                case "IronManModel25TonyStark":
                case "HulkbusterArmor":
                    type = SpeechBubbleType.Machine;
                    break;
                default:
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeType(SpeechBubbleType? type, string text_)
        {
            // Every variant child is hidden. Before hiding it, a currently active child hands over
            // its Tail image, so a null type keeps using the tail of the previously shown variant.
            for (var i = 0; i < backgroundTransform.childCount; i++)
            {
                var child = backgroundTransform.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    var tail = child.FindChildByName<Image>("Tail");
                    if (tail != null)
                        tailImage = tail;
                }
                child.SetActive(false);
            }
            if (type.HasValue)
            {
                if (type.Value == SpeechBubbleType.Auto)
                {
                    // 마지막 글자가 느낌표('!', '！')로 끝나면 외침으로 사용합니다.
                    if (text_.Length > 0 && "!！".IndexOf(text_[text_.Length - 1]) != -1)
                        type = SpeechBubbleType.Shout;
                    else
                        type = SpeechBubbleType.Talk;
                }
                // A child named exactly like the enum value, such as "Talk" or "Shout", must exist
                // under the background.
                var child = backgroundTransform.Find(type.Value.ToString());
                child.gameObject.SetActive(true);
                tailImage = child.FindChildByName<Image>("Tail");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeText(SpeechBubbleType? type, string text_, float durationPerCharacter = 0.02f)
        {
            var language = LocalizationDataRepository.TargetLanguage;
            text.CheckDefaultFont().text = FontManager.Fix(text_, FontPurpose.Comics, language);
            // Machine bubbles get a dark red text colour; every other type, and a null type, gets
            // black.
            if (type.HasValue && type.Value == SpeechBubbleType.Machine)
                text.color = new Color32(119, 10, 24, 255);
            else
                text.color = Color.black;
            // Applies the per-language font template; languages without a template use the Korean
            // one.
            var setting = FontSetting.GetTemplate(language);
            text.SetText(language, setting.FontEnum, setting.FontStyle, setting.FontSize, setting.LineSpacing);
            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.SetDurationPerCharacter(durationPerCharacter);
            // Tokenizes the text after FontManager.Fix and SetText have changed it, so tokens
            // match what is actually rendered.
            tokens = Tokenize(text.text);
            // Nothing to lay out: the bubble shrinks to MinSize and shows an empty string.
            if (tokens.Length == 0)
            {
                Size = MinSize;
                text.CheckDefaultFont().text = string.Empty;
                return;
            }
            // The hyphenator is only created for supported languages; Hyphenate checks it for null
            // before use.
            if (ResourceHyphenatePatternsLoader.IsSupport(language))
                hyphenator = new Hyphenator(new ResourceHyphenatePatternsLoader(language), "-", 12, 4, false);
            AdjustText();
            // AdjustText may end on a shrunk size, so Size is clamped so it never ends below
            // MinSize.
            Size = Vector2.Max(Size, MinSize);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<string> Split(string str, int desiredLength)
        {
            // Cuts chunks of desiredLength off the end while at least twice that length remains,
            // so the first chunk keeps the remainder. The stack returns the chunks in their
            // original order. Example: "ABCDEFGH。" with length 3 yields "ABC", "DEF", "GH。".
            // Callers pass a length of at least 3.
            var stack = new Stack<string>();
            while (true)
            {
                while (str.Length >= desiredLength * 2)
                {
                    var cutIndex = str.Length - desiredLength;
                    // The cut moves left while the character just before it is a digit or a
                    // continuous mark, so such runs go into the later chunk. Example: "abcd1234"
                    // with length 3 starts the cut at index 5 and moves it to 4, giving "abcd" and
                    // "1234". The cut never moves below index 1.
                    while (cutIndex - 1 > 0 && (char.IsNumber(str[cutIndex - 1]) || Array.IndexOf(CONTINUOUS_MARKS, str[cutIndex - 1]) != -1))
                        cutIndex--;
                    stack.Push(str.Substring(cutIndex));
                    str = str.Remove(cutIndex);
                }
                stack.Push(str);
                while (stack.Count > 0)
                    yield return stack.Pop();
                break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string[] Tokenize(string text_)
        {
            // A zero-width space is a delimiter, so putting one after each newline makes the split
            // keep "\n" at the end of the previous token. Example: "a\nb" becomes the tokens "a\n"
            // and "b". AdjustTextInternal relies on this to detect forced line breaks.
            text_ = text_.Replace("\n", "\n" + '\u200B');
            var segments = text_.Split(DELIMITERS, StringSplitOptions.RemoveEmptyEntries);
            // Languages without word spacing have no spaces to break on, so their segments are
            // broken after punctuation runs and then chunked by Split.
            if (!LocalizationDataRepository.TargetLanguage.IsWordSpacingLanguage())
            {
                var list = new List<string>(segments.Length);
                for (var i = 0; i < segments.Length; i++)
                {
                    var segment = segments[i];
                    // Chunks are 4 characters in a segment with no punctuation. Once a punctuation
                    // mark is found the length drops to 3, plus one for each further mark in the
                    // same run, so the run is never split.
                    var minChunkLength = 4;
                    var punctuationIndex = segment.IndexOfAny(PUNCTUATION_MARKS);
                    while (punctuationIndex != -1)
                    {
                        minChunkLength = 3;
                        while (punctuationIndex + 1 < segment.Length && Array.IndexOf(PUNCTUATION_MARKS, segment[punctuationIndex + 1]) != -1)
                        {
                            punctuationIndex++;
                            minChunkLength++;
                        }
                        list.AddRange(Split(segment.Substring(0, punctuationIndex + 1), minChunkLength));
                        segment = segment.Substring(punctuationIndex + 1);
                        punctuationIndex = segment.IndexOfAny(PUNCTUATION_MARKS);
                    }
                    list.AddRange(Split(segment, minChunkLength));
                }
                // Split can yield an empty string when a segment is empty, so empty entries are
                // dropped.
                list.RemoveAll(StringExtMethod.IsNullOrEmpty);
                return list.ToArray();
            }
            return segments;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AdjustText()
        {
            var language = LocalizationDataRepository.TargetLanguage;
            // Tokens are concatenated without separators, so TextInfo's per-character widths line
            // up with the running charIndex that AdjustTextInternal advances by token length.
            var concatenatedText = string.Concat(tokens);
            while (true)
            {
                // TextInfo is rebuilt on every pass because each pass runs after the font size has
                // been lowered.
                var textInfo = new TextInfo(language, text, concatenatedText);
                Size = MinSize;
                string newText;
                // First tries the smallest bubble with one line allowed; any result of zero or
                // less means the text already fits.
                if (AdjustTextInternal(out newText, textInfo, 1) <= 0)
                {
                    text.CheckDefaultFont().text = newText.Trim();
                    return;
                }
                var targetSize = DeltaSize;
                var currentSize = Size;
                var currentText = text.text;
                var maxLineCount = 1;
                // Grows Size by the current step until the layout fits exactly, or until Size.x
                // reaches MaxSize.x.
                while (true)
                {
                    Size += targetSize;
                    var adjustResult = AdjustTextInternal(out newText, textInfo, maxLineCount);
                    // More lines were needed than allowed: the growth step is undone and the same
                    // size is retried with one more line.
                    if (adjustResult == int.MaxValue)
                    {
                        Size -= targetSize;
                        maxLineCount++;
                    }
                    else
                    {
                        maxLineCount = 1;
                        if (adjustResult == 0)
                        {
                            text.CheckDefaultFont().text = newText;
                            return;
                        }
                        // Spare lines mean the bubble is too tall. The current state is saved, and
                        // the step becomes the negation of 20% of DeltaSize.x and 10% of the
                        // current y step, so the search starts shrinking from here.
                        if (adjustResult < 0)
                        {
                            currentSize = Size;
                            currentText = newText;
                            targetSize = -new Vector2(DeltaSize.x * 0.2f, targetSize.y * 0.1f);
                        }
                        else if (targetSize.x < 0f || targetSize.y < 0f)
                        {
                            // The shrink went too far, so the last size and text that had spare
                            // lines are restored.
                            Size = currentSize;
                            text.CheckDefaultFont().text = currentText;
                            return;
                        }
                    }
                    if (Size.x >= MaxSize.x)
                        break;
                }
                // No size up to MaxSize worked, so the font shrinks by one and the whole search
                // repeats. The font size is lowered before the check, so starting from 16 the
                // sizes tried are 16 down to 11, and the method gives up once the font reaches 10.
                var fontSize = text.fontSize;
                text.fontSize = fontSize - 1;
                if (text.fontSize <= 10)
                    return;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int AdjustTextInternal(out string newText, TextInfo textInfo, int maxLineCount)
        {
            // Counts how many whole line pitches fit in the text rect's height. A height of 100
            // with LineHeight 20 and Leading 4 gives 4 lines.
            var fittingLineCount = (int)(text.rectTransform.sizeDelta.y / (textInfo.LineHeight + textInfo.Leading));
            newText = string.Empty;
            // Quick reject: if the estimated text width exceeds the total width of all fitting
            // lines, the method returns 1 without laying anything out.
            if (fittingLineCount * text.rectTransform.sizeDelta.x < textInfo.EstimatedTextWidth)
                return 1;
            var charIndex = 0;
            var lineCount = 0;
            var lineWidth = 0f;
            var linkedList = new LinkedList<string>(tokens);
            // Greedy layout. Each token is placed on the current line if the line's centred
            // rectangle stays inside the bubble shape; otherwise the token is hyphenated or moved
            // to the next line.
            while (linkedList.Count > 0)
            {
                if (lineCount > maxLineCount)
                    return int.MaxValue;
                var token = linkedList.First.Value;
                var tokenWidth = textInfo.GetWidth(charIndex, charIndex + token.Length);
                // The block of maxLineCount lines is centred vertically, so the top of line lineCount
                // is half the block height minus lineCount line pitches. With LineHeight 20, Leading 4
                // and 3 lines, the block is 68 high and line 0 starts at 34, line 1 at 10.
                var rectTop = maxLineCount * textInfo.LineHeight + (maxLineCount - 1) * textInfo.Leading;
                rectTop *= 0.5f;
                rectTop -= lineCount * (textInfo.LineHeight + textInfo.Leading);
                if (ValidateLineRect(rectTop, lineWidth + tokenWidth, textInfo.LineHeight))
                {
                    // Each placed token is followed by SpaceCharacter. A token that ends in a
                    // newline starts the next line; any other token adds its own width plus one
                    // space width to the line.
                    newText = newText + token + textInfo.SpaceCharacter;
                    charIndex += token.Length;
                    if (token.EndsWith("\n"))
                    {
                        lineCount++;
                        lineWidth = 0f;
                    }
                    else
                        lineWidth += tokenWidth + textInfo.SpaceWidth;
                    linkedList.RemoveFirst();
                    continue;
                }
                // Trailing newlines are stripped for hyphenation. The prefix index found still
                // applies to the original token, because a newline can only sit at its end.
                var bareToken = token.Replace("\n", string.Empty);
                var hyphenIndex = Hyphenate(bareToken);
                if (hyphenIndex != -1)
                {
                    var hyphenatedWidth = textInfo.GetWidth(charIndex, charIndex + hyphenIndex);
                    var rectTop2 = maxLineCount * textInfo.LineHeight + (maxLineCount - 1) * textInfo.Leading;
                    rectTop2 *= 0.5f;
                    rectTop2 -= lineCount * (textInfo.LineHeight + textInfo.Leading);
                    if (ValidateLineRect(rectTop2, lineWidth + hyphenatedWidth, textInfo.LineHeight))
                    {
                        // Ends the line with the hyphenated prefix. The remainder replaces the
                        // token at the head of the list, so it is placed next from the new
                        // charIndex.
                        newText = newText + token.Substring(0, hyphenIndex) + "-\n";
                        charIndex += hyphenIndex;
                        linkedList.First.Value = token.Substring(hyphenIndex);
                        lineCount++;
                        lineWidth = 0f;
                        continue;
                    }
                }
                // Turns the trailing space of the current line into a line break, then retries the
                // same token on the fresh line.
                if (!newText.IsNullOrEmpty() && !newText.EndsWith("\n"))
                {
                    newText = newText.Substring(0, newText.Length - 1) + '\n';
                    lineCount++;
                    lineWidth = 0f;
                }
                else
                {
                    // The token does not fit even at the start of an empty line, so this size
                    // cannot work.
                    return 1;
                }
            }
            // A trailing space means the last line was never closed by a newline, so it is removed
            // and counted as a line.
            if (newText.Length > 0 && newText[newText.Length - 1] == textInfo.SpaceCharacter)
            {
                newText = newText.Remove(newText.Length - 1);
                lineCount++;
            }
            // Results: int.MaxValue means more lines than maxLineCount, 0 means exactly the
            // fitting count, and a negative value is minus the spare lines. With 4 fitting lines
            // and 2 used, the result is −2.
            if (lineCount > maxLineCount)
                return int.MaxValue;
            if (lineCount == fittingLineCount)
                return 0;
            return -(fittingLineCount - lineCount);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int Hyphenate(string token)
        {
            // Only words with no existing hyphen whose leading ASCII letter run is at least 13
            // characters long are hyphenated.
            var result = -1;
            if (hyphenator != null && !token.Contains("-"))
            {
                var match = Regex.Match(token, "^[a-zA-Z]+");
                if (match.Success && match.Length > 12)
                {
                    var hyphenated = hyphenator.HyphenateText(token);
                    // The text before the first inserted hyphen is unchanged, so its index is the
                    // length of the first fragment in the original token.
                    result = hyphenated.IndexOf('-');
                }
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsInbound(Vector2 localPosition)
        {
            // Maps a point relative to the bubble centre onto texture pixels. With Size 200×100
            // and a 100×50 texture, the point (50, 0) becomes normalized (0.75, 0.5) and pixel
            // (75, 25). Only alpha above 0.5 counts as inside.
            var normalizedX = localPosition.x / Size.x + 0.5f;
            var normalizedY = localPosition.y / Size.y + 0.5f;
            var x = normalizedX * TextureSize.x;
            var y = normalizedY * TextureSize.y;
            // Unity's GetPixel clamps or repeats out-of-range coordinates according to the
            // texture's wrap mode.
            var pixel = bubbleTexture.GetPixel((int)x, (int)y);
            return pixel.a > 0.5f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ValidateLineRect(float rectTop, float rectWidth, float rectHeight)
        {
            // Only the four corners of the horizontally centred line rectangle are tested against
            // the mask.
            var corners = new[]
                {
                    new Vector2(-rectWidth/2f, rectTop),					//! 왼쪽 위
                    new Vector2(-rectWidth/2f, rectTop - rectHeight),		//! 왼쪽 아래
                    new Vector2(+rectWidth/2f, rectTop),					//! 오른쪽 위
                    new Vector2(+rectWidth/2f, rectTop - rectHeight),		//! 오른쪽 아래
                };
            foreach (var corner in corners)
            {
                if (!IsInbound(corner))
                    return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeTail(Vector3 targetPosition)
        {
            // Resets the tail so the screen positions below are measured from its unrotated home
            // position.
            tailImage.rectTransform.anchoredPosition = Vector2.zero;
            tailImage.rectTransform.localRotation = Quaternion.identity;
            Vector2 targetScreenPoint = MainCamera.WorldToScreenPointAndResolveIfReversed(targetPosition);
            Vector2 tailScreenPoint = MainCamera.WorldToScreenPointAndResolveIfReversed(tailImage.rectTransform.position);
            var toTarget = targetScreenPoint - tailScreenPoint;
            var magnitude = toTarget.magnitude;
            Vector3 normalized = toTarget.normalized;
            // A zero direction means the target projects onto the tail itself, so there is nowhere
            // to point and the tail is hidden.
            if (normalized == Vector3.zero)
            {
                tailImage.SetActive(false);
                return;
            }
            tailImage.SetActive(true);
            tailImage.SetNativeSize();
            // Turns the tail so its local down axis points along the screen-space direction to the
            // target.
            tailImage.rectTransform.localRotation = Quaternion.FromToRotation(Vector3.up * -1f, normalized);
            var corners = new Vector3[4];
            tailImage.rectTransform.GetWorldCorners(corners);
            // Unity lists world corners as bottom-left, top-left, top-right, bottom-right. After
            // the rotation, the two top corners form the tail's base, and they are converted into
            // the bubble's local space.
            corners[1] = transform.InverseTransformPoint(corners[1]);
            corners[2] = transform.InverseTransformPoint(corners[2]);
            var height = tailImage.sprite.rect.height;
            // The base is pushed outward along the direction in sixth-of-height steps while both
            // stepped corners stay on opaque pixels.
            var step = height / 6f;
            var stepCount = 0;
            var halfDiagonal = Size.magnitude / 2f;
            while (true)
            {
                // Stops once the distance covered exceeds half the bubble's diagonal, since the
                // base must have left the shape by then.
                if (stepCount * step > halfDiagonal)
                {
                    Debug.LogError("무한 루프 감지: 말풍선 꼬리를 초기화 할 수 없습니다.");
                    break;
                }
                if (!IsInbound(corners[1] + normalized * step * (stepCount + 1)) || !IsInbound(corners[2] + normalized * step * (stepCount + 1)))
                    break;
                stepCount++;
            }
            var slide = step * stepCount;
            var tailReach = slide + height;
            // If the target is nearer than the tail's reach, the slide is reduced and the fill is
            // cut. With height 60, step 10 and 4 steps, the slide is 40 and the reach 100; a
            // target 30 away gives a slide of −30 and a fillAmount of (60−30)/60 = 0.5.
            if (magnitude < tailReach)
            {
                slide -= tailReach - magnitude;
                tailImage.fillAmount = (height + slide) / height;
            }
            // Corrects for the pivot. With pivot.y 0.5 and height 60 the offset is 30, so a slide
            // of 40 places the anchor 10 units along the direction.
            var pivotOffset = height * (1f - tailImage.rectTransform.pivot.y);
            tailImage.rectTransform.anchoredPosition = normalized * (slide - pivotOffset);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CompleteTextAnimation()
        {
            // Unlike SkipTextAnimation, this does not add a TextAnimation when none exists.
            var textAnimation = text.GetComponent<TextAnimation>();
            if (textAnimation != null)
                textAnimation.Complete();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayAppearance(bool hasSound = true)
        {
            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var ease = CutsceneDataRepository.PresentationData.SpeechBubbleScaleUpEase;
            // Raises the playing-shot count twice; one decrease comes from the scale tween's
            // completion and the other from the text animation's completion, so CutsceneController
            // counts the bubble until both end.
            CutsceneController.IncreasePlayingShotCount();
            transform.localScale = new Vector3(0f, 0f, 1f);
            var tween = transform.DOScale(1f, duration).SetEase(ease);
            tween.OnComplete(CutsceneController.DecreasePlayingShotCount);
            ActiveTweenPool.Instance.Add(transform.GetHashCode(), tween);
            CutsceneController.IncreasePlayingShotCount();
            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.Play(CutsceneController.DecreasePlayingShotCount);
            if (hasSound)
                SoundModule.PlaySoundGroup("UI_Dialogue");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayAppearanceWithOutCutsceneCount(bool hasSound = true)
        {
            // Same animation as PlayAppearance, but the playing-shot count is left untouched, so
            // the cutscene does not wait for this bubble.
            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var ease = CutsceneDataRepository.PresentationData.SpeechBubbleScaleUpEase;
            transform.localScale = new Vector3(0f, 0f, 1f);
            var tween = transform.DOScale(1f, duration).SetEase(ease);
            ActiveTweenPool.Instance.Add(transform.GetHashCode(), tween);
            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.Play();
            
            if (hasSound)
                SoundModule.PlaySoundGroup("UI_Dialogue");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Tween PlayDisappearance(bool isAutoDestroy = true, Action onComplete = null)
        {
            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var ease = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDownEase;
            CutsceneController.IncreasePlayingShotCount();
            transform.localScale = new Vector3(1f, 1f, 1f);
            var tween = transform.DOScale(new Vector3(0f, 0f, 1f), duration).SetEase(ease);
            // Unity's Destroy takes effect at the end of the frame, so the callback and the count
            // decrease still run after it is requested.
            tween.OnComplete(delegate
            {
                if (isAutoDestroy)
                    Destroy(gameObject);
                if (onComplete != null)
                    onComplete();
                CutsceneController.DecreasePlayingShotCount();
            });
            ActiveTweenPool.Instance.Add(transform.GetHashCode(), tween);
            return tween;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SkipTextAnimation()
        {
            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.Skip();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PlayPop(float holdDuration)
        {
            SoundModule.PlaySoundGroup("UI_Dialogue");
            var duration = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDuration;
            var ease = CutsceneDataRepository.PresentationData.SpeechBubbleScaleUpEase;
            var scaleDownEase = CutsceneDataRepository.PresentationData.SpeechBubbleScaleDownEase;
            // The scale-up is the first step of a sequence. The text animation runs alongside it
            // rather than inside the sequence.
            var tweens = DOTween.Sequence();
            transform.localScale = Vector3.zero;
            var scaleUp = transform.DOScale(1f, duration).SetEase(ease);
            tweens.Append(scaleUp);
            var textAnimation = text.GetOrAddComponent<TextAnimation>();
            textAnimation.Play();
            
            // A negative hold leaves the bubble on screen; zero or more appends a pause, a
            // scale-down and a destroy.
            if (holdDuration >= 0f)
            {
                tweens.AppendIntervalFix(holdDuration);
                var scaleDown = transform.DOScale(Vector3.zero, duration).SetEase(scaleDownEase);
                scaleDown.OnComplete(() => { Destroy(gameObject); });
                tweens.Append(scaleDown);
            }
            ActiveTweenPool.Instance.Add(transform.GetHashCode(), tweens);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpeechBubble PopInstant(Canvas canvas, CardViewType cardViewType, string cardName, string speech, Transform speakerTransform, float duration = -1f)
        {
            var original = BundleResources.Load<SpeechBubble>("Prefabs/Cutscene/SpeechBubble");
            // The placeholder name "Me" is replaced with the player's avatar card name before any
            // card data is looked up.
            if (cardName == "Me")
            {
                AssetBundleManager.FindPlayerAvatarName(ref cardName);
            }
            var cardViewData = CardDataRepository.FindCardViewData(cardName, cardViewType);
            var characterOffset = cardViewData.CharacterOffset.ToVector2();
            var characterScale = cardViewData.CharacterScale.ToVector2();
            var faceData = CardDataRepository.FindCardViewFaceData(cardName);
            var facePosition = faceData.FacePosition;
            // The face position is scaled by the character scale and shifted by the character
            // offset. With a RectTransform, the rect's centre is added so the position is measured
            // from the rect centre instead of its pivot.
            var localFacePosition = Vector2.Scale(facePosition.ToVector2(), characterScale) + characterOffset;
            var rectTransform = speakerTransform.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                localFacePosition += rectTransform.rect.center;
            }
            var speakerPosition = speakerTransform.TransformPoint(localFacePosition);
            var canvasPosition = canvas.GetCanvasPosition(speakerPosition);
            SpeechBubbleType type;
            float holdDuration;
            ParseAndTrimOption(ref speech, out type, out holdDuration);
            // Only a positive duration overrides the hold time; zero or the default −1 keeps the
            // parsed or default value.
            if (duration > 0f)
            {
                holdDuration = duration;
            }
            var speechBubbleOffset = PresentationDataRepository.Data.Common.SpeechBubbleOffset;
            var speechBubble = Object.Instantiate(original, canvas.transform);
            // The bubble is offset toward the canvas centre. A speaker at (300, −200) with offset
            // (100, 80) puts the bubble at (200, −120). Mathf.Sign treats 0 as positive.
            speechBubble.transform.localPosition = canvasPosition + Vector3.Scale(-new Vector2(Mathf.Sign(canvasPosition.x), Mathf.Sign(canvasPosition.y)), speechBubbleOffset);
            speechBubble.transform.localRotation = Quaternion.identity;
            speechBubble.transform.localScale = Vector3.one;
            // The tail is aimed at the speaker's world face position, not at the bubble's own
            // position.
            speechBubble.Initialize(type, cardName, speech, speakerPosition);
            speechBubble.PlayPop(holdDuration);
            return speechBubble;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static SpeechBubble PopInstant(Transform parent, CardView cardView, string speech, Vector2 additionalOffset)
        {
            var original = BundleResources.Load<SpeechBubble>("Prefabs/Cutscene/SpeechBubble");
            var wordTo = parent.position;
            // Without a card view the speaker name stays null, which matches no case in
            // ForceChangeTypeBySpeaker, and the tail points at the parent.
            string cardName = null;
            if (cardView != null)
            {
                CardInfo cardInfo = cardView.GetCardInfo();
                cardName = cardInfo.CardName;
                wordTo = cardView.GetFaceWorldPosition();
            }
            var main = Camera.main;
            if (main == null)
                main = Camera.allCameras[0];
            var viewportPoint = main.WorldToViewportPoint(wordTo);
            // Shifts the viewport point so the screen centre is the origin; the offset below then
            // points back toward the centre.
            viewportPoint -= new Vector3(0.5f, 0.5f);
            float holdDuration;
            SpeechBubbleType type;
            ParseAndTrimOption(ref speech, out type, out holdDuration);
            var speechBubbleOffset = PresentationDataRepository.Data.Common.SpeechBubbleOffset;
            var direction = -new Vector2(Mathf.Sign(viewportPoint.x), Mathf.Sign(viewportPoint.y));
            var speechBubble = Object.Instantiate(original, parent);
            speechBubble.transform.localPosition = Vector2.Scale(direction, speechBubbleOffset);
            speechBubble.transform.localRotation = Quaternion.identity;
            speechBubble.transform.localScale = Vector3.one;
            speechBubble.Initialize(type, cardName, speech, wordTo);
            speechBubble.PlayPop(holdDuration);
            // The extra offset is applied after Initialize has aimed the tail, so the tail
            // direction reflects the position before this shift.
            speechBubble.transform.localPosition += new Vector3(additionalOffset.x, additionalOffset.y);
            return speechBubble;
        }

        /// <summary>
        /// 대사에 포함된 연출 옵션을 분석해 반환하고, 파싱한 결과는 삭제합니다.
        /// </summary>
        /// <param name="speech">대사</param>
        /// <param name="type">대사의 종류</param>
        /// <param name="holdDuration">대사가 남아있는 시간</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ParseAndTrimOption(ref string speech, out SpeechBubbleType type, out float holdDuration)
        {
            type = SpeechBubbleType.Auto;
            holdDuration = 2f;
            // Adding 1 turns a missing '[' into 0, which the check below rejects. Empty brackets
            // such as "[]" fail the start-before-end test and stay in the speech.
            var optionStart = speech.IndexOf('[') + 1;
            var optionEnd = speech.IndexOf(']');
            if (optionStart < optionEnd && optionStart > 0)
            {
                var text = speech.Substring(optionStart, optionEnd - optionStart);
                // Options are separated by commas, question and exclamation marks, and ideographic
                // punctuation. A period counts as a separator unless it sits between two digits,
                // so decimals survive. Example: "[Shout,3.5]Hey!" gives the options "Shout" and
                // "3.5".
                var options = Array.FindAll(Regex.Split(text, "[，？！、。・,?!]|(?<!\\d)[．.]|[．.](?!\\d)"), s => s.Length > 0);
                for (var i = 0; i < options.Length; i++)
                {
                    var option = options[i];
                    float parsedDuration;
                    // Numbers set the hold time and anything else is parsed as a type; when
                    // several appear, the last of each kind wins.
                    if (float.TryParse(option, out parsedDuration))
                        holdDuration = parsedDuration;
                    else
                    {
                        type = EnumEx.Parse<SpeechBubbleType>(option, false);
                    }
                }
                // Everything up to and including ']' is removed, so text before the bracket is
                // dropped as well.
                speech = speech.Substring(optionEnd + 1);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SpeechBubble()
        {
            // Whitespace that separates tokens. Newline is deliberately absent so that it stays
            // attached to its token.
            DELIMITERS = new char[]
            {
                ' ',
                '\r',
                '\u00a0',
                '\u3000',
                '\u200b'
            };
            // Full-width and half-width punctuation after which non-word-spacing text may break.
            PUNCTUATION_MARKS = new char[]
            {
                '，',
                '．',
                '？',
                '！',
                '、',
                '。',
                '・',
                ',',
                '.',
                '?',
                '!'
            };
            // Characters that Split keeps attached to the following chunk, like digits.
            CONTINUOUS_MARKS = new char[]
            {
                '-',
                '+',
                'x',
                'X',
                '/'
            };
        }

        private partial class TextInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public float GetWidth(int begin, int end)
            {
                // Sums per-character widths over the half-open range [begin, end), indexed into
                // the concatenated token string.
                var width = 0f;
                for (var i = begin; i < end; i++)
                    width += characterWidths[i];
                return width;
            }

            /// <summary>
            /// AdjustTextInternal compares this against the fitting line count times the rect width
            /// to reject a size early.
            /// </summary>
            public float EstimatedTextWidth
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set;
            }

            public float SpaceWidth
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set;
            }

            public float LineHeight
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set;
            }

            public float Leading
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set;
            }

            public char SpaceCharacter
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;
                [MethodImpl(MethodImplOptions.NoInlining)]
                private set;
            }
        }

        public partial struct FontSetting
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public static FontSetting GetTemplate(Language language)
            {
                // Languages without their own template fall back to the Korean one.
                if (TEMPLATES.ContainsKey(language))
                    return TEMPLATES[language];
                return TEMPLATES[Language.Korean];
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static FontSetting()
            {
                // Registers templates for English and Korean.
                EnumDictionary<Language, FontSetting> enumDictionary = new EnumDictionary<Language, FontSetting>();
                enumDictionary.Add(Language.English, new FontSetting
                {
                    FontEnum = FontEnum.AnimeAce2,
                    FontStyle = FontStyle.Normal,
                    FontSize = 16,
                    LineSpacing = 1.0f
                });
                enumDictionary.Add(Language.Korean, new FontSetting
                {
                    FontEnum = FontEnum.Default,
                    FontStyle = FontStyle.Italic,
                    FontSize = 18,
                    LineSpacing = 0.75f
                });
                TEMPLATES = enumDictionary;
            }
        }
    }
}
