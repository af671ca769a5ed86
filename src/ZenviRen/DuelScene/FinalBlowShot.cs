using EvtaRel;
using ZenviRen.Presentation;
using static ZenviRen.Data.DB;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Final blow shot; holds no messages of its own.
    /// </summary>
    public class FinalBlowShot : PresentationShotBase
    {
    }
}
