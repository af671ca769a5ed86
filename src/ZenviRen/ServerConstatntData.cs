namespace ZenviRen
{
    using Newtonsoft.Json;

    /// <summary>
    /// Holds one server constant as a string Value, filled by JSON through its private setter.
    /// </summary>
    public class ServerConstatntData
    {
        [JsonProperty]
        public string Value { get; private set; }
    }
}
