/*
 * Holds one power-up record read by Newtonsoft.Json, whose JsonProperty attributes also fill the
 * private fields. It exposes the three integer values as an array and builds a description by
 * substituting them into the text.
 */
namespace ZenviRen.Data
{
    using Newtonsoft.Json;

    public class PowerUpData
    {
        [JsonProperty]
        public string PowerUpID { get; private set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        private int value0;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        private int value1;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        private int value2;

        [JsonProperty]
        public string AliasName { get; private set; }

        [JsonProperty]
        private string aliasNameKey;

        [JsonProperty]
        public string Description { get; private set; }

        public int[] GetValues()
        {
            return new int[] { this.value0, this.value1, this.value2 };
        }

        public string GetTranslatedAliasName()
        {
            return this.AliasName;
        }

        public string GetTransltaedDescription()
        {
            // Description is a composite format string, with {0}, {1} and {2} taking value0 to
            // value2; for example "Heals {0} HP" with value0 = 5 gives "Heals 5 HP".
            return string.Format(this.Description, this.value0, this.value1, this.value2);
        }
    }
}
