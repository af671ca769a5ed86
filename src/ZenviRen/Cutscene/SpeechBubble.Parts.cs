using System.Collections.Generic;
using ZenviRen.Localization;
using Melvezo;
using NHyphenator;
using UnityEngine;
using UnityEngine.UI;

namespace ZenviRen.Cutscene
{
    /// <summary>
    /// The parts of the speech bubble prefab, the text being laid out and the character sets the
    /// layout splits on.
    /// </summary>
    public partial class SpeechBubble
    {
        private static readonly char[] DELIMITERS;
        private static readonly char[] PUNCTUATION_MARKS;
        private static readonly char[] CONTINUOUS_MARKS;

        [SerializeField] private Text text;
        [SerializeField] private RectTransform backgroundTransform;
        /// <summary>
        /// The tail of the active bubble style, picked again whenever the style changes.
        /// </summary>
        private Image tailImage;
        /// <summary>
        /// The bubble shape; its opaque pixels bound where the text may go.
        /// </summary>
        private Texture2D bubbleTexture;
        private string[] tokens;
        /// <summary>
        /// Only made for languages with hyphenation patterns; null otherwise.
        /// </summary>
        private Hyphenator hyphenator;

        /// <summary>
        /// Measures of the bubble's text as the text component would draw it: every character's
        /// width and the line metrics.
        /// </summary>
        private partial class TextInfo
        {
            private readonly float[] characterWidths;

            /// <summary>
            /// Widths of concatenatedText's characters in the text's font, size and style, laid out
            /// on one line. Tokens of languages without word spacing are joined by a zero-width
            /// space, which takes no width.
            /// </summary>
            public TextInfo(Language language, Text text, string concatenatedText)
            {
                var settings = text.GetGenerationSettings(Vector2.zero);
                settings.richText = false;
                settings.resizeTextForBestFit = false;
                settings.horizontalOverflow = HorizontalWrapMode.Overflow;
                settings.verticalOverflow = VerticalWrapMode.Overflow;

                var generator = new TextGenerator();
                generator.Populate(concatenatedText, settings);
                var characters = generator.characters;
                characterWidths = new float[concatenatedText.Length];
                var width = 0f;
                for (var i = 0; i < characterWidths.Length && i < characters.Count; i++)
                {
                    characterWidths[i] = characters[i].charWidth;
                    width += characterWidths[i];
                }
                EstimatedTextWidth = width;

                var line = generator.lines.Count > 0 ? generator.lines[0] : new UILineInfo { height = text.fontSize };
                LineHeight = line.height;
                Leading = line.leading;

                SpaceCharacter = language.IsWordSpacingLanguage() ? ' ' : '\u200b';
                SpaceWidth = SpaceCharacter == ' ' ? generator.GetPreferredWidth(" ", settings) : 0f;
            }
        }

        public partial struct FontSetting
        {
            /// <summary>
            /// The bubble's font settings by language; filled by the static constructor.
            /// </summary>
            private static readonly EnumDictionary<Language, FontSetting> TEMPLATES;

            public FontEnum FontEnum;
            public FontStyle FontStyle;
            public int FontSize;
            public float LineSpacing;
        }
    }

    internal static class SpeechBubbleCameraEx
    {
        /// <summary>
        /// Screen point of a world position. A position behind the camera comes out mirrored
        /// through the screen centre; it is mirrored back so that it lies on the side where the
        /// position is.
        /// </summary>
        public static Vector3 WorldToScreenPointAndResolveIfReversed(this Camera camera, Vector3 position)
        {
            var point = camera.WorldToScreenPoint(position);
            if (point.z < 0f)
            {
                point.x = camera.pixelWidth - point.x;
                point.y = camera.pixelHeight - point.y;
            }
            return point;
        }
    }
}
