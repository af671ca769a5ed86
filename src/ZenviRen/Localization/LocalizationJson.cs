/*
 * Holds one localization entry as plain strings: a translation per language property plus Version,
 * Comment, Feature and SortOrder, with SortOrder kept as text rather than a number.
 */
namespace ZenviRen.Localization
{
    public class LocalizationJson
    {
        public string English { get; set; }

        public string Korean { get; set; }

        public string Traditional_Chinese { get; set; }

        public string Simplified_Chinese { get; set; }

        public string Japanese { get; set; }

        public string German { get; set; }

        public string Spanish { get; set; }

        public string French { get; set; }

        public string Thai { get; set; }

        /// <summary>
        /// Portuguese is the one language here that FontManager's switches never name.
        /// </summary>
        public string Portuguese { get; set; }

        public string Version { get; set; }

        public string Comment { get; set; }

        public string Feature { get; set; }

        public string SortOrder { get; set; }
    }
}
