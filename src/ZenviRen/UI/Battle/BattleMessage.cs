/*
 * Empty message types grouped under BattleMessage. They carry no data, so the dispatched type
 * alone tells handlers which battle mode to open or that an arena reward was claimed.
 */
namespace ZenviRen.UI.Battle
{
    public class BattleMessage
    {
        public class GoSpecialMission : Melvezo.MessageBase
        {
        }

        public class GoAIPractice : Melvezo.MessageBase
        {
        }

        public class GoChallenge : Melvezo.MessageBase
        {
        }

        public class GoRandomPVP : Melvezo.MessageBase
        {
        }

       

        public class GoArena : Melvezo.MessageBase
        {
        }

        public class GoRankPVP : Melvezo.MessageBase
        {
        }

        public class ReceiveArenaReward : Melvezo.MessageBase
        {
        }
    }


}
