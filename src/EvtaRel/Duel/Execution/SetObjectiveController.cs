/*
 * Carries objective-controller settings as public serialized fields: a controller type, a text
 * key, a text and a show flag. Its Execute leaves the duel's state untouched, so these values have
 * effect only where they are read.
 */
namespace EvtaRel.Duel.Execution
{
    class SetObjectiveController : ExecutionBase
    {
        [Newtonsoft.Json.JsonProperty]
        public readonly ObjectiveControllerType type;

        [Newtonsoft.Json.JsonProperty]
        public readonly string textKey;

        [Newtonsoft.Json.JsonProperty]
        public readonly string text;

        [Newtonsoft.Json.JsonProperty]
        public readonly bool isShow;
        public SetObjectiveController(ObjectiveControllerType type, string textKey, string text, bool isShow) { this.type = type; this.textKey = textKey; this.text = text; this.isShow = isShow; }
        
        public override void Execute(Duel duel)
        {
        }
    }
}
