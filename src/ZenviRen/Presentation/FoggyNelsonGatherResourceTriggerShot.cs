using ZenviRen.Data;
using ZenviRen.Presentation;
using ZenviRen.DuelScene;

namespace ZenviRen.Presentation
{
    /// <summary>
    /// Carries no messages of its own, so it takes only the base duration.
    /// </summary>
    public class FoggyNelsonGatherResourceTriggerShot : TriggerShotBase
    {
    }
}
