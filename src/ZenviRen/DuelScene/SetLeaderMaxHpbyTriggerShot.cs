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
    /// No members are declared here, so it adds nothing to PresentationShotBase.
    /// </summary>
    public class SetLeaderMaxHpByLeaderAblityShot : PresentationShotBase { }
}
