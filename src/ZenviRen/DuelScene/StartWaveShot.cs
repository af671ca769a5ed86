using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;
using EvtaRel.Duel.Execution;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// Shows the wave's mission text (with the stage number when there is one); it takes no time
    /// of its own.
    /// </summary>
    class StartWaveShot : PresentationShotBase
    {
        public StartWaveShot(string missionText, string stageNumberText, Wave.Number waveNumber)
        {
            messages.Add(duration, new ShowMissionMessage { MissionText = missionText, StageNumberText = stageNumberText });
        }
    }
}
