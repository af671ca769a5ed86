/*
 * On Start, when the object's TextTranslator is enabled, restyles its Text for the target
 * language: the text is fixed for comics use, and the font, style and line spacing come from that
 * language's speech bubble template.
 */
using UnityEngine;
using UnityEngine.UI;

using ZenviRen.Localization;

namespace ZenviRen.Cutscene
{
    using static ZenviRen.Data.DB;
    public class ComicsFontSetter : MonoBehaviour
    {
        private void Start()
        {
            Text _comicsText = gameObject.GetComponent<Text>();

            TextTranslator _textTranslator = gameObject.GetComponent<TextTranslator>();
            if (_textTranslator.enabled)
            {
                Language _language = LocalizationDataRepository.TargetLanguage;
                FontManager.CheckDefaultFont(_comicsText).text = FontManager.Fix(_comicsText.text, FontPurpose.Comics, _language);
                SpeechBubble.FontSetting _from = SpeechBubble.FontSetting.GetTemplate(Language.English);
                SpeechBubble.FontSetting _to = SpeechBubble.FontSetting.GetTemplate(_language);
                _comicsText.font = FontManager.FindFont(_to.FontEnum, _language);
                _comicsText.fontStyle = _to.FontStyle;
                // Scales the authored size by the target template's size relative to the English
                // one; for example, size 30 with an English template of 20 and a target of 24
                // becomes 30*24/20 = 36.
                _comicsText.fontSize = (_comicsText.fontSize * _to.FontSize) / _from.FontSize;
                _comicsText.lineSpacing = _to.LineSpacing;
            }
        }
    }
}
