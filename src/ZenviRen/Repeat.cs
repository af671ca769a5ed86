/*
 * Data-free marker element; its presence makes Tutorial.IsRepeatable true.
 */
using Newtonsoft.Json;

namespace ZenviRen {
    public class Repeat : TutorialElementBase {
        public Repeat() {
            this.Type = TutorialElementBase.TutorialElementType.Repeat;
        }
    }
}
