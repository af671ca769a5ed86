/*
 * Extension methods on UI Text that pass localization work to a TextTranslator component, which is
 * added on demand through GetOrAddComponent. SetTextTranslator hands a key and format arguments to
 * that component. SetTextData stores per-language font data on the component, reusing the existing
 * entry for that language or starting from the Text's current settings. SetText changes font and
 * style right away only for the repository's current target language, while size and spacing are
 * applied for any language.
 */
using ZenviRen.Data;
using ZenviRen.Localization;
using Melvezo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI Text 확장 메서드
/// </summary>
public static class TextTranslatorEx
{
    /// <summary> text Translator 텍스트 설정 </summary>
    /// <param name="localizeKey">테이블 클래스 명/enum text key/임의 텍스트</param>
    public static void SetTextTranslator(this Text text, string localizeKey, params object[] args)
    {
        // A null Text returns before any component is added.
        if (text == null)
        {
            return;
        }

        var textTranslator = text.GetOrAddComponent<TextTranslator>();
        if (textTranslator == null)
        {
            return;
        }

        textTranslator.SetTextTranslator(text, localizeKey, args);
    }

    /// <summary> 텍스트 데이터 설정 </summary>
    /// <param name="language">언어</param>
    /// <param name="fontEnum">폰트</param>
    public static void SetTextData(this Text text, Language language, FontEnum fontEnum)
    {
        var textTranslator = text.GetOrAddComponent<TextTranslator>();
        if (textTranslator == null)
        {
            return;
        }

        // Existing data for the language keeps its size, spacing and style, and only its font is
        // replaced; otherwise the Text's current size, spacing, style and font are the starting
        // values.
        var data = textTranslator.ContainTextData(language) ? textTranslator.GetTextData(language) : new TextData(text);
        data.font = FontManager.FindFont(fontEnum, language);
        textTranslator.SetTextData(language, data);
        textTranslator.localizationFontSetting = true;
    }

    /// <summary> 텍스트 </summary>
    public static void SetText(this Text text, Language language, FontEnum fontEnum, FontStyle fontStyle, int fontSize, float lineSpacing)
    {
        // Font and style change only when language is the active target, so setting up another
        // language leaves the displayed font alone; fontSize and lineSpacing below are always
        // written.
        if (language == DB.LocalizationDataRepository.TargetLanguage)
        {
            text.font = FontManager.FindFont(fontEnum, language);
            text.fontStyle = fontStyle;
        }

        text.fontSize = fontSize;
        text.lineSpacing = lineSpacing;
    }
}
