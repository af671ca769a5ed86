/*
 * Posts one leader-change message with the player, the new leader's name, the opponent flag and
 * the description key at the shot's start; the shot itself adds no duration.
 */
using ZenviRen.Data;
using static ZenviRen.Data.DB;
using ZenviRen.Presentation;
using EvtaRel;
using EvtaRel.Duel;

using ZenviRen.DuelScene;
using System.Runtime.CompilerServices;

namespace ZenviRen.DuelScene
{
    public class ChangeLeaderShot : PresentationShotBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChangeLeaderShot(PlayerNo playerNo_, string leaderName_, bool isOpponent, string leaderDescKey)
        {
            messages.Add(duration, new ChangeLeaderMessage() { PlayerNo = playerNo_, IsOpponent = isOpponent, LeaderName = leaderName_, LeaderDescKey = leaderDescKey });
        }
    }
}
