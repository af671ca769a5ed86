using Newtonsoft.Json;

namespace ZenviRen {
    /// <summary>
    /// A step that runs in one scene after Delay seconds.
    /// </summary>
    public abstract class TutorialActivityBase : TutorialElementBase {

        [JsonProperty]
        public string Scene; // 어느 씬에서 활성화가 되어야 하나?

        [JsonProperty]
        public float Delay;
    }
}
