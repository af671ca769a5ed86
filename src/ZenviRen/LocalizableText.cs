/*
 * Holds a text value together with the localization key it came from, serialized with
 * Newtonsoft.Json, and SetLocalize writes both at once.
 */
using Newtonsoft.Json;

namespace ZenviRen
{
    public class LocalizableText
    {
        [JsonIgnore]
        private readonly string localizationPrefix;
        [JsonProperty]
        public string LocalizeKey { get; set; }
        [JsonProperty]
        public string Text;

        [JsonConstructor]
        public LocalizableText(string localizationPrefix, ZenviRen.Localization.Language defaultLanguage)
        {
            this.localizationPrefix = localizationPrefix;
        }

        /// <summary>
        /// Returns the prefix unchanged; a derived class can override this to build a different
        /// key.
        /// </summary>
        public virtual string GetCandidateKey(string prefix)
        {
            return prefix;
        }

        public void SetLocalize(string localizeKey, string localizeValue)
        {
            this.LocalizeKey = localizeKey;
            this.Text = localizeValue;
        }
    }
}
