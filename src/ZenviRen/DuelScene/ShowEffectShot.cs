/*
 * A shot whose constructor queues no message and leaves duration unchanged.
 */
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;
using Melvezo;

namespace ZenviRen.DuelScene
{
    class ShowEffectShot : PresentationShotBase
    {
        public ShowEffectShot(string effectName)
        {
        }
    }
}
