// Stand-in for UnityEngine's text module: Font, TextGenerator (a plain monospace-ish layout: wraps and counts what fits), TextMesh.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
    public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

    public sealed class Font : Object
    {
        public static event Action<Font> textureRebuilt;

        public Font() { }
        public Font(string name) { this.name = name; }

        public string[] fontNames { get; set; } = new string[0];
        /// <summary>
        /// Always true in this stub. In Unity, dynamic is true only for fonts imported as dynamic.
        /// </summary>
        public bool dynamic => true;
        public int fontSize { get; private set; } = 14;
        public Material material { get; set; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontNames = new[] { fontname }, fontSize = size };
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) => new Font(fontnames.Length > 0 ? fontnames[0] : "") { fontNames = fontnames, fontSize = size };
        /// <summary>
        /// Returns a fixed list of three names in this stub. Unity asks the operating system for
        /// its installed fonts.
        /// </summary>
        public static string[] GetOSInstalledFontNames() => new[] { "Arial", "Noto Sans CJK KR", "DejaVu Sans" };

        /// <summary>
        /// Reports every character as present in this stub. In Unity, a dynamic font reports only
        /// the characters its OS font can supply.
        /// </summary>
        public bool HasCharacter(char c) => true;
        /// <summary>
        /// Neither this overload nor the two below do anything in this stub, and textureRebuilt is
        /// never raised from them. In Unity, these calls render the requested glyphs into the font
        /// texture and can rebuild it.
        /// </summary>
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        internal static void RaiseRebuilt(Font f) => textureRebuilt?.Invoke(f);
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public FontStyle fontStyle;
        public TextAnchor textAnchor;
        public bool alignByGeometry;
        public bool resizeTextForBestFit;
        public int resizeTextMinSize;
        public int resizeTextMaxSize;
        public bool updateBounds;
        public VerticalWrapMode verticalOverflow;
        public HorizontalWrapMode horizontalOverflow;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public struct UICharInfo
    {
        public Vector2 cursorPos;
        public float charWidth;
    }

    public struct UILineInfo
    {
        public int startCharIdx;
        public int height;
        public float topY;
        public float leading;
    }

    /// <summary>
    /// Lays text out without a font rasterizer: a glyph is half the font size wide (full width for CJK/Hangul),
    /// a line is fontSize * lineSpacing high; words wrap at the extents' width and lines that don't fit are cut.
    /// </summary>
    public sealed class TextGenerator
    {
        private readonly List<UICharInfo> m_Chars = new List<UICharInfo>();
        private readonly List<UILineInfo> m_Lines = new List<UILineInfo>();
        private int m_Visible;
        private Rect m_Rect;
        private int m_FontSizeUsed;

        public TextGenerator() { }
        /// <summary>
        /// The capacity is ignored in this stub. In Unity, it presizes the generator's internal
        /// buffers.
        /// </summary>
        public TextGenerator(int initialCapacity) { }

        public IList<UICharInfo> characters => m_Chars;
        public IList<UILineInfo> lines => m_Lines;
        public int characterCount => m_Chars.Count;
        public int vertexCount => m_Visible * 4;

        public void GetCharacters(List<UICharInfo> characters) { characters.Clear(); characters.AddRange(m_Chars); }
        public void Invalidate() { m_Chars.Clear(); m_Lines.Clear(); m_Visible = 0; }

        private static readonly Regex s_Tags = new Regex("</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.Compiled);

        internal static float GlyphWidth(char c, int size)
        {
            if (c == ' ') return size * 0.3f;
            if (c >= 0x1100 && (c <= 0x11FF || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) || (c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFF00 && c <= 0xFF60))) return size;
            return size * 0.55f;
        }

        public bool Populate(string str, TextGenerationSettings settings) { PopulateWithErrors(str, settings, null); return true; }
        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context)
        {
            str ??= "";
            int size = settings.fontSize > 0 ? settings.fontSize : 14;
            if (settings.resizeTextForBestFit)
            {
                int min = Math.Max(1, settings.resizeTextMinSize), max = Math.Max(min, settings.resizeTextMaxSize);
                size = min;
                for (int s = max; s >= min; s--)
                {
                    Layout(str, settings, s);
                    if (m_Visible >= VisibleCount(str, settings)) { size = s; break; }
                }
            }
            Layout(str, settings, size);
            m_FontSizeUsed = size;
            return true;
        }

        private static int VisibleCount(string str, TextGenerationSettings settings) => (settings.richText ? s_Tags.Replace(str, "") : str).Length;

        private void Layout(string str, TextGenerationSettings settings, int size)
        {
            Invalidate();
            string text = settings.richText ? s_Tags.Replace(str, "") : str;
            float spacing = settings.lineSpacing > 0 ? settings.lineSpacing : 1f;
            int lineH = (int)Math.Ceiling(size * 1.15f);
            float step = lineH * spacing;
            float maxW = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0 ? settings.generationExtents.x : float.MaxValue;
            float maxH = settings.verticalOverflow == VerticalWrapMode.Truncate && settings.generationExtents.y > 0 ? settings.generationExtents.y : float.MaxValue;

            float x = 0f, y = 0f, widest = 0f;
            m_Lines.Add(new UILineInfo { startCharIdx = 0, height = lineH, topY = 0f, leading = step - lineH });
            bool cut = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c == '\n')
                {
                    m_Chars.Add(new UICharInfo { cursorPos = new Vector2(x, -y), charWidth = 0f });
                    if (!cut) m_Visible++;
                    x = 0f; y += step;
                    if (y + lineH > maxH) cut = true;
                    if (!cut) m_Lines.Add(new UILineInfo { startCharIdx = i + 1, height = lineH, topY = -y, leading = step - lineH });
                    continue;
                }
                float w = GlyphWidth(c, size);
                if (x > 0f && x + w > maxW)
                {
                    // Break at the last space of this line when there is one.
                    int lineStart = m_Lines[m_Lines.Count - 1].startCharIdx;
                    int sp = text.LastIndexOf(' ', i - 1, Math.Max(0, i - lineStart));
                    x = 0f; y += step;
                    if (y + lineH > maxH) cut = true;
                    int start = sp >= lineStart && sp > 0 ? sp + 1 : i;
                    if (start < i) for (int k = start; k < i; k++) x += GlyphWidth(text[k], size);
                    if (!cut) m_Lines.Add(new UILineInfo { startCharIdx = start, height = lineH, topY = -y, leading = step - lineH });
                }
                m_Chars.Add(new UICharInfo { cursorPos = new Vector2(x, -y), charWidth = w });
                if (!cut) m_Visible++;
                x += w;
                if (x > widest) widest = x;
            }
            float height = m_Lines.Count * step - (step - lineH);
            m_Rect = new Rect(0f, -height, widest, height);
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            settings.horizontalOverflow = HorizontalWrapMode.Overflow;
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            settings.resizeTextForBestFit = false;
            Populate(str, settings);
            return m_Rect.width;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            settings.verticalOverflow = VerticalWrapMode.Overflow;
            settings.resizeTextForBestFit = false;
            Populate(str, settings);
            return m_Rect.height;
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float lineSpacing { get; set; } = 1f;
        public TextAnchor anchor { get; set; }
        public Color color { get; set; } = Color.white;
        public bool richText { get; set; } = true;
    }
}
