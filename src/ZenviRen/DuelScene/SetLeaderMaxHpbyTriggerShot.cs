using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class SetLeaderMaxHpbyTriggerShot : PresentationShotBase
    {
        public SetLeaderMaxHpbyTriggerShot(PlayerNo playerNo,int hp) : base()
        {
            // This sets the maximum HP only; current HP is left to other shots.
            this.messages.Add(this.duration, new SetLeaderMaxHpMessage() { Player = playerNo, MaxHp = hp });
        }
    }
    /// <summary>
    /// The leader's max HP grows by the ability, with the gauge animated; the leader is not read.
    /// </summary>
    public class SetLeaderMaxHpByLeaderAblityShot : PresentationShotBase
    {
        public SetLeaderMaxHpByLeaderAblityShot(PlayerNo playerNo, int resultHp, int additionalHp, Leader targetLeader) : base()
        {
            this.messages.Add(this.duration, new SetLeaderMaxHpMessage() { Player = playerNo, MaxHp = resultHp, AdditionalHp = additionalHp, PlayPresentation = true });
        }
    }
}
