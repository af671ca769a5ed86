using EvtaRel;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Wave end shot; holds no messages of its own.
    /// </summary>
    class EndWaveShot : PresentationShotBase
    {
    }
}
