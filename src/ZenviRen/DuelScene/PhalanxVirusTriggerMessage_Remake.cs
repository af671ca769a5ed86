/*
 * Empty subclass whose type alone marks the virus step.
 */
using EvtaRel;
using ZenviRen.Presentation;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    public class PhalanxVirusTriggerMessage_Remake : TriggerPresentationMessageBase
    {
    }
}
