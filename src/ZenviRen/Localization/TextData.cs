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

        public TextData()
        {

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
                // A font without a registered enum is replaced by the language's lookup for None,
                // while a registered font is applied as it is.
                if (fontEnum == FontEnum.None)
                {
                    text.font = FontManager.FindFont(fontEnum, language);
                }
                else
                {
                    text.font = font;
                }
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
