/*
 * Tutorial element holding free text in Desc; Tutorial's constructor skips it entirely.
 */
using System;
using Newtonsoft.Json;

namespace ZenviRen {
    public class Description : TutorialElementBase {

        [JsonProperty]
        public string Desc;
        public Description() {
            this.Type = TutorialElementBase.TutorialElementType.Description;
        }
    }
}
