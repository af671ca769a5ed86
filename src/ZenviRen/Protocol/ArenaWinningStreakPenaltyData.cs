/*
 * Carries the same six integer fields as ArenaRankPenaltyData, but as a distinct type that cannot
 * be passed in its place.
 */
namespace ZenviRen.Protocol
{
    public class ArenaWinningStreakPenaltyData 
    {
        public int MyLeaderHP;
        public int OpponentResource;
        public int OpponentATKHP;
        public int OpponentCard;
        public int OpponentCardUpgrade;
        public int WinningStreakBonus;
    }
}
