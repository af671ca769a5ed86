/*
 * Holds a reward's name key, current index and received flag, all set by the constructor in public
 * fields.
 */
namespace ZenviRen
{
    public class AttendanceRewardInfo
    {
        public string RewardNameKey;
        public int CurrentIndex;
        public bool IsReceive;

        public AttendanceRewardInfo(string rewardNameKey, int currentIndex, bool isReceive)
        {
            RewardNameKey = rewardNameKey;
            CurrentIndex = currentIndex;
            IsReceive = isReceive;
        }
    }
}
