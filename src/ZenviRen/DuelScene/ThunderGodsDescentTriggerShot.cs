using ZenviRen.Presentation;
using ZenviRen.Data;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Carries nothing beyond the base trigger fields.
    /// </summary>
    public class ThunderGodsDescentTriggerMessage : TriggerPresentationMessageBase
    {
    }

    public class ThunderGodsDescentTriggerShot : TriggerShotBase
    {
    }
}
