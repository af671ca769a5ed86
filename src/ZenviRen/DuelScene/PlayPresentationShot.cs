/*
 * Wraps a presentation shot in an ExecutionBase subclass; only the constructor sets Shot.
 */
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    public class PlayPresentationShot : ExecutionBase
    {
        public PlayPresentationShot(IPresentationShot shot)
        {
            Shot = shot;
        }
        
        public IPresentationShot Shot { get; private set; }
    }
}
