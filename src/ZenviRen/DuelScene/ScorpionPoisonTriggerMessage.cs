/*
 * Empty subclass whose type alone marks the poison step.
 */
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class ScorpionPoisonTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
