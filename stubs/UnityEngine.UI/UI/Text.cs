// Stand-in for UnityEngine.UI.Text: the string and its font settings kept as set; preferred size estimated from the font size.
using UnityEngine;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Legacy/Text", 100)]
    public class Text : MaskableGraphic, ILayoutElement
    {
        Font m_Font;
        int m_FontSize = 14;
        FontStyle m_FontStyle = FontStyle.Normal;
        bool m_BestFit;
        int m_MinSize = 10;
        int m_MaxSize = 40;
        TextAnchor m_Alignment = TextAnchor.UpperLeft;
        bool m_AlignByGeometry;
        bool m_RichText = true;
        HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;
        float m_LineSpacing = 1.0f;

        protected string m_Text = string.Empty;

        protected Text() { useLegacyMeshGeneration = false; }

        public Font font
        {
            get => m_Font;
            set
            {
                if (m_Font == value) return;
                m_Font = value;
                SetAllDirty();
            }
        }

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text)) return;
                    m_Text = "";
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        public bool supportRichText { get => m_RichText; set { if (m_RichText != value) { m_RichText = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public bool resizeTextForBestFit { get => m_BestFit; set { if (m_BestFit != value) { m_BestFit = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public int resizeTextMinSize { get => m_MinSize; set { if (m_MinSize != value) { m_MinSize = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public int resizeTextMaxSize { get => m_MaxSize; set { if (m_MaxSize != value) { m_MaxSize = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public TextAnchor alignment { get => m_Alignment; set { if (m_Alignment != value) { m_Alignment = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public bool alignByGeometry { get => m_AlignByGeometry; set { if (m_AlignByGeometry != value) { m_AlignByGeometry = value; SetVerticesDirty(); } } }
        public int fontSize { get => m_FontSize; set { if (m_FontSize != value) { m_FontSize = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set { if (m_HorizontalOverflow != value) { m_HorizontalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public VerticalWrapMode verticalOverflow { get => m_VerticalOverflow; set { if (m_VerticalOverflow != value) { m_VerticalOverflow = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public float lineSpacing { get => m_LineSpacing; set { if (m_LineSpacing != value) { m_LineSpacing = value; SetVerticesDirty(); SetLayoutDirty(); } } }
        public FontStyle fontStyle { get => m_FontStyle; set { if (m_FontStyle != value) { m_FontStyle = value; SetVerticesDirty(); SetLayoutDirty(); } } }

        /// <summary>
        /// This is always the canvas scale factor, or 1 without a canvas. For a non-dynamic font,
        /// Unity's Text uses the font's own size divided by fontSize instead.
        /// </summary>
        public float pixelsPerUnit
        {
            get
            {
                var localCanvas = canvas;
                return localCanvas == null ? 1 : localCanvas.scaleFactor;
            }
        }

        /// <summary>
        /// This stub always returns null. Unity's Text returns the texture of the font's material
        /// when there is one.
        /// </summary>
        public override Texture mainTexture => null;

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            var settings = new TextGenerationSettings();
            settings.generationExtents = extents;
            settings.fontSize = m_FontSize;
            settings.resizeTextMinSize = m_MinSize;
            settings.resizeTextMaxSize = m_MaxSize;
            settings.textAnchor = m_Alignment;
            settings.alignByGeometry = m_AlignByGeometry;
            settings.scaleFactor = pixelsPerUnit;
            settings.color = color;
            settings.font = font;
            settings.pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f);
            settings.richText = m_RichText;
            settings.lineSpacing = m_LineSpacing;
            settings.fontStyle = m_FontStyle;
            settings.resizeTextForBestFit = m_BestFit;
            settings.updateBounds = false;
            settings.horizontalOverflow = m_HorizontalOverflow;
            settings.verticalOverflow = m_VerticalOverflow;
            return settings;
        }

        /// <summary>No glyphs are drawn; the mesh is left empty.</summary>
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
        }

        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual float minWidth => 0;
        /// <summary>
        /// The width is estimated only from character count and font size. Font, style and best-fit
        /// sizing are ignored, and the result is not divided by pixelsPerUnit, whereas Unity's Text
        /// measures through its text generator.
        /// </summary>
        public virtual float preferredWidth => TextMeasure.Width(m_Text, m_FontSize, m_RichText);
        public virtual float flexibleWidth => -1;
        public virtual float minHeight => 0;

        public virtual float preferredHeight
        {
            get
            {
                float wrapWidth = m_HorizontalOverflow == HorizontalWrapMode.Wrap && rectTransform != null ? rectTransform.rect.size.x : 0f;
                return TextMeasure.Height(m_Text, m_FontSize, m_LineSpacing, m_RichText, wrapWidth);
            }
        }

        public virtual float flexibleHeight => -1;
        public virtual int layoutPriority => 0;

        public override string ToString() => m_Text;
    }

    /// <summary>Estimate of laid-out text size without font data: half the font size per narrow character, the full size per wide (CJK) one.</summary>
    internal static class TextMeasure
    {
        internal static string StripTags(string s, bool rich)
        {
            if (!rich || string.IsNullOrEmpty(s) || s.IndexOf('<') < 0) return s ?? "";
            var sb = new System.Text.StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '<')
                {
                    int close = s.IndexOf('>', i + 1);
                    if (close > i)
                    {
                        var tag = s.Substring(i + 1, close - i - 1).TrimStart('/');
                        if (tag.StartsWith("b") || tag.StartsWith("i") || tag.StartsWith("color") || tag.StartsWith("size") || tag.StartsWith("material") || tag.StartsWith("quad"))
                        {
                            i = close;
                            continue;
                        }
                    }
                }
                sb.Append(s[i]);
            }
            return sb.ToString();
        }

        internal static float CharWidth(char c, int fontSize) => c >= 0x1100 ? fontSize : fontSize * 0.5f;

        internal static float LineWidth(string line, int fontSize)
        {
            float w = 0;
            foreach (var c in line) w += CharWidth(c, fontSize);
            return w;
        }

        internal static float Width(string text, int fontSize, bool rich)
        {
            float max = 0;
            foreach (var line in StripTags(text, rich).Split('\n'))
                max = Mathf.Max(max, LineWidth(line, fontSize));
            return max;
        }

        internal static float Height(string text, int fontSize, float lineSpacing, bool rich, float wrapWidth)
        {
            var plain = StripTags(text, rich);
            if (plain.Length == 0) return 0;
            int lines = 0;
            foreach (var line in plain.Split('\n'))
            {
                if (wrapWidth > 0)
                    lines += Mathf.Max(1, Mathf.CeilToInt(LineWidth(line, fontSize) / wrapWidth));
                else
                    lines++;
            }
            return lines * fontSize * lineSpacing;
        }
    }
}
