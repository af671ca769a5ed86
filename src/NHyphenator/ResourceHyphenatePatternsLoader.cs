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

        public string LoadExceptions()
        {
            return exceptions;
        }

        public string LoadPatterns()
        {
            return patterns;
        }

        /// <summary>
        /// Only Language.Default counts as supported; every other language returns false.
        /// </summary>
        public static bool IsSupport(Language language)
        {
            switch (language)
            {
                case Language.Default:
                    return true;
                default:
                    break;
            }

            return false;
        }
    }
}
