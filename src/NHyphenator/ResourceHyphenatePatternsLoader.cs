using ZenviRen.Localization;

namespace NHyphenator
{
    /// <summary>
    /// Hands stored pattern and exception text to the hyphenator and reports which interface
    /// language is supported.
    /// </summary>
    public class ResourceHyphenatePatternsLoader : IHyphenatePatternsLoader
    {
        private readonly string patterns;
        private readonly string exceptions;

        /// <summary>
        /// Reads the language's pattern and exception texts from Resources/Hyphenation; a missing
        /// text is empty.
        /// </summary>
        public ResourceHyphenatePatternsLoader(Language language)
        {
            var patternsAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Hyphenation/Patterns_" + language);
            var exceptionsAsset = UnityEngine.Resources.Load<UnityEngine.TextAsset>("Hyphenation/Exceptions_" + language);
            patterns = patternsAsset != null ? patternsAsset.text : string.Empty;
            exceptions = exceptionsAsset != null ? exceptionsAsset.text : string.Empty;
        }

        public string LoadExceptions()
        {
            return exceptions;
        }

        public string LoadPatterns()
        {
            return patterns;
        }

        /// <summary>
        /// Only English, the default language, counts as supported; every other language returns false.
        /// </summary>
        public static bool IsSupport(Language language)
        {
            switch (language)
            {
                case Language.English:
                    return true;
                default:
                    break;
            }

            return false;
        }
    }
}
