/*
 * Static helpers for the Language enum. The count, values and names are read by reflection once,
 * when the type is first used. A separate array holds Korean display names. Extension methods map
 * a language to a culture-style locale code and report whether it separates words with spaces.
 */
using System;
using System.Collections.Generic;
using Sirenix.Utilities;

namespace ZenviRen.Localization
{
	public static class LanguageEx
	{
		public const Language Default = Language.English;
		
		public static readonly int    Count  = Enum.GetValues(typeof(Language)).Length;
		public static readonly IEnumerable<Language> Values = Enum.GetValues(typeof(Language)).Convert<Language>(v => (Language)v );
		public static readonly IEnumerable<string>    Names  = Enum.GetNames(typeof(Language));

        /// <summary>
        /// Holds ten entries kept by hand; nothing ties its order or length to Language or Count.
        /// </summary>
        public static readonly string[]               KoreanNames = { "영어", "한글", "중국어_번체", "중국어_간체", "일어", "독일어", "스페인어", "프랑스어", "태국어", "포르투갈어" };

        public static string ToLocaleCode(this Language language)
		{
			switch( language )
			{
				case Language.English:				return "en-US";
				case Language.Korean:				return "ko-KR";
				case Language.Traditional_Chinese:	return "zh-TW";
				case Language.Simplified_Chinese:	return "zh-CN";
				case Language.Japanese:				return "ja-JP";
				case Language.German:				return "de-DE";
				case Language.Spanish:				return "es-ES";
				case Language.French:				return "fr-FR";
				case Language.Thai:					return "th-TH";
				case Language.Portuguese:			return "pt-BR";
			}
			// Any value not matched above falls back to the English code rather than throwing.
			return "en-US";
		}

		public static bool IsWordSpacingLanguage(this Language language)
		{
			// Only the two Chinese variants return false, so Japanese and Thai still count as
			// word-spacing here.
			if( language == Language.Simplified_Chinese || language == Language.Traditional_Chinese )
				return false;
			return true;
		}

	}
}
