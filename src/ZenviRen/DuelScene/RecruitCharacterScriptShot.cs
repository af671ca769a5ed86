using EvtaRel;
using ZenviRen.Presentation;
using ZenviRen.Data;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// A recruit by the script; a quick recruit takes no time, waveOrder is not read.
    /// </summary>
    public class RecruitCharacterScriptShot : RecruitCharacterScriptShotBase
    {
        public RecruitCharacterScriptShot(EvtaRel.Duel.Duel duel, SlotEnum slotEnum, CardDesc cardDesc, bool isQuickRecruit, EvtaRel.Duel.WaveOrder waveOrder)
            : base(duel, slotEnum, cardDesc)
        {
            var appear = GetAppear(cardDesc);
            AddRecruitMessages(appear, true);
            if (!isQuickRecruit)
                duration += appear.Delay + appear.Duration;
        }
    };
}
