/*
 * Declares a trigger message type that adds no fields to its base.
 */
namespace ZenviRen.DuelScene {
    public class BreatheFireMessage:TriggerPresentationMessageBase {
        
    }
}
