/*
 * The constructor records no messages and adds no duration, so the shot stays empty.
 */
using EvtaRel;
using ZenviRen.Presentation;
using EvtaRel.Duel.Execution;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    class EndWaveShot : PresentationShotBase
    {
        public EndWaveShot(Wave.Number waveNumber, bool isWinner)
        {
        }
    }
}
