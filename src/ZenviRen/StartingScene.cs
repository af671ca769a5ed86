/*
 * Scene name, possibly containing "!", that Tutorial.IsAtStartingScene compares with the active
 * scene's name.
 */
using System;
using Newtonsoft.Json;

namespace ZenviRen {
    public class StartingScene : TutorialElementBase {

        [JsonProperty]
        public string Scene;

        public StartingScene() {
            this.Type = TutorialElementBase.TutorialElementType.StartingScene;
        }
    }
}
