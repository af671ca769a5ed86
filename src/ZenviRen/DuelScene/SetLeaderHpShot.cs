using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class SetLeaderHpShot : PresentationShotBase
    {
        /// <summary> 引数付きコンストラクタ </summary>
        public SetLeaderHpShot(PlayerNo playerNo, int hp, int damage) : base()
        {
            // Hp and Damage go as separate fields, so the view gets the new value and the damage
            // amount together.
            this.messages.Add(
                this.duration, 
                new SetLeaderHpMessage() {Player = playerNo, Hp = hp, Damage = damage});
        }
    }
    public partial class SetLeaderHpByChallengePenaltyShot : SetLeaderHpShot
    {
        /// <summary>
        /// The challenge penalty is the damage dealt to reach hp.
        /// </summary>
        public SetLeaderHpByChallengePenaltyShot(PlayerNo playerNo, int hp, int penalty) : base(playerNo, hp, penalty)
        {
        }
    }
}
