using EvtaRel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot type for the Collector trigger; its body declares no members.
    /// </summary>
    public class TheCollectorTriggerShot : ZenviRen.Presentation.TriggerShotBase
    {
    }
}
