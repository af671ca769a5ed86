/*
 * Resolves Unity fonts for UI text by font family and language, caching one loaded font per
 * FontEnum in a static dictionary and falling back to a dynamic OS font when a font asset can't be
 * loaded. Public lookups map a font name or purpose to a FontEnum, FindFontInternal picks a
 * concrete font name for the language, and GetFont loads it and keeps it in the cache. Calling
 * Initialize makes loading try BundleResources first and gives Simplified Chinese and Japanese
 * their own fonts. Fix rewrites text for the comics font by recasing a standalone i.
 */
using DB = ZenviRen.Data.DB;
using IxmeZa;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;

namespace ZenviRen.Localization
{
    public static class FontManager
    {
        /// <summary>
        /// Created once by GetErrorFont and reused for every later fallback.
        /// </summary>
        private static Font errorFont;
        /// <summary>
        /// Keyed by family rather than font name, so all five Default names share one slot and
        /// switching language replaces that entry.
        /// </summary>
        private static Dictionary<FontEnum, Font> fontDictionary = new Dictionary<FontEnum, Font>();
        /// <summary>
        /// Set only by Initialize; it changes both the font names chosen and where LoadFont looks.
        /// </summary>
        private static bool isAssetBundleLoaded = false;

        public static void Initialize()
        {
            isAssetBundleLoaded = true;
            // Warms the cache with the target language's default font; a null result is simply
            // discarded.
            _ = GetDefaultFont(DB.LocalizationDataRepository.TargetLanguage);
        }

        private static Font FindFontInternal(FontEnum fontEnum, Language language)
        {
            // Each known family substitutes the OS error font when loading yields null.
            switch (fontEnum)
            {
                case FontEnum.AmericanCaptain:
                    return GetFont("American Captain") ?? GetErrorFont();
                case FontEnum.BMDOHYEON:
                    return GetOtherEnKrFont(language) ?? GetErrorFont();
                case FontEnum.AnimeAce2:
                    return GetFont("AnimeAce2_reg") ?? GetErrorFont();
                case FontEnum.Default:
                    return GetDefaultFont(language) ?? GetErrorFont();
                default:
                    return GetErrorFont();
            }
        }

        private static Font GetDefaultFont(Language language)
        {
            var fontName = GetDefaultFontName(language);
            return GetFont(fontName);
        }

        public static string GetDefaultFontName(Language language)
        {
            if (isAssetBundleLoaded)
            {
                switch (language)
                {
                    case Language.Korean:
                    case Language.Traditional_Chinese: return "NotoSansCJKtc-Medium";
                    case Language.Simplified_Chinese: return "NotoSansCJKsc-Medium";
                    case Language.Japanese: return "NotoSansCJKjp-Medium";
                    case Language.German:
                    case Language.Spanish:
                    case Language.French: return "NotoSans-Medium";
                    case Language.Thai: return "RSU_BOLD";
                    default: return "NotoSans-Medium";
                }
            }
            else
            {
                // Before Initialize, Simplified Chinese and Japanese also get the tc font.
                switch (language)
                {
                    case Language.Korean:
                    case Language.Traditional_Chinese:
                    case Language.Simplified_Chinese:
                    case Language.Japanese: return "NotoSansCJKtc-Medium";
                    case Language.German:
                    case Language.Spanish:
                    case Language.French: return "NotoSans-Medium";
                    case Language.Thai: return "RSU_BOLD";
                    default: return "NotoSans-Medium";
                }
            }
        }

        private static Font GetOtherEnKrFont(Language language)
        {
            switch (language)
            {
                // Only Korean and English get the BMDOHYEON face; other languages fall through to
                // their default font.
                case Language.Korean:
                case Language.English:
                    return GetFont("BMDOHYEON_ttf");
                default:
                    return GetDefaultFont(language);
            }
        }

        /// <summary>
        /// Reloads when the cached font's name differs from the request, e.g. NotoSans-Medium
        /// cached under Default, then RSU_BOLD asked for Thai replaces it. A failed load returns
        /// null and leaves the cache as it was.
        /// </summary>
        private static Font GetFont(string fontName)
        {
            Font result;
            var fontEnum = FindFontEnum(fontName);
            if(fontDictionary.ContainsKey(fontEnum) == false)
            {
                result = LoadFont(fontName);
                if (result == null)
                    return null;
                fontDictionary.Add(fontEnum, result);
            }
            else
            {
                if (fontDictionary[fontEnum].name != fontName)
                {
                    result = LoadFont(fontName);
                    if (result == null)
                        return null;
                    fontDictionary[fontEnum] = result;
                }
            }
            return fontDictionary[fontEnum];
        }

        /// <summary>
        /// Looks under a Fonts/ folder; with bundles loaded BundleResources is tried first, and
        /// Resources.Load is the fallback in either case.
        /// </summary>
        private static Font LoadFont(string fontName)
        {
            Font font = null;
            var fontPath = string.Format("Fonts/{0}", fontName);
            if (isAssetBundleLoaded)
            {
                font = BundleResources.Load<Font>(fontPath);
            }

            if (font == null)
            {
                font = Resources.Load<Font>(fontPath);
            }

            return font;
        }

