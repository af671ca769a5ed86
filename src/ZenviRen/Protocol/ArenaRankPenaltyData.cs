/*
 * Six integer adjustments for an arena rank: own leader HP, opponent resource, attack/HP, cards
 * and upgrades, and a winning-streak bonus.
 */
using EvtaRel;
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
    public class ArenaRankPenaltyData
    {
        public int MyLeaderHP;
        public int OpponentResource;
        public int OpponentATKHP;
        public int OpponentCard;
        public int OpponentCardUpgrade;
        public int WinningStreakBonus;
    }
}
