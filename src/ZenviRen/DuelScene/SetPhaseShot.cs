/*
 * Sets the shown phase and its player with one message at the current duration.
 */
using ZenviRen.Presentation;
using EvtaRel;

namespace ZenviRen.DuelScene
{
    public class SetPhaseShot : PresentationShotBase
    {
        /// <summary> 引数付きコンストラクタ </summary>
        public SetPhaseShot(PlayerNo playerNo, Phase phase) : base()
        {
            this.messages.Add(this.duration, new SetPhaseMessage { Player = playerNo, PhaseToSet = phase });
        }
    }

    public partial class SetDrawPhaseShot : SetPhaseShot
    {
        /// <summary>
        /// A draw-phase shot sends the same message as SetPhaseShot with DrawPhase.
        /// </summary>
        public SetDrawPhaseShot(PlayerNo playerNo, bool isMine) : base(playerNo, Phase.DrawPhase)
        {
        }
    }
}
