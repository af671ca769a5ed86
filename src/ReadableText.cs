/*
 * Keeps a UI Text readable by fitting its RectTransform inside a maximum size and, when word
 * slicing is on, rewriting the string with line breaks so lines come out near an even width. The
 * Text's dirty-vertices callback drives SetDirty, which records outside text changes. It then
 * calls SliceText, where the nested TextController measures per-line word widths and may insert
 * breaks. Last comes ResizeRect, which sizes the rect in stages and falls back to best fit when
 * characters do not fit. The stage flags persist across callbacks until ResetRect clears them, and
 * the ignore flag keeps the component's own writes to the text from re-entering SetDirty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using ZenviRen.Localization;
using static ZenviRen.Data.DB;
using Melvezo;
using System;
using UnityEngine.Serialization;

[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
[RequireComponent(typeof(RectTransform))]
[DisallowMultipleComponent]
public partial class ReadableText : UIBehaviour, ILayoutSelfController
{
    /// <summary>
    /// Upper bound for the rect. ResetRect restores the rect to this size, and ResizeRect uses 60%
    /// of its width as the minimum width.
    /// </summary>
    [FormerlySerializedAs("MaxSize"), SerializeField]
    private Vector2 maxSize;
    [FormerlySerializedAs("IsSliceWord"), SerializeField]
    private bool isSliceWord;
    [SerializeField, FormerlySerializedAs("IsHyphen")]
    private bool isHyphen;

    Text text;
    TextController textRectController;
    RectTransform rectTransformCache;

    /// <summary>
    /// originalText is the last text set from outside, with trailing line breaks trimmed.
    /// beforeText is the last string seen or written here, and SetDirty compares against it to spot
    /// outside changes.
    /// </summary>
    string originalText;
    string beforeText;

    /// <summary>
    /// isSuccess ends the slice-and-resize work until ResetRect. readable and adjusted make each
    /// staged SetSize in ResizeRect happen once per cycle.
    /// </summary>
    bool isSuccess;
    /// <summary>
    /// Set while this component assigns text.text, so that SetDirty returns early for those writes.
    /// </summary>
    bool ignore;
    bool readable;
    bool adjusted;

    public Vector2 MaxSize
    {
        get { return maxSize; }
        set
        {
            maxSize = value;
            ResetRect();
        }
    }
    public bool IsSliceWord
    {
        get { return isSliceWord; }
        set
        {
            isSliceWord = value;
            // Puts back the unsliced text so that breaks inserted under the previous setting are
            // dropped before re-measuring.
            FontManager.CheckDefaultFont(text).text = originalText;
            ResetRect();
        }
    }
    public bool IsHyphen
    {
        get { return isHyphen; }
        set
        {
            isHyphen = value;
            ResetRect();
        }
    }

    RectTransform rectTransform
    {
        get
        {
            if (!rectTransformCache)
            {
                rectTransformCache = (RectTransform)transform;
            }
            return rectTransformCache;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        text = GetComponent<Text>();
        if (text)
        {
            text.RegisterDirtyVerticesCallback(SetDirty);
        }
        else
        {
            // Without a Text component, hyphenation is turned off and slicing follows the target
            // language: on for Chinese and Japanese, off otherwise.
            IsHyphen = false;
            switch (ZenviRen.Data.DB.LocalizationDataRepository.TargetLanguage)
            {
                case Language.Traditional_Chinese: case Language.Simplified_Chinese: case Language.Japanese:
                    IsSliceWord = true;
                    break;
                default:
                    IsSliceWord = false;
                    break;
            }
        }
        textRectController = new TextController(text, rectTransform);
        ResetRect();
    }

    protected override void OnDisable()
    {
        text = GetComponent<Text>();
        if (text)
        {
            text.UnregisterDirtyVerticesCallback(SetDirty);
            text = null;
        }
        base.OnDisable();
    }

    /// <summary>
    /// Any size change re-runs the measuring and resizing pipeline.
    /// </summary>
    protected override void OnRectTransformDimensionsChange()
    {
        SetDirty();
    }

    /// <summary>
    /// The layout interface is implemented with empty bodies; sizing happens in SetDirty instead.
    /// </summary>
    public virtual void SetLayoutHorizontal()
    {

    }

    public virtual void SetLayoutVertical()
    {

    }

    private void SetDirty()
    {
        if (!IsActive())
        {
            return;
        }
        if (text == null || ignore)
        {
            return;
        }

        // Trailing line breaks would otherwise be measured as an extra empty line.
        text.text = text.text.TrimEnd('\r', '\n');

        // A text that differs from beforeText came from outside. It becomes the new originalText,
        // best fit is switched off so measurement uses the real font size, and sizing restarts
        // from MaxSize.
        if (beforeText != text.text)
        {
            ignore = true;

            originalText = text.text;
            text.resizeTextForBestFit = false;
            beforeText = originalText.Replace('\r', ' ');
            FontManager.CheckDefaultFont(text).text = beforeText;

            ignore = false;
            ResetRect();
        }

        SliceText();
        ResizeRect();
    }

    /// <summary>
    /// Clears all stage flags and restores MaxSize so that the next ResizeRect starts from the full
    /// size.
    /// </summary>
    public void ResetRect()
    {
        adjusted = false;
        readable = false;
        isSuccess = false;
        RectTransformEx.SetSizeWithCurrentAnchors(rectTransform, MaxSize);
    }

    void SliceText()
    {
        // Widths are re-measured on every call so that they match the current rect. Slicing runs
        // only while isSliceWord is set and the cycle has not yet succeeded.
        textRectController.SplitTextToWord();
        if (isSliceWord && !isSuccess)
        {
            ignore = true;

            beforeText = textRectController.SliceWordsByRect(IsHyphen);
            FontManager.CheckDefaultFont(text).text = beforeText;

            ignore = false;
        }
    }

    void ResizeRect()
    {
        if (isSuccess)
        {
            return;
        }

        // Example with MaxSize (500,200): minX is 300, maxX is the preferred width clamped to
        // 300..500, and maxY is the preferred height capped at 200.
        var size = MaxSize;
        var minX = size.x * 0.6f;
        var maxX = GetAdjustedSize(0, minX, size.x);
        var minY = 0f;
        var maxY = GetAdjustedSize(1, minY, size.y);

        // Without slicing, the width comes from ResizedTextRectWidth, which balances the last two
        // lines. With slicing, the clamped preferred width is used.
        var x = !IsSliceWord ? textRectController.ResizedTextRectWidth() : maxX;
        var readableSize = new Vector2(x, maxY);

        // This local maxSize is the clamped preferred size. The field is reached as this.maxSize
        // in the test below.
        var maxSize = new Vector2(maxX, maxY);
        // Stage one sets the rect to the readable size. A later pass that finds the rect already
        // at that size marks readable.
        if (!rectTransform.rect.size.Approximately(readableSize) && !readable)
        {
            RectTransformEx.SetSizeWithCurrentAnchors(rectTransform, readableSize);
        }
        else
        {
            readable = true;
        }

        var generator = new TextGenerator();
        generator.Populate(text.text, text.GetGenerationSettings(rectTransform.rect.size));

        // Stage two runs when the rect width or the last line width falls outside minX..MaxSize.x.
        // In that case the rect is set to the clamped preferred size once. Otherwise the stage
        // counts as done straight away.
        if (minX > rectTransform.rect.size.x
                || rectTransform.rect.size.x > this.maxSize.x
                || minX > textRectController.LastLineSize()
                || textRectController.LastLineSize() > this.maxSize.x)
        {
            if (!rectTransform.rect.size.Approximately(maxSize) && !adjusted)
            {
                RectTransformEx.SetSizeWithCurrentAnchors(rectTransform, maxSize);
            }
            else
            {
                adjusted = true;
            }
        }
        else
        {
            adjusted = true;
        }

        generator.Populate(text.text, text.GetGenerationSettings(rectTransform.rect.size));

        // When the generator fits fewer characters than the string holds, the text overflows. The
        // unsliced text is restored, best fit is enabled, and the method returns without isSuccess
        // so the next callback retries. Because best fit stays on, this branch does not repeat
        // until an outside change turns it off.
        if (!text.resizeTextForBestFit && text.text.Length > generator.characterCount && adjusted)
        {
            ignore = true;
            beforeText = originalText.Replace('\r', ' ');
            FontManager.CheckDefaultFont(text).text = beforeText;
            text.resizeTextForBestFit = true;
            ignore = false;
            ResetRect();
            return;
        }
        isSuccess = true;
    }

    /// <summary>
    /// Takes the preferred size on one axis and clamps it to min..max, where a bound of 0 leaves
    /// that side open. For example, min 300 and max 500 turn a preference of 620 into 500 and a
    /// preference of 120 into 300.
    /// </summary>
    private float GetAdjustedSize(int axis, float min, float max)
    {
        float size;
        min = Mathf.Max(0, min);
        max = Mathf.Max(min, max);
        size = LayoutUtility.GetPreferredSize(rectTransform, axis);
        if (!Mathf.Approximately(min, 0))
        {
            size = Mathf.Max(size, min);
        }
        if (!Mathf.Approximately(max, 0))
        {
            size = Mathf.Min(size, max);
        }
        return size;
    }

    [ContextMenu("EditResizeRect")]
    public void EditResizeRect()
    {
      if (text == null)
      {
        text = GetComponent<Text>();
      }
      if (textRectController == null)
      {
        textRectController = new TextController(text, rectTransform);
      }
      beforeText = string.Empty;
      ResetRect();
      SetDirty();
      ResizeRect();
    }

    [Handler]
    void Handler(ChangeLanguageMessage msg)
    {
        switch (msg.language)
        {
            case Language.Traditional_Chinese:
            case Language.Simplified_Chinese:
            case Language.Japanese:
                IsSliceWord = true;
                break;
            default:
                IsSliceWord = false;
                break;
        }
    }

    partial class TextController
    {
        /// <summary>
        /// One list per generated line. Each list holds the summed width of every word plus the
        /// width of each blank character on its own. lineWidthList holds each line's total.
        /// </summary>
        List<List<float>> wordsWidthListList = new List<List<float>>();
        List<float> lineWidthList = new List<float>();
        Text text;
        RectTransform rectTransform;

        public TextController(Text text, RectTransform rectTransform)
        {
            this.text = text;
            this.rectTransform = rectTransform;
        }

        /// <summary>
        /// Lays the text out at the current rect size and walks the characters in step with the
        /// generator's lines. A generator character index is taken to match the string index.
        /// </summary>
        public void SplitTextToWord()
        {
            var generator = new TextGenerator();
            generator.Populate(text.text, text.GetGenerationSettings(rectTransform.rect.size));

            wordsWidthListList.Clear();

            var lines = new List<UILineInfo>(generator.lines);
            var charWidthList = new List<float>();

            var nextIndex = 1;
            // This is the start of the second line, or characterCount - 1 when there is only one
            // line.
            var nextLineStart = lines.Count > nextIndex ? lines[nextIndex].startCharIdx : generator.characterCount - 1;

            var characterIndex = 0;
            for (; characterIndex < nextLineStart && characterIndex < text.text.Length && IsBlank(text.text[characterIndex]); characterIndex++)
            {
                charWidthList.Add(generator.characters[characterIndex].charWidth);
            }
            // A first line made only of blanks is closed as a line of its own.
            if (characterIndex == nextLineStart)
            {
                wordsWidthListList.Add(new List<float>(charWidthList));
                charWidthList.Clear();
                nextIndex++;
                nextLineStart = lines.Count > nextIndex ? lines[nextIndex].startCharIdx : generator.characterCount - 1;
            }

            var tmpText = text.text;
            // A zero-width space after each '\n' makes the split end a word there, while the '\n'
            // stays part of that word's length.
            tmpText = tmpText.Replace("\n", "\n" + '\u200B');
            var strs = tmpText.Split(' ', '\r', '\u200B');

            foreach (var str in strs)
            {
                if (str == string.Empty)
                {
                    continue;
                }
                var length = 0f;
                for (int i = characterIndex; i < characterIndex + str.Length; ++i)
                {
                    // Stops at the generator's character count, since the string can hold more
                    // characters than were generated.
                    if (i >= generator.characterCount)
                    {
                        break;
                    }
                    length += generator.characters[i].charWidth;
                }
                charWidthList.Add(length);
                characterIndex += str.Length;

                for (; characterIndex < nextLineStart && characterIndex < text.text.Length && IsBlank(text.text[characterIndex]); characterIndex++)
                {
                    charWidthList.Add(generator.characters[characterIndex].charWidth);
                }
                // Reaching the next line's start closes the current line's list and advances to
                // the following line boundary.
                if (characterIndex >= nextLineStart)
                {
                    wordsWidthListList.Add(new List<float>(charWidthList));
                    charWidthList.Clear();
                    nextIndex++;
                    nextLineStart = lines.Count > nextIndex ? lines[nextIndex].startCharIdx : generator.characterCount - 1;
                }
            }

            lineWidthList.Clear();
            foreach (var list in wordsWidthListList)
            {
                var width = 0f;
                foreach (var charWidth in list)
                {
                    width += charWidth;
                }
                lineWidthList.Add(width);
            }
        }

        /// <summary>
        /// Returns the text unchanged when nothing was measured or when the last line is already
        /// wider than a third of the rect. Otherwise it inserts breaks each time the accumulated
        /// width reaches stride.
        /// </summary>
        public string SliceWordsByRect(bool isHyphen)
        {
            if (lineWidthList.Count == 0)
            {
                return text.text;
            }
            if (lineWidthList.Last() > rectTransform.rect.size.x * 0.33f)
            {
                return text.text;
            }

            var criticalWidth = 0f;
            foreach (var width_ in lineWidthList)
            {
                criticalWidth += width_;
            }
            var stride = criticalWidth / (lineWidthList.Count - 0.4f);

            var generator = new TextGenerator();
            generator.Populate(text.text, text.GetGenerationSettings(rectTransform.rect.size));
            if (text.text.Length == 0)
            {
                return string.Empty;
            }

            var width = 0f;

            var final = text.text;
            final = final.Replace("\n", "\n" + '\u200B');
            List<string> strs = new List<string>(final.Split('\r', ' ', '\u200B'));
            var strIndex = 0;
            var str = strs[strIndex];
            int index;
            index = 0;

            for (int i = 0; i < generator.characterCount; i++, index++)
            {
                if (index >= str.Length && strIndex < strs.Count - 1)
                {
                    index = 0;
                    ++strIndex;
                    str = strs[strIndex];
                }
                if (index == 0)
                {
                    for (; i < generator.characterCount && i < final.Length && IsBlank(final[i]); i++)
                    {
                        width += generator.characters[i].charWidth;
                    }
                    // Words shorter than 4 characters, words holding a digit, and words whose
                    // break would land near an edge are kept whole. For these, a break goes only
                    // after the word and its blanks.
                    var isTooShort = str.Length < 4;
                    var isNumber = IsNumber(str);
                    var isUnbalanced = IsUnBalance(str, i, generator.characters, width, stride);

                    if (isTooShort || isNumber || isUnbalanced)
                    {
                        for (; i < generator.characterCount && i < final.Length && index < str.Length; i++, index++)
                        {
                            width += generator.characters[i].charWidth;
                        }
                        for (; i < generator.characterCount && i < final.Length && IsBlank(final[i]); i++)
                        {
                            width += generator.characters[i].charWidth;
                        }
                        // Steps back one so that the loop's i++ lands on the first character not
                        // yet counted.
                        i--;
                        if (width >= stride)
                        {
                            final = final.Insert(i, "\n");

                            // The blank just before a new break is dropped so that the line ends
                            // cleanly.
                            if (IsBlank(final[i - 1]))
                            {
                                final = final.Remove(i - 1, 1);
                            }
                            width = 0f;
                        }
                        continue;
                    }
                }
                width += generator.characters[i].charWidth;
                if (width < stride)
                {
                    continue;
                }

                var isWordEnd = IsWord(final[i]);
                bool isPrevWord = i > 0 && IsWord(final[i -1]);
                // Splits inside a word with a hyphen only when the characters on both sides are
                // word characters. The new line's width then restarts from those two characters.
                if (isHyphen && isWordEnd && isPrevWord)
                {
                    final = final.Insert(i, "-\n");
                    width = generator.characters[i - 1].charWidth + generator.characters[i].charWidth;
                }
                else
                {
                    final = final.Insert(i, "\n");

                    if (IsBlank(final[i - 1]))
                    {
                        final = final.Remove(i - 1, 1);
                    }
                    var charWidth = generator.characters[i];
                    width = charWidth.charWidth;
                }
            }
            return final;
        }

        public float ResizedTextRectWidth()
        {
            if (lineWidthList.Count < 2)
            {
                var rectSize = rectTransform.rect.size;
                return rectSize.x;
            }
            for (var lastIndex = lineWidthList.Count - 1; lastIndex > 0; lastIndex--)
            {
                var lastWidth = lineWidthList[lastIndex];
                var last2Width = lineWidthList[lastIndex - 1];

                var wordWidthList = wordsWidthListList[lastIndex - 1];
                var criticalWidth = last2Width * 0.33f;
                if (lastWidth > criticalWidth)
                {
                    continue;
                }

                int wordIndex = 1;
                while ((wordWidthList.Count - wordIndex) > 0 && lastWidth < criticalWidth)
                {
                    lastWidth += wordWidthList[wordWidthList.Count - wordIndex];
                    criticalWidth = (last2Width + lineWidthList[lastIndex] - lastWidth)  * 0.33f;
                    wordIndex++;
                }
                return lineWidthList[lastIndex - 1] + lineWidthList[lastIndex] - lastWidth;
            }

            // No pair of lines is unbalanced, so the current rect width is kept.
            return rectTransform.rect.size.x;
        }

        public float LastLineSize()
        {
            try
            {
                // Yields 0 when no lines were measured.
                return lineWidthList.LastOrDefault();
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                Debug.LogError(text.transform.name + " : " + text.text);
                return 0;
            }
        }

        /// <summary>
        /// True when any character of the string is a digit.
        /// </summary>
        private bool IsNumber(string str)
        {
            for (var i = 0; i < str.Length; i++)
            {
                var c = str[i];
                if ('0' <= c && c <= '9')
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds character widths from startIndex across the word. At the first character where the
        /// total reaches readableWidth, it reports true if that point is within the word's first
        /// two or last two characters. For example, a 6-character word at index 10 that crosses at
        /// index 14 gives 16 - 14 = 2, which is true. A word that never reaches the width also
        /// counts as true.
        /// </summary>
        private bool IsUnBalance(string str, int startIndex, IList<UICharInfo> characters, float lineWidth, float readableWidth)
        {
            for (var i = startIndex; i < str.Length + startIndex && i < characters.Count; i++)
            {
                lineWidth += characters[i].charWidth;
                if (lineWidth >= readableWidth)
                {
                    return i < 2 + startIndex || (str.Length + startIndex - i) <= 2;
                }
            }
            return true;
        }

        /// <summary>
        /// Any non-digit, non-blank character counts, so punctuation does too.
        /// </summary>
        private bool IsWord(char word)
        {
            return !('0' <= word && word <= '9') && !IsBlank(word);
        }

        /// <summary>
        /// Blanks are newline, space, carriage return and zero-width space, the same set used to
        /// split words.
        /// </summary>
        private bool IsBlank(char word)
        {
            return word == '\n' || word == ' ' || word == '\r' || word == '\u200B';
        }
    }
}
