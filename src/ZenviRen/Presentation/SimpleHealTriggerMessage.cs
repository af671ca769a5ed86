/*
 * Message type for a simple heal trigger. It adds no fields to the base.
 */
using ZenviRen.Data;
using ZenviRen.DuelScene;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.Presentation
{
    public class SimpleHealTriggerMessage : TriggerPresentationMessageBase
    {
    }
}
