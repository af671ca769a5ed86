/*
 * Declares a trigger message type that adds nothing to its base.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class StunningVisualEffectsTriggerMessage : TriggerPresentationMessageBase
    {

    }
}
