/*
 * Sets a tab's label and its separator line. If the localization repository returns a non-empty
 * translation for the label, the Text child is bound to the label as a translation key; otherwise
 * the raw label is shown after the font check. The Line child is hidden when isHideLine is set.
 */
using Melvezo;
using ZenviRen.Localization;
using UnityEngine.UI;

namespace ZenviRen.UI.Tab
{
    public class TabToggle : MVUIPartBehaviour
    {
        public void Set(string label,bool isHideLine = false)
        {
            var target = transform.FindChildByName<Text>("Text");
           
            var translatedText = Data.DB.LocalizationDataRepository.TranslateText(label);
            if (translatedText.Length > 0)
            {
                target.SetTextTranslator(label);
            }
            else
            {
                target.CheckDefaultFont().text = label;
            }

            var line = transform.FindChildByName<Image>("Line");
            line.SetActive(!isHideLine);


        }
    }
}
