using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;

namespace ZenviRen.DuelScene
{
    /// <summary>
    /// A recruit from the hand: the card appears with its own appear data, and the resources it
    /// got go to the battle log; it lasts the appear time.
    /// </summary>
    public class RecruitCharacterShot : RecruitCharacterScriptShotBase
    {
        public RecruitCharacterShot(Duel duel, PlayerNo controller, SlotEnum slotEnum, CardDesc cardDesc, int getResourceCount)
            : base(duel, slotEnum, cardDesc)
        {
            var appear = GetAppear(cardDesc);
            AddRecruitMessages(appear, true);
            messages.Add(duration, new ShowBattleLog(BattleLogFactory.Recruit(cardDesc.Name, getResourceCount)));
            duration += appear.Delay + appear.Duration;
        }
    };
}
