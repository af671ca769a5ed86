using System;
using System.Globalization;

namespace ZenviRen
{
    /// <summary>
    /// Format provider for Korean texts: a placeholder may name a particle pair, as in "{0:을/를}", "{0:이/가}", "{0:은/는}",
    /// "{0:와/과}", "{0:으로/로}" (or one of its particles, "{0:를}"); the argument is written followed by the particle that fits
    /// its last syllable (with or without a final consonant). Other placeholders are formatted as usual.
    /// </summary>
    public class KoreanFormatter : IFormatProvider, ICustomFormatter
    {
        public static KoreanFormatter CurrentInfo { get; } = new KoreanFormatter();

        // The first of each pair goes after a syllable with a final consonant, the second after one without.
        static readonly string[][] particlePairs =
        {
            new[] { "을", "를" }, new[] { "이", "가" }, new[] { "은", "는" }, new[] { "과", "와" }, new[] { "으로", "로" },
            new[] { "이랑", "랑" }, new[] { "아", "야" }, new[] { "이", "" },
        };

        public object GetFormat(Type formatType)
        {
            return formatType == typeof(ICustomFormatter) ? this : CultureInfo.CurrentCulture.GetFormat(formatType);
        }

        public string Format(string format, object arg, IFormatProvider formatProvider)
        {
            var pair = FindParticlePair(format);
            if (pair == null)
            {
                if (arg is IFormattable formattable)
                    return formattable.ToString(format, CultureInfo.CurrentCulture);
                return arg?.ToString() ?? string.Empty;
            }
            var text = arg?.ToString() ?? string.Empty;
            return text + (HasFinalConsonant(text, pair[0] == "으로") ? pair[0] : pair[1]);
        }

        static string[] FindParticlePair(string format)
        {
            if (string.IsNullOrEmpty(format))
                return null;
            foreach (var pair in particlePairs)
            {
                if (format == pair[0] || format == pair[1] && pair[1].Length > 0
                    || format == pair[0] + "/" + pair[1] || format == pair[1] + "/" + pair[0])
                    return pair;
            }
            return null;
        }

        /// <summary>
        /// Whether the last Hangul syllable ends in a consonant; digits are read as spoken. For 으로/로 a final ㄹ counts as none.
        /// </summary>
        static bool HasFinalConsonant(string text, bool rieulIsOpen)
        {
            for (int i = text.Length - 1; i >= 0; --i)
            {
                char c = text[i];
                if (c >= '\uAC00' && c <= '\uD7A3')
                {
                    int final = (c - 0xAC00) % 28;
                    return final != 0 && !(rieulIsOpen && final == 8);
                }
                if (c >= '0' && c <= '9')
                {
                    // 영 일 이 삼 사 오 육 칠 팔 구
                    switch (c)
                    {
                        case '0': case '3': case '6': return true;
                        case '1': case '7': case '8': return !rieulIsOpen;
                        default: return false;
                    }
                }
                if (char.IsLetter(c))
                    return false;
            }
            return false;
        }
    }
}
