/*
 * Switches the hiding of one player's leader HP on or off with a single message.
 */
using EvtaRel;
using ZenviRen.Presentation;

namespace ZenviRen.DuelScene
{
    public class SetLeaderHideHpShot : PresentationShotBase
    {
        public SetLeaderHideHpShot(PlayerNo playerNo, bool active) : base()
        {
            this.messages.Add(this.duration, new SetLeaderHideHpMessage { Player = playerNo, Active = active });
        }
    }
}
