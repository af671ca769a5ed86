using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;


namespace ZenviRen.Localization
{
    [System.Serializable]
    public partial class TextData
    {
        public int fontSize;
        public float lineSpacing;
        public Font font;
        public FontStyle fontStyle;

        public TextData()
        {

        }

        /// <summary>
        /// Text의 현재 글자 설정을 옮겨 받는다.
        /// </summary>
        public TextData(Text text)
        {
            fontSize = text.fontSize;
            lineSpacing = text.lineSpacing;
            fontStyle = text.fontStyle;
            font = text.font;
        }

        public void SetText(Text text, Language language)
        {
            // A zero font size marks size, spacing and style as unset, so they are left unchanged.
            if (fontSize != 0)
            {
                text.fontSize = fontSize;
                text.lineSpacing = lineSpacing;
                text.fontStyle = fontStyle;
            }

            if (font != null)
            {
                var fontEnum = FontManager.FindFontEnum(font.name);
                // A font without a registered enum (FindFontEnum gives Default for it) is replaced by
                // the language's default font, and a registered font by its font for the language.
                text.font = FontManager.FindFont(fontEnum, language);
            }
        }

        public bool IsEmpty()
        {
            // Empty means neither a size nor a font has been set.
            return this.fontSize == 0 && this.font == null;
        }

        public string GetFontName()
        {
            if (font != null)
            {
                return font.name;
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
