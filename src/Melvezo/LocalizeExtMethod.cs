using System.Runtime.CompilerServices;
using UnityEngine.UI;
using ZenviRen.Localization;

namespace Melvezo
{
    /// <summary>
    /// 현지화 확장 메서드: text keys, numbers and UI texts shown in the current language.
    /// </summary>
    public static class LocalizeExtMethod
    {
        /// <summary>
        /// The key's text in the current language: null for a null or empty key (or before the
        /// table is loaded), an empty string for a key the table lacks.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TranslateText(this string key)
        {
            return ZenviRen.Data.DB.LocalizationDataRepository?.TranslateText(key);
        }

        /// <summary>
        /// ValueTextUpdater.GetLocaleValue in extension form: group separators from six digits on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetLocaleValue(this int value)
        {
            return ValueTextUpdater.GetLocaleValue(value);
        }

        /// <summary>
        /// Shows the key's translation; a key with no text in the table shows the key itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void TranslateOrSetDefault(this Text text, string key)
        {
            var translated = key.TranslateText();
            text.CheckDefaultFont().text = translated.IsNullOrEmpty() ? key : translated;
        }
    }
}
