using EvtaRel;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shot for consumed loot; holds no messages of its own.
    /// </summary>
    public class ConsumeLootShot : PresentationShotBase
    {
    }
}