        private static Font GetErrorFont()
        {
            if (errorFont == null)
            {
                // Builds one dynamic font from all installed OS font names at size 1, logging an
                // error if the OS reports none and a warning whenever the fallback is created.
                var defaultFonts = Font.GetOSInstalledFontNames();
                if (defaultFonts.Length == 0)
                {
                    Debug.LogError("OS에 설치된 폰트가 없습니다. 뭔가 이상합니다.");
                }
                Debug.LogWarning("Font를 찾을 수 없어서 OS 폰트로 대체됩니다. 글자의 크기와 모양이 이상할 수 있습니다.");
                errorFont = Font.CreateDynamicFontFromOSFont(defaultFonts, 1);
            }
            return errorFont;
        }

        /// <summary>
        /// Only AnimeAce2_reg counts as a comics font; any other name, null included, yields Other.
        /// </summary>
        public static FontPurpose FindPurpose(string name)
        {
            switch (name)
            {
                case "AnimeAce2_reg":
                    return FontPurpose.Comics;
                case "American Captain":
                case "BMDOHYEON_ttf":
                default:
                    return FontPurpose.Other;
            }
        }

        /// <summary>
        /// The name only selects a family and the concrete font is chosen for English, e.g.
        /// NotoSansCJKjp-Medium maps to Default and returns the NotoSans-Medium font.
        /// </summary>
        public static Font FindFont(string fontName)
        {
            var fontEnum = FindFontEnum(fontName);
            return FindFont(fontEnum);
        }

        public static Font FindFont(FontEnum fontEnum, Language language = Language.English)
        {
            return FindFontInternal(fontEnum, language);
        }

        public static FontEnum FindFontEnum(string fontName)
        {
            if (fontNameToEnum == null)
            {
                fontNameToEnum = new Dictionary<string, FontEnum>(8)
                {
                    {"NotoSansCJKtc-Medium", FontEnum.Default},
                    {"NotoSansCJKsc-Medium", FontEnum.Default},
                    {"NotoSansCJKjp-Medium", FontEnum.Default},
                    {"RSU_BOLD", FontEnum.Default},
                    {"NotoSans-Medium", FontEnum.Default},
                    {"BMDOHYEON_ttf", FontEnum.BMDOHYEON},
                    {"AnimeAce2_reg", FontEnum.AnimeAce2},
                    {"American Captain", FontEnum.AmericanCaptain},
                };
            }

            // Null or unlisted names fall back to Default.
            if (fontName != null && fontNameToEnum.TryGetValue(fontName, out var fontEnum) == true)
                return fontEnum;
            else
                return FontEnum.Default;
        }

        /// <summary>
        /// For Korean and English, comics text gets the default font and other text BMDOHYEON;
        /// every other language gets its default font whatever the purpose.
        /// </summary>
        public static Font FindFont(Language lang, FontPurpose fontPurpose)
        {
            if (lang == Language.Korean || lang == Language.English)
            {
                if (fontPurpose == FontPurpose.Comics)
                    return FindFontInternal(FontEnum.Default, lang);
                else
                    return FindFontInternal(FontEnum.BMDOHYEON, lang);
            }

            return FindFontInternal(FontEnum.Default, lang);

        }

        /// <summary>
        /// Built lazily by FindFontEnum on first use.
        /// </summary>
        private static Dictionary<string, FontEnum> fontNameToEnum;

        public static string Fix(string text, FontEnum fontName, Language? lang = null)
        {
            if (fontName != FontEnum.AnimeAce2)
                return text;

            string normalized = text.Replace('I', 'i').Replace('\u2019', '\'');
            // Matches an i at the start of the text, or after >, a quote, an opening bracket or
            // whitespace, optionally followed by one <...> tag, and then a space, an apostrophe or
            // whitespace.
            string pattern = @"(^[iI](()|([<].+[>]))[ '])|([>\""\'\(\[\{ \t\r\n][iI](()|([<].+[>]))[ '\t\r\n])";

            MatchEvaluator matchPattern = (Match m) => m.Value.ToUpperInvariant();
            return Regex.Replace(normalized, pattern, matchPattern);
        }

        public static string Fix(string text, FontPurpose fontPurpose, Language? lang = null)
        {
            // Applies only to English comics text; a null lang is read as the Language enum's
            // default value.
            if (lang.GetValueOrDefault() != Language.English || fontPurpose != FontPurpose.Comics)
                return text;

            string normalized = text.Replace('I', 'i').Replace('\u2019', '\'');
            // Same pattern as the FontEnum overload, written as a regular string.
            string pattern = "(^[iI](()|([<].+[>]))[ '])|([>\\\"\\'\\(\\[\\{ \\t\\r\\n][iI](()|([<].+[>]))[ '\\t\\r\\n])";
            MatchEvaluator matchPattern = (Match m) => m.Value.ToUpperInvariant();
            return Regex.Replace(normalized, pattern, matchPattern);
        }

        /// <summary>
        /// Only rebinds Text components whose font maps to BMDOHYEON, choosing for the target
        /// language, so languages other than Korean and English get their default font instead;
        /// null text or font is returned untouched.
        /// </summary>
        public static UnityEngine.UI.Text CheckDefaultFont(this UnityEngine.UI.Text text)
        {
            if (text == null || text.font == null)
                return text;

            var fontEnum = FindFontEnum(text.font.name);
            if (fontEnum != FontEnum.BMDOHYEON)
                return text;

            text.font = FindFontInternal(fontEnum, DB.LocalizationDataRepository.TargetLanguage);
            return text;
        }
    }
}
