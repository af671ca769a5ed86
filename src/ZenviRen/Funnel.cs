/*
 * Tutorial element whose FunnelMsg Tutorial's constructor copies into its FunnelMessages list.
 */
using Newtonsoft.Json;

namespace ZenviRen {
    public class Funnel : TutorialElementBase {

        [JsonProperty]
        public string FunnelMsg;

        public Funnel() {
            this.Type = TutorialElementBase.TutorialElementType.Funnel;
        }
    }
}
