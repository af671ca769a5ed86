/*
 * True only for the MyLeader and OpponentLeader targetting bases; every other base returns false.
 */
namespace EvtaRel.Duel
{
    public static class TargetBaseExt
    {
        public static bool IsLeaderTargetBase(this TargettingBase targetBase)
        {
            return targetBase == TargettingBase.MyLeader || targetBase == TargettingBase.OpponentLeader;
        }
    }
}
