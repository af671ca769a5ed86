/*
 * One condition that Tutorial.IsSatisfied checks before a tutorial may run. TargetValue picks
 * which helper check applies, and the other fields feed it; fields a target does not use are
 * ignored. Key is read only for PlayerPrefs.
 */
using Newtonsoft.Json;

namespace ZenviRen {
    public class Prerequisite : TutorialElementBase {

        [JsonProperty]
        public Target TargetValue;
        [JsonProperty]
        public Has HasValue;
        [JsonProperty]
        public HasTarget HasTargetValue;
        [JsonProperty]
        public Cleared ClearedValue;
        /// <summary>
        /// Argument for every target; for Campaign it goes through int.Parse.
        /// </summary>
        [JsonProperty]
        public string What;
        [JsonProperty]
        public string Key;

        public Prerequisite() {
            this.Type = TutorialElementBase.TutorialElementType.Prerequisite;
        }

        public enum Target {
            Player,
            Deck,
            Campaign,
            Tutorial,
            PlayerPrefs,
        }

        public enum Has {
            Has,
            DoesNotHave,
        }

        public enum HasTarget {
            Card,
            Gem,
            Gold,
            Level
        }

        public enum Cleared {
            Cleared,
            NotCleared
        }
    }
}
